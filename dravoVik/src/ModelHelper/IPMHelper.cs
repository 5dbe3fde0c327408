using System;
using System.Linq;
using System.Threading;
using System.Web;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using dravoVik.CustomControl;
using Hardcodet.Wpf.TaskbarNotification;
using Microsoft.Win32;

namespace dravoVik.ModelHelper
{
    /// <summary>
    /// Reply handed to the page script by IPMNativeHost.
    /// </summary>
    public class IPMCallback
    {
        public string code { get; set; }
        public string description { get; set; }
    }

    /// <summary>
    /// In-product messages: builds the message page URLs, shows them as a tray toast (modeless)
    /// or a window (modal), and runs the timer that shows the periodic message once every
    /// IPMConfig.IterationIPMWait seconds (HKCU epochForNextIPM holds when it is due).
    /// </summary>
    public class IPMHelper
    {
        /// <summary>
        /// The names of the dashboard's three embedded element-234 pages, in LoadElem234Content order.
        /// </summary>
        public static string[] Ipm234Reference = { "headerui", "privacyscore", "systemprivacy" };

        private readonly velrarenDashboard dashboard;
        public DispatcherTimer ipmTimer;

        public IPMHelper(velrarenDashboard dashboard)
        {
            this.dashboard = dashboard;
        }

        /// <summary>
        /// The page of an IPM element: IPMUrl with action, element, language, product and ui,
        /// followed by every "p_" value of the HKCU APTimenVersion key (licence and usage state).
        /// </summary>
        public string GetCustomElemUrl(int element, string ui)
        {
            try
            {
                var query = HttpUtility.ParseQueryString(string.Empty);
                query["action"] = Convert.ToString(Constants.IPMConfig.actionOnlineContent);
                query["p_elm"] = Convert.ToString(element);
                query["p_lng"] = new velrarenHelper().GetLanguageCodeBaseOnScienceStandard();
                query["p_pro"] = Convert.ToString(Constants.IPMConfig.p_pro);
                if (!string.IsNullOrEmpty(ui))
                {
                    query["p_ui"] = ui;
                }
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath))
                {
                    foreach (string name in key?.GetValueNames().Where(n => n.StartsWith("p_")) ?? Enumerable.Empty<string>())
                    {
                        query[name] = Convert.ToString(key.GetValue(name));
                    }
                }
                return Constants.IPMConfig.IPMUrl + "?" + query;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "IPMHelper => GetCustomElemUrl");
                return string.Empty;
            }
        }

        /// <summary>
        /// Shows the page as a toast above the tray; the page sizes it on load (window.onload).
        /// </summary>
        public void ShowModalLessWindow(string url, int width, int height)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(url) || TaskbarIcon.IsIPMOpen)
                {
                    return;
                }
                var notification = new IPMNotification(dashboard, url) { NWidth = width, NHeight = height };
                velrarenDashboard.notifyIcon?.ShowCustomBalloon(notification, PopupAnimation.Slide, null, BalloonPosition.BottomRight);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "IPMHelper => ShowModalLessWindow");
            }
        }

        /// <summary>
        /// Shows the page in its own window over the dashboard; it appears once the page has loaded.
        /// </summary>
        public void ShowModalWindow(string url)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(url))
                {
                    return;
                }
                new IPMNotificationHeader(dashboard, url, dashboard.Width, dashboard.Height).Show();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "IPMHelper => ShowModalWindow");
            }
        }

        /// <summary>
        /// Asks the running app to bring its window to the front (the dashboard waits on this event).
        /// </summary>
        public static void GetAppInForefront()
        {
            try
            {
                new EventWaitHandle(false, EventResetMode.AutoReset, "ATP-GLOBAL_SetForeground").Set();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "IPMHelper => GetAppInForefront");
            }
        }

        /// <summary>
        /// (Re)arms the timer for the next periodic message: when epochForNextIPM is due, or not set,
        /// it fires after LaunchWait seconds (SleepWait after a resume from sleep).
        /// </summary>
        public void SyncIPMTimer(bool isResume = false)
        {
            try
            {
                double now = new velrarenHelper().GetCurrentEpochTime();
                double next = 0;
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath))
                {
                    double.TryParse(Convert.ToString(key?.GetValue(Constants.IPMConfig.epochForNextIPM)), out next);
                }
                double wait = Math.Max(next - now, isResume ? Constants.IPMConfig.SleepWait : Constants.IPMConfig.LaunchWait);
                if (ipmTimer == null)
                {
                    ipmTimer = new DispatcherTimer();
                    ipmTimer.Tick += IPMExecute;
                }
                ipmTimer.Stop();
                ipmTimer.Interval = TimeSpan.FromSeconds(wait);
                ipmTimer.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "IPMHelper => SyncIPMTimer");
            }
        }

        /// <summary>
        /// Shows the periodic message (the toaster element) and schedules the next one a day later.
        /// Without internet it tries again after NoInternetWait seconds.
        /// </summary>
        public void IPMExecute(object sender, EventArgs e)
        {
            try
            {
                ipmTimer?.Stop();
                var helper = new velrarenHelper();
                if (!helper.CheckForInternetConnection())
                {
                    if (ipmTimer != null)
                    {
                        ipmTimer.Interval = TimeSpan.FromSeconds(Constants.IPMConfig.NoInternetWait);
                        ipmTimer.Start();
                    }
                    return;
                }
                ShowModalLessWindow(GetCustomElemUrl(Constants.IPMConfig.elmToaster, string.Empty), 670, 400);
                int now = Convert.ToInt32(helper.GetCurrentEpochTime());
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath))
                {
                    key.SetValue(Constants.IPMConfig.epochAtLastIPM, Convert.ToString(now));
                    key.SetValue(Constants.IPMConfig.epochForNextIPM, Convert.ToString(now + Constants.IPMConfig.IterationIPMWait));
                }
                SyncIPMTimer();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "IPMHelper => IPMExecute");
            }
        }
    }
}
