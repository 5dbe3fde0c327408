/*
 * Builds the content of a tray-icon balloon that shows a title, a message and one or two buttons.
 * Its own properties feed the XAML bindings. They raise no change notifications, so the
 * constructor sets them before DataContext and InitializeComponent. Each command closes the
 * balloon through its parent TaskbarIcon and then runs a callback that the caller assigns. Loaded
 * places the balloon at the bottom of the work area and sets a static open flag, which Unloaded
 * clears.
 */
using Hardcodet.Wpf.TaskbarNotification;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helper = velraren.SDK.Helper.Helper;

namespace dravoVik.CustomControl
{
    public partial class PrivacySettingsNotification : UserControl
    {
        /// <summary>
        /// Static, so it is shared by every instance; any instance that unloads clears it, even if
        /// another is still open.
        /// </summary>
        public static bool IsPrivacyNotificationOpen;
        public Action OpenSettingView;
        public Action OpenManageAllPreferences;

        /// <summary>
        /// Without a non-empty secondaryButton, ShowSecondaryButton keeps its default false, so
        /// only the primary button is shown.
        /// </summary>
        public PrivacySettingsNotification(string title, string msg, string primaryButton, string secondaryButton = "")
        {
            try
            {
                Title = title;
                Message = msg;
                PrimaryButtonText = primaryButton;

                if(!string.IsNullOrEmpty(secondaryButton))
				{
                    SecondaryButtonText = secondaryButton;
                    ShowSecondaryButton = true;
                }

                this.DataContext = this;
                InitializeComponent();
            }
            catch (Exception exs)
            {
                Helper.WriteLogEntries(exs, "PrivacySettingsNotification");
            }
        }

        #region Public Commands

        /// <summary>
        /// Each read builds a new command; the balloon closes before the callback runs, and a null
        /// OpenSettingView leaves only the close.
        /// </summary>
        public ICommand OpenSettingViewCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CommandAction = new Action(() =>
                    {
                        ButtonClose_Click(null, null);
                        OpenSettingView?.Invoke();
                    })
                };
            }
        }

        /// <summary>
        /// Same order as OpenSettingViewCommand, but it runs OpenManageAllPreferences.
        /// </summary>
        public ICommand OpenManageAllPreferencesCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CommandAction = new Action(() =>
                    {
                        ButtonClose_Click(null, null);
                        OpenManageAllPreferences?.Invoke();
                    })
                };
            }
        }

        #endregion

        private string _title;
        /// <summary>
        /// These plain properties raise no notifications, so values set after InitializeComponent
        /// do not reach the bound UI.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
            }
        }


        private string _message;
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
            }
        }


        private string _primaryButtonText;
        public string PrimaryButtonText
        {
            get { return _primaryButtonText; }
            set
            {
                _primaryButtonText = value;
            }
        }


        private string secondaryButtonText;
        public string SecondaryButtonText
        {
            get { return secondaryButtonText; }
            set
            {
                secondaryButtonText = value;
            }
        }

        private bool showSecondaryButton;
        public bool ShowSecondaryButton
        {
            get { return showSecondaryButton; }
            set
            {
                showSecondaryButton = value;
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // GetParentTaskbarIcon gives null when the control is not hosted by a tray icon,
                // so the close becomes a no-op.
                TaskbarIcon tbi = TaskbarIcon.GetParentTaskbarIcon(this);
                tbi?.CloseBalloon();
            }
            catch (Exception exs)
            {
                ModelHelper.Helper.WriteLogEntries(exs, "PrivacySettingsNotification => ButtonClose_Click");
                // After logging, the close is tried once more so that an exception does not leave
                // the balloon open.
                TaskbarIcon tbi = TaskbarIcon.GetParentTaskbarIcon(this);
                tbi?.CloseBalloon();
            }
        }

        private void Popup_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                TaskbarIcon tbi = TaskbarIcon.GetParentTaskbarIcon(this);
                // Stops the auto-close timer while the pointer is over the balloon;
                // Popup_MouseLeave restarts it.
                tbi?.ResetBalloonCloseTimerToInfinite();
            }
            catch (Exception exs)
            {
                ModelHelper.Helper.WriteLogEntries(exs, "PrivacySettingsNotification => Popup_MouseEnter");
            }
        }

        private void Popup_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                TaskbarIcon tbi = TaskbarIcon.GetParentTaskbarIcon(this);
                tbi?.ResetBalloonCloseTimer();
            }
            catch (Exception exs)
            {
                ModelHelper.Helper.WriteLogEntries(exs, "PrivacySettingsNotification => Popup_MouseLeave");
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // If Parent is not a Popup, the cast throws and is logged, and the open flag stays
                // unset.
                var notifyPopup = (System.Windows.Controls.Primitives.Popup)this.Parent;
                if (notifyPopup != null)
                {
                    // Aligns the balloon's bottom edge with the work area; for example, a
                    // work-area bottom of 1040 and a rendered height of 200 give an offset of 840.
                    notifyPopup.VerticalOffset = SystemParameters.WorkArea.BottomRight.Y - this.RenderSize.Height;
                    IsPrivacyNotificationOpen = true;
                }
            }
            catch (Exception exs)
            {
                ModelHelper.Helper.WriteLogEntries(exs, "PrivacySettingsNotification => UserControl_Loaded");
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                IsPrivacyNotificationOpen = false;
            }
            catch (Exception exs)
            {
                ModelHelper.Helper.WriteLogEntries(exs, "PrivacySettingsNotification => UserControl_Unloaded");
            }
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // F10 Key disabled
                if (e.Key == Key.System)
                {
                    // Marking Key.System as handled keeps it from reaching the window's default
                    // handling.
                    e.Handled = true;
                }
            }
            catch (Exception exs)
            {
                Helper.WriteLogEntries(exs, "PrivacySettingsNotification => UserControl_KeyDown");
            }
        }
    }
}
