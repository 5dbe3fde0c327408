/*
 * A transient notification window that places itself at the bottom-right of the work area and
 * closes itself through a DispatcherTimer. It closes 10 seconds after construction, or 6 seconds
 * after the latest mouse movement. Its primary button asks the supplied dashboard to open
 * tabItmOSPrivacy as a popup, then closes. _isAppEnagagementIpmOpen is true between the Loaded and
 * Unloaded events.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using dravoVik.ModelHelper;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for SpInAppEngagement.xaml
    /// </summary>
    public partial class SpInAppEngagementIpm : Window
    {
        public bool _isAppEnagagementIpmOpen = false;
        /// <summary>
        /// Auto-close timer; _closer_Tick stops it before calling Close, so it fires only once.
        /// </summary>
        DispatcherTimer _closer = new DispatcherTimer();

        public string Text { get; set; }
        public string PrimaryBtnText { get; set; }
        public velrarenDashboard VelrarenDashboard { get; set; }

        public SpInAppEngagementIpm(velrarenDashboard velrarenDashboard, string text, string primaryBtnText)
        {
            // Text, PrimaryBtnText and DataContext are set before InitializeComponent because
            // these auto-properties raise no change notification. Bindings only see values present
            // when they first resolve.
            Text = text;
            PrimaryBtnText = primaryBtnText;
            this.VelrarenDashboard = velrarenDashboard;
            this.DataContext = this;

            InitializeComponent();

            _closer.Tick += _closer_Tick;
            // The 10-second interval applies only until the first mouse move, when RestartCloser
            // switches it to 6 seconds.
            _closer.Interval = TimeSpan.FromSeconds(10);
            _closer.Start();
        }

        private void _closer_Tick(object sender, EventArgs e)
        {
            try
            {
                _closer.Stop();
                Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SpInAppEngagementIpm => _closer_Tick");
            }
        }

        private void InAppEngangementIpm_Close(object sender, RoutedEventArgs e)
        {
            try
            {
               CloseSelf();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SpInAppEngagementIpm => InAppEngangementIpm_Close");
            }
        }

        private void SpInAppEngagementIpm_OnUnloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _isAppEnagagementIpmOpen = false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SpInAppEngagementIpm => SpInAppEngagementIpm_OnUnloaded");
            }
        }

        private void SpInAppEngagementIpm_OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _isAppEnagagementIpmOpen = true;
                // Width and Height are the declared sizes, not measured ones; if either is left at
                // auto (NaN), Left or Top becomes NaN too.
                DoBottomRight(Width, Height);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SpInAppEngagementIpm => SpInAppEngagementIpm_OnLoaded");
            }
        }

        private void SpInAppEngagementIpm_OnMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                RestartCloser();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SpInAppEngagementIpm => SpInAppEngagementIpm_OnMouseMove");
            }
        }


        private void SpInAppEngagementIpm_OnKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Alt combinations and F10 arrive as Key.System; marking them handled stops them
                // being routed further.
                if (e.Key == Key.System)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SpInAppEngagementIpm => SpInAppEngagementIpm_OnKeyDown");
            }
        }

        private void SpInAppEngagementIpm_PrimaryBtnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The call is queued on the dispatcher, so OpenPopUpWindow runs only after this
                // handler, including the Close below, has finished.
                Dispatcher?.BeginInvoke(new Action(() =>
                {
                    VelrarenDashboard.OpenPopUpWindow(VelrarenDashboard.tabItmOSPrivacy);
                }));

                // Stopping the timer keeps a pending tick from calling Close on a window that is
                // already closed.
                if (_closer.IsEnabled)
                {
                    _closer.Stop();
                }

                Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SpInAppEngagementIpm => SpInAppEngagementIpm_PrimaryBtnClick");
            }
        }

        private void CloseSelf()
        {
            try
            {
                // Close is deferred through BeginInvoke so it runs after the click that triggered
                // it has finished routing.
                Dispatcher?.BeginInvoke(new Action(() =>
                {
                    Close();
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SpInAppEngagementIpm => CloseSelf");
            }
        }

        private void DoBottomRight(double w, double h)
        {
            try
            {
                Rect workingArea = SystemParameters.WorkArea;
                // Example: with a work area ending at Right 1920 and Bottom 1040, a 360 × 120
                // window gets Left 1560 and Top 920.
                Left = workingArea.Right - w;
                Top = workingArea.Bottom - h;
                Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SpInAppEngagementIpm => DoBottomRight");
            }
        }

        private void RestartCloser()
        {
            try
            {
                if (_closer != null)
                {
                    _closer.Stop();
                    // Each move restarts the countdown. For example, a window opened at 0 s and
                    // moved at 8 s closes at 14 s instead of 10 s.
                    _closer.Interval = TimeSpan.FromSeconds(6);
                    _closer.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SpInAppEngagementIpm => RestartCloser");
            }
        }
    }
}
