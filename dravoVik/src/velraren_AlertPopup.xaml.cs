/*
 * A WPF popup sized to match its parent window that shows a title and message and returns a yes/no
 * answer through DialogResult. The window is its own DataContext, and each property raises
 * PropertyChanged so the XAML bindings refresh. The isCloseCalled flag links the two close paths:
 * CloseAlertPopUp sets it and shows the parent itself, and otherwise Window_Closing shows the
 * parent. Each handler passes any exception to Helper.WriteLogEntries with its own context name
 * instead of letting it propagate.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velraren_AlertPopup.xaml
    /// </summary>
    public partial class velraren_AlertPopup : Window, INotifyPropertyChanged
    {
        #region :- Declaration -:

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Set to true only by CloseAlertPopUp and read by Window_Closing, so the parent is not
        /// shown twice.
        /// </summary>
        private bool isCloseCalled;
        private string _TitleStr;
        public string TitleStr
        {
            get { return _TitleStr; }
            set
            {
                _TitleStr = value;
                OnPropertyChanged("TitleStr");
            }
        }

        private string _MessageStr;
        public string MessageStr
        {
            get { return _MessageStr; }
            set
            {
                _MessageStr = value;
                OnPropertyChanged("MessageStr");
            }
        }

        /// <summary>
        /// Typed as object, but the constructor casts it to Window and the close paths use it as a
        /// Window, so it must be one.
        /// </summary>
        private object _parentPopup;
        public object ParentPopup
        {
            get { return _parentPopup; }
            set
            {
                _parentPopup = value;
                OnPropertyChanged("ParentPopup");
            }
        }

        private bool _isToShowOk;
        public bool IsToShowOk
        {
            get { return _isToShowOk; }
            set
            {
                _isToShowOk = value;
                OnPropertyChanged("IsToShowOk");
            }
        }

        private velrarenDashboard _dashboard;
        public velrarenDashboard Dashboard
        {
            get { return _dashboard; }
            set
            {
                _dashboard = value;
                OnPropertyChanged("Dashboard");
            }
        }

        #endregion

        #region :- Constructor -:
        /// <summary>
        /// Loads alert popup window.
        /// </summary>
        public velraren_AlertPopup(object _parentPopup, string _title, string _message,
            bool isParentDashboard = false, velrarenDashboard dashboard = null, bool isToShowOk = false)
        {
            try
            {
                // The DataContext is set before InitializeComponent, so the XAML bindings resolve
                // against this window's properties from the start.
                this.DataContext = this;
                InitializeComponent();
                ShowInTaskbar = false;
                // If the parent is not a Window, this cast throws and the catch logs it. None of
                // the later assignments run, so the title, message and dashboard stay unset.
                Height = ((Window)_parentPopup).ActualHeight;
                Width = ((Window)_parentPopup).ActualWidth;
                // When isParentDashboard is true, the parent itself must be a velrarenDashboard;
                // otherwise the dashboard argument is used.
                Dashboard = isParentDashboard ? (velrarenDashboard)_parentPopup : dashboard;
                isCloseCalled = false;
                TitleStr = _title;
                MessageStr = _message;
                ParentPopup = _parentPopup;
                IsToShowOk = isToShowOk;
            }
            catch (Exception ex)
            { dravoVik.ModelHelper.Helper.WriteLogEntries(ex, "velraren_AlertPopup"); }
        }
        #endregion

        #region :- All Events -:
        /// <summary>
        /// Closing event; shows the parent window again if not closed through a button.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // This path runs only when the window closes without CloseAlertPopUp, for example
                // when the caller closes it, and it still brings the parent back.
                if (!isCloseCalled)
                {
                    (ParentPopup as Window).Show();
                }
            }
            catch (Exception ex)
            { dravoVik.ModelHelper.Helper.WriteLogEntries(ex, "Velraren_AlertPopup => Window_Closing"); }
        }
        /// <summary>
        /// It is no button and closes alert popup.
        /// </summary>
        private void btnAlertNo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult is only allowed when the window was opened with ShowDialog.
                // Otherwise WPF throws InvalidOperationException, which the catch logs, and
                // CloseAlertPopUp is skipped.
                DialogResult = false;
                CloseAlertPopUp();
            }
            catch (Exception ex)
            { dravoVik.ModelHelper.Helper.WriteLogEntries(ex, "Velraren_AlertPopup => btnAlertNo_Click"); }
        }
        /// <summary>
        /// It is yes button and closes alert popup with a positive result.
        /// </summary>
        private void btnAlertYes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same rule as the no button, but the caller of ShowDialog receives true.
                DialogResult = true;
                CloseAlertPopUp();
            }
            catch (Exception ex)
            { dravoVik.ModelHelper.Helper.WriteLogEntries(ex, "Velraren_AlertPopup => btnAlertYes_Click"); }
        }
        /// <summary>
        /// drag and move window.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is no longer pressed, which the catch
                // absorbs, so a quick click cannot crash the popup.
                DragMove();
            }
            catch (Exception ex)
            { dravoVik.ModelHelper.Helper.WriteLogEntries(ex, "Velraren_AlertPopup => Window_MouseLeftButtonDown"); }
        }
        /// <summary>
        /// will not be able to press alt 4.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // WPF reports Key.System while Alt is held, so marking it handled suppresses Alt
                // shortcuts such as Alt+F4.
                if (e.Key == Key.System)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            { dravoVik.ModelHelper.Helper.WriteLogEntries(ex, "Velraren_AlertPopup => Window_KeyDown"); }
        }
        #endregion

        #region :- Method CloseAlertPopup -:
        private void CloseAlertPopUp()
        {
            try
            {
                // The flag is set before Close so that Window_Closing, which runs during Close,
                // skips its own Show and the parent is shown only here.
                isCloseCalled = true;
                Close();
                (ParentPopup as Window).Show();
            }
            catch (Exception ex)
            { dravoVik.ModelHelper.Helper.WriteLogEntries(ex, "Velraren_AlertPopup => CloseAlertPopUp"); }
        }
        #endregion
    }
}
