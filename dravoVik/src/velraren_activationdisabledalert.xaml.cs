/*
 * Shows a modal alert sized to its parent dashboard, with a title and message that are bound to
 * the window itself through its DataContext. The caller learns the user's choice from the dialog
 * result: the close button returns false and the hyperlink returns true. Setting DialogResult
 * works only when the window was opened with ShowDialog. In any other case the exception is caught
 * and logged.
 */
using dravoVik.ModelHelper;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for Velraren_ActivationDisabledAlert.xaml
    /// </summary>
    public partial class Velraren_ActivationDisabledAlert : Window, INotifyPropertyChanged
    {
        #region Property
        private string _TitleStr;
        private string _MessageStr;
        private velrarenDashboard _dashboard;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }


        public string TitleStr
        {
            get
            {
                return _TitleStr;

            }
            set
            {
                _TitleStr = value;
                OnPropertyChanged("TitleStr");

            }
        }
        public string MessageStr
        {
            get
            {
                return _MessageStr;

            }
            set
            {
                _MessageStr = value;
                OnPropertyChanged("MessageStr");

            }
        }
        public velrarenDashboard Dashboard
        {
            get { return _dashboard; }
            set { _dashboard = value; OnPropertyChanged("Dashboard"); }
        }
        #endregion
        
        #region Constructor
        /// <summary>
        /// DataContext is set before InitializeComponent so that XAML bindings resolve against this
        /// window from the start. Later property sets then reach the view through PropertyChanged.
        /// The size comes from the parent's ActualHeight and ActualWidth, which are zero if the
        /// parent has not been laid out yet. A null parent throws at the size step and is logged,
        /// so Dashboard, TitleStr and MessageStr are left unset.
        /// </summary>
        public Velraren_ActivationDisabledAlert(velrarenDashboard _parentPopup, string _title, string _message)
        {
            try
            {
                this.DataContext = this;
                InitializeComponent();
                this.ShowInTaskbar = false;
                this.Height = _parentPopup.ActualHeight;
                this.Width = _parentPopup.ActualWidth;
                Dashboard = _parentPopup ;
                TitleStr = _title;
                MessageStr = _message;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_ActivationDisabledAlert");
            }
        }
        #endregion
        #region Event Handler
        private void btnAlertNo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_ActivationDisabledAlert => btnAlertNo_Click");
            }
        }

        /// <summary>
        /// The hyperlink is the only path that closes the dialog with a true result.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_ActivationDisabledAlert => Hyperlink_Click");
            }
        }
        /// <summary>
        /// DragMove throws if the left button is not pressed when it runs. That exception is logged
        /// rather than crashing the window.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_ActivationDisabledAlert => Window_MouseLeftButtonDown");
            }
        }
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // WPF reports keys pressed with Alt as Key.System. Marking them handled stops them
                // from routing further, which blocks Alt shortcuts.
                if (e.Key == Key.System)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_ActivationDisabledAlert => Window_KeyDown");
            }
        }
        #endregion
    }
}
