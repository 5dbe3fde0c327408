/*
 * A confirmation dialog laid over a parent window, in revert or restart mode as chosen by
 * isRevert. Each mode records its own analytics screen view on construction. Each button records
 * an event with that mode's screen and category plus the Yes, No or Close action. The buttons set
 * DialogResult (true only for Yes), then close the popup and show the parent again; Window_Closing
 * shows the parent when the popup closes any other way. Helper here is aliased to
 * velraren.SDK.Helper.Helper, not the ModelHelper class.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using dravoVik.ModelHelper;
using static dravoVik.ModelHelper.Constants;
using Helper = velraren.SDK.Helper.Helper;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for SysPrivacyAlertPopup.xaml
    /// </summary>
    public partial class SysPrivacyAlertPopup : Window, INotifyPropertyChanged
    {
        #region -- Variable -------
        /// <summary>
        /// Set just before the popup closes itself, telling Window_Closing that CloseAlertPopUp
        /// will show the parent.
        /// </summary>
        private bool isCloseCalled = false;
        private string _TitleStr;
        private string _MessageStr;
        /// <summary>
        /// Stored as object but used as a Window: both Window_Closing and CloseAlertPopUp call Show
        /// on it.
        /// </summary>
        private object _parentPopup;
        private bool _isRevert;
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

        public object ParentPopup
        {
            get
            {
                return _parentPopup;
            }
            set
            {
                _parentPopup = value;
                OnPropertyChanged("ParentPopup");
            }
        }

        public bool IsRevert
        {
            get
            {
                return _isRevert;
            }
            set
            {
                _isRevert = value;
                OnPropertyChanged("IsRevert");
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


        /// <summary>
        /// One analytics helper per popup, used for the screen view and for every button event.
        /// </summary>
        GoogleAnalyticsHelper gaHelper = new GoogleAnalyticsHelper();
        #endregion

        #region -- Constructor ------
        /// <summary>
        /// Inside this constructor the parameter _parentPopup hides the field of the same name, so
        /// each use here means the parameter. If the parent is not a Window, the size lines throw
        /// and the catch leaves the title, message, mode and dashboard unset.
        /// </summary>
        public SysPrivacyAlertPopup(object _parentPopup, string _title, string _message, bool isParentDashboard = false, bool isRevert = false, velrarenDashboard dashboard = null)
        {
            try
            {
                this.DataContext = this;
                InitializeComponent();
                ShowInTaskbar = false;
                // The popup copies the parent's rendered size, so the parent must already be laid
                // out; before layout ActualHeight and ActualWidth are 0.
                this.Height = (_parentPopup as Window).ActualHeight;
                this.Width = (_parentPopup as Window).ActualWidth;
                // With isParentDashboard set, the parent itself is the dashboard; otherwise the
                // dashboard argument is used. Every analytics call reads GetGACDParameters from
                // it.
                this.Dashboard = isParentDashboard ? (_parentPopup as velrarenDashboard) : dashboard;
                isCloseCalled = false;
                TitleStr = _title;
                MessageStr = _message;
                ParentPopup = _parentPopup;
                IsRevert = isRevert;

                // IsRevert picks the revert screen; false means the restart screen.
                if (IsRevert)
                {
                    gaHelper.ScreenviewCallout(GAConfig.Screenview.System_Revert_Popup, Dashboard.GetGACDParameters());
                }
                else
                {
                    gaHelper.ScreenviewCallout(GAConfig.Screenview.System_Restart_Popup, Dashboard.GetGACDParameters());
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SysPrivacyAlertPopup");
            }
        }
        #endregion

        #region -- Event ------
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // If the popup closes without going through CloseAlertPopUp, the parent is shown
                // from here instead.
                if (!isCloseCalled)
                {
                    (ParentPopup as Window).Show();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SysPrivacyAlertPopup => Window_Closing");
            }
        }

        private void btnAlertNo_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                if (IsRevert)
                {
                    gaHelper.EventActionCallout(GAConfig.Screenview.System_Revert_Popup, GAConfig.EventCategory.Revert, GAConfig.EventAction.No, GAConfig.EventLabel.Click, string.Empty, Dashboard.GetGACDParameters());
                }
                else
                {
                    gaHelper.EventActionCallout(GAConfig.Screenview.System_Restart_Popup, GAConfig.EventCategory.Restart, GAConfig.EventAction.No, GAConfig.EventLabel.Click, string.Empty, Dashboard.GetGACDParameters());
                }
                // In WPF, setting DialogResult hands the value to ShowDialog's caller and starts
                // closing the window. It throws if the window was not opened with ShowDialog; the
                // popup then stays open and the error is logged.
                DialogResult = false;
                CloseAlertPopUp();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SysPrivacyAlertPopup => btnAlertNo_Click");
            }
        }

        private void btnAlertYes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsRevert)
                {
                    gaHelper.EventActionCallout(GAConfig.Screenview.System_Revert_Popup, GAConfig.EventCategory.Revert, GAConfig.EventAction.Yes, GAConfig.EventLabel.Click, string.Empty, Dashboard.GetGACDParameters());
                }
                else
                {
                    gaHelper.EventActionCallout(GAConfig.Screenview.System_Restart_Popup, GAConfig.EventCategory.Restart, GAConfig.EventAction.Yes, GAConfig.EventLabel.Click, string.Empty, Dashboard.GetGACDParameters());
                }
                DialogResult = true;
                CloseAlertPopUp();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SysPrivacyAlertPopup => btnAlertYes_Click");
            }
        }

        private void btnAlertClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsRevert)
                {
                    gaHelper.EventActionCallout(GAConfig.Screenview.System_Revert_Popup, GAConfig.EventCategory.Revert, GAConfig.EventAction.Close, GAConfig.EventLabel.Click, string.Empty, Dashboard.GetGACDParameters());
                }
                else
                {
                    gaHelper.EventActionCallout(GAConfig.Screenview.System_Restart_Popup, GAConfig.EventCategory.Restart, GAConfig.EventAction.Close, GAConfig.EventLabel.Click, string.Empty, Dashboard.GetGACDParameters());
                }
                // The close button returns false, the same result as No; only the analytics event
                // tells the two apart.
                DialogResult = false;
                CloseAlertPopUp();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SysPrivacyAlertPopup => btnAlertNo_Click");
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove lets the window be dragged from any point. It throws if the left button
                // is no longer down, and that is logged.
                DragMove();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SysPrivacyAlertPopup => Window_MouseLeftButtonDown");
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Alt combinations and F10 arrive as Key.System and are marked handled here.
                if (e.Key == Key.System)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SysPrivacyAlertPopup => Window_KeyDown");
            }
        }


        #endregion

        private void CloseAlertPopUp()
        {
            try
            {

                // The flag is set before Close because Window_Closing runs inside Close, and the
                // flag stops it from showing the parent as well.
                isCloseCalled = true;
                this.Close();
                (ParentPopup as Window).Show();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SysPrivacyAlertPopup => CloseAlertPopUp");
            }

        }
    }
}
