/*
 * Shows a small notification window at the bottom right of the work area, with a heading, a
 * message and one or two buttons, and closes it on its own. A DispatcherTimer closes the window 10
 * seconds after construction, and mouse movement restarts it with a 6-second interval. Both button
 * commands queue a close and then invoke the caller's Action. The static IsPrivacyNotificationOpen
 * flag tracks whether a window is loaded.
 */
using dravoVik.ModelHelper;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for SystemPrivacyNotification.xaml
    /// </summary>
    public partial class SystemPrivacyNotification : Window
    {
        /// <summary>
        /// The auto-close timer starts in the constructor, so the countdown begins before the
        /// window is shown.
        /// </summary>
        DispatcherTimer closer = new DispatcherTimer();
        PrivacyNotify Notify = PrivacyNotify.None;

        /// <summary>
        /// Static, so all instances share it: Loaded sets it and Unloaded clears it, which means
        /// one window closing clears it even if another is still open.
        /// </summary>
        public static bool IsPrivacyNotificationOpen = false;

        public Action OpenSettingView;
        public Action PrimaryButtonClick;

        /// <summary>
        /// Each get builds a new DelegateCommand. ButtonClose_Click only queues Close on the
        /// dispatcher, so the OpenSettingView callback runs before the window actually closes.
        /// </summary>
        public ICommand OpenSettingViewCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CommandAction = () =>
                    {
                        ButtonClose_Click(null, null);

                        OpenSettingView?.Invoke();
                    }
                };
            }
        }

        public ICommand PrimaryButtonCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CommandAction = () =>
                    {
                        ButtonClose_Click(null, null);

                        PrimaryButtonClick?.Invoke();
                    }
                };
            }
        }

        /// <summary>
        /// These properties raise no change notification, so they must be set before the bindings
        /// read them; the constructor sets them before DataContext and InitializeComponent.
        /// </summary>
        string _heading;
        public string Heading
        {
            get { return _heading; }
            set { _heading = value; }
        }

        string _message;
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        string _primaryButtonText;
        public string PrimaryButtonText
        {
            get { return _primaryButtonText; }
            set { _primaryButtonText = value; }
        }

        string secondaryButtonText;
        public string SecondaryButtonText
        {
            get { return secondaryButtonText; }
            set { secondaryButtonText = value; }
        }

        bool showSecondaryButton;
        public bool ShowSecondaryButton
        {
            get { return showSecondaryButton; }
            set { showSecondaryButton = value; }
        }

        velrarenDashboard dashboard;
        public velrarenDashboard Dashboard
        {
            get { return dashboard; }
            set { dashboard = value; }
        }

        public SystemPrivacyNotification(velrarenDashboard _dashboard, PrivacyNotify _notify, string title, string msg, string primaryButton, string secondaryButton = "")
        {
            try
            {
                Dashboard = _dashboard;

                Heading = title;
                Message = msg;
                PrimaryButtonText = primaryButton;
                Notify = _notify;

                // The secondary button is shown only when a non-empty label is passed; otherwise
                // ShowSecondaryButton keeps its default of false.
                if (!String.IsNullOrEmpty(secondaryButton))
                {
                    SecondaryButtonText = secondaryButton;
                    ShowSecondaryButton = true;
                }

                // Setting DataContext to the window itself makes bindings in the markup resolve
                // against this window's properties.
                this.DataContext = this;
                InitializeComponent();

                closer.Tick += new EventHandler(Closer_Tick);
                closer.Interval = TimeSpan.FromSeconds(10);
                closer.Start();
            }
            catch (Exception ex)
            {
                velraren.SDK.Helper.Helper.WriteLogEntries(ex, "SystemPrivacyNotification");
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CloseSelf();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SystemPrivacyNotification => ButtonClose_Click");
            }
        }

        private void Notification_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                RestartCloser();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SystemPrivacyNotification => Notification_MouseMove");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                IsPrivacyNotificationOpen = true;
                DoBottomRight(Width, Height);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SystemPrivacyNotification => Window_Loaded");
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                IsPrivacyNotificationOpen = false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SystemPrivacyNotification => Window_Unloaded");
            }
        }

        void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Alt combinations arrive as Key.System; marking them handled stops further
                // processing of them in the window.
                if (e.Key == Key.System)
                {
                    e.Handled = true; //Key.LeftAlt & Key.RightAlt
                }
            }
            catch (Exception ex)
            {
                velraren.SDK.Helper.Helper.WriteLogEntries(ex, "SystemPrivacyNotification => Window_KeyDown");
            }
        }

        private void DoBottomRight(double w, double h)
        {
            try
            {
                // WorkArea excludes the taskbar, so the window sits just above it. For example, a
                // work area ending at 1920 by 1040 with a 400 by 150 window gives Left 1520 and
                // Top 890.
                var screen = SystemParameters.WorkArea;

                this.Left = screen.Right - w;
                this.Top = screen.Bottom - h;

                this.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SystemPrivacyNotification => Window_Unloaded");
            }
        }

        private void Closer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped first so it cannot tick again while the window closes.
                closer.Stop();

                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SystemPrivacyNotification => Closer_Tick");
            }
        }
        /// <summary>
        /// Called on mouse movement. Stopping and restarting resets the countdown, and from then on
        /// the delay is 6 seconds instead of the initial 10.
        /// </summary>
        public void RestartCloser()
        {
            try
            {
                closer.Stop();
                closer.Interval = TimeSpan.FromSeconds(6);
                closer.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SystemPrivacyNotification => RestartCloser");
            }
        }

        public void CloseSelf()
        {
            try
            {
                // BeginInvoke queues Close instead of running it, so this returns at once and the
                // window closes when the dispatcher reaches the queued call.
                this.Dispatcher.BeginInvoke(new Action(() => { Close(); }));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SystemPrivacyNotification => CloseSelf");
            }
        }
    }
}
