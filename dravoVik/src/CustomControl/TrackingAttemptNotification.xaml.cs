/*
 * A notification control shown inside a taskbar balloon. It holds an attempt count and message
 * texts for its bindings, keeps the balloon open while the mouse is over it, and closes it from a
 * button or from either command. The two commands first close the balloon and then run whichever
 * callback the creator assigned. The properties are plain fields without change notification, so
 * the constructors set them before making the control its own DataContext and calling
 * InitializeComponent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using dravoVik.ModelHelper;
using Hardcodet.Wpf.TaskbarNotification;

namespace dravoVik.CustomControl
{
    /// <summary>
    /// Interaction logic for TrackingAttemptNotification.xaml
    /// </summary>
    public partial class TrackingAttemptNotification : UserControl
    {
        /// <summary>
        /// Callbacks supplied by whoever creates the notification. If one is left null, the
        /// matching command only closes the balloon.
        /// </summary>
        public Action OpenSettingView = null;
        public Action OpenReportsTrackingHistory = null;

        int _trackingAttempt;
        private string _message;
        private string _message1;
        private string _message2;

        public ICommand OpenSettingViewCommand
        {
            get
            {
                // Each read of the property builds a new DelegateCommand. ButtonClose_Click is
                // called with a null sender and null args because it uses neither.
                var command = new DelegateCommand()
                {
                    CommandAction = () =>
                    {
                        ButtonClose_Click(null, null);
                        OpenSettingView?.Invoke();
                    }
                };
                return command;
            }
        }

        public ICommand OpenReportsTrackingHistoryCommand
        {
            get
            {
                var command = new DelegateCommand()
                {
                    CommandAction = () =>
                    {
                        ButtonClose_Click(null, null);
                        OpenReportsTrackingHistory?.Invoke();
                    }
                };
                return command;

            }
        }
        public int TrackingAttemptCount
        {
            get { return _trackingAttempt; }
            set
            {
                _trackingAttempt = value;
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
            }
        }
        public string Message1
        {
            get { return _message1; }
            set
            {
                _message1 = value;
            }
        }
        public string Message2
        {
            get { return _message2; }
            set
            {
                _message2 = value;
            }
        }
        public TrackingAttemptNotification(int trackingAttemptCount, string message)
        {
            try
            {
                // This constructor fills only TrackingAttemptCount and Message2; Message1 and
                // Message stay unset.
                TrackingAttemptCount = trackingAttemptCount;
                Message2 = message;

                DataContext = this;
                InitializeComponent();
            }
            catch (Exception ex)
            {
                velraren.SDK.Helper.Helper.WriteLogEntries(ex, "TrackingAttemptNotification");
            }
        }

        public TrackingAttemptNotification(string message1, int trackingAttemptCount, string message2, int langCode)
        {
            try
            {
                TrackingAttemptCount = trackingAttemptCount;
                Message1 = message1;
                // Only language codes 1028 and 1045 show message2. For any other code, Message2
                // copies Message instead and message2 is not used.
                if (langCode == 1028 || langCode == 1045)
                {
                    Message2 =
                        message2;
                }
                else
                {
                    Message2 =
                        Message;
                }

                DataContext = this;
                InitializeComponent();
            }
            catch (Exception ex)
            {
                velraren.SDK.Helper.Helper.WriteLogEntries(ex, "TrackingAttemptNotification-2");
            }
        }

        private void Popup_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                var taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
                // Hovering makes the balloon's close timer infinite, and Popup_MouseLeave restarts
                // it, so the balloon closes only after the pointer leaves. With no parent taskbar
                // icon, both handlers do nothing.
                taskbarIcon?.ResetBalloonCloseTimerToInfinite();
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("TrackingAttemptNotification => Popup_MouseEnter");
            }
        }

        private void Popup_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                var taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
                taskbarIcon?.ResetBalloonCloseTimer();
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("TrackingAttemptNotification => Popup_MouseLeave");
            }
        }

        /// <summary>
        /// This close handler is also reused by both commands. If closing throws, the catch logs
        /// and then calls CloseBalloon a second time.
        /// </summary>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
                taskbarIcon?.CloseBalloon();
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("TrackingAttemptNotification => ButtonClose_Click");
                var taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
                taskbarIcon?.CloseBalloon();
            }

        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The direct cast throws, and the error is logged, when the parent exists but is
                // not a Popup. A null parent skips the repositioning.
                var popup = (Popup)this.Parent;
                if (popup != null)
                {
                    // The offset is the work-area bottom minus the rendered height, e.g. 1040 -
                    // 200 = 840, so a taller control gets a smaller offset. RenderSize is read at
                    // Loaded, after layout has run.
                    popup.VerticalOffset = SystemParameters.WorkArea.BottomRight.Y - RenderSize.Height;
                }
            }
            catch (Exception ex)
            {
                ex.WriteLogEntries("TrackingAttemptNotification => UserControl_Loaded");
            }
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Key.System is reported for keys pressed together with Alt and for F10. Marking
                // it handled stops it from reaching later handlers on its route.
                if (e.Key == Key.System)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                velraren.SDK.Helper.Helper.WriteLogEntries(ex, "TrackingAttemptNotification => UserControl_KeyDown");

            }
        }
    }
}
