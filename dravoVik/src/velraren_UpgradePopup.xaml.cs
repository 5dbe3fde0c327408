/*
 * A modal upgrade prompt sized to its parent window, with a bound title and message. btnUpgradeNow
 * makes ShowDialog return true and btnContinueFreeTrial makes it return false. Unlike
 * SysPrivacyAlertPopup, it neither shows the parent again nor records analytics.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using dravoVik.ModelHelper;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velraren_UpgradePopup.xaml
    /// </summary>
    public partial class velraren_UpgradePopup : Window, INotifyPropertyChanged
    {
        #region -- Variable ------

        private string _TitleStr;
        private string _MessageStr;
        private object ParentPopup;
        private velrarenDashboard _dashboard;
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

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
            get
            {
                return _dashboard;
            }

            set
            {
                _dashboard = value;
                OnPropertyChanged("Dashboard");
            }
        }

        #endregion

        #region -- Construcotr ------

        /// <summary>
        /// The parent must be a Window that has already been laid out, because its ActualHeight and
        /// ActualWidth become this window's size. A parent of another type throws there, and the
        /// title, message and dashboard stay unset apart from the logged error.
        /// </summary>
        public velraren_UpgradePopup(object _parentPopup, string _title, string _message, bool isParentDashboard = false, velrarenDashboard dashboard=null)
        {
            try
            {
                // DataContext is this window, so the XAML binds directly to TitleStr, MessageStr
                // and Dashboard.
                this.DataContext = this;
                InitializeComponent();
                ShowInTaskbar = false;
                this.Height = (_parentPopup as Window).ActualHeight;
                this.Width = (_parentPopup as Window).ActualWidth;
                // With isParentDashboard set, the parent is cast to the dashboard; otherwise the
                // optional argument is used. Either way Dashboard may end up null.
                this.Dashboard = isParentDashboard ? (_parentPopup as velrarenDashboard) : dashboard;
                TitleStr = _title;
                MessageStr = _message;
                ParentPopup = _parentPopup;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex,"velraren_UpgradePopup");
            }
        }
        #endregion

        #region -- Event ------
        private void btnUpgradeNow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult ends ShowDialog with this value and closes the window. On a
                // window not shown as a dialog it throws, and only the log records it.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_UpgradePopup => btnUpgradeNow_Click");
            }
        }

        private void btnContinueFreeTrial_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing the window without either button also makes ShowDialog return false, so
                // callers cannot tell that case from this one.
                DialogResult = false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_UpgradePopup => btnContinueFreeTrial_Click");
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_UpgradePopup => Window_MouseLeftButtonDown");
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Alt combinations and F10 arrive as Key.System and are marked handled.
                if (e.Key == Key.System)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_UpgradePopup => Window_KeyDown");
            }
        }
        #endregion
    }
}
