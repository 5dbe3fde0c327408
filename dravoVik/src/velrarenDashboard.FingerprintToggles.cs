using System;
using velraren.WPFControls;
using Microsoft.Win32;
using Priroto.TrackOFF.Common;
using Priroto.TrackOFF.Model;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Hardcodet.Wpf.TaskbarNotification;
using velraren.HelperClass;
using CefSharp.Wpf;
using CefSharp;
using MessageBox = System.Windows.MessageBox;
using WinForms = System.Windows.Forms;
using sdk;
using velraren.Interface;
using velraren.domain.Entities;
using Newtonsoft.Json;
using System.Web;
using dravoVik.ModelHelper;
using dravoVik.ObfuscationCode;
using StringWriter = velraren.HelperClass.StringWriter;
using System.Net.Http;

using velraren.view;
using dravoVik.Models;
using static dravoVik.ModelHelper.Constants;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velrarenDashboard.xaml
    /// </summary>
    public partial class velrarenDashboard : Window, INotifyPropertyChanged
    {

        /// <summary>
        /// Creates the embedded browsers, or shows them again if they already exist. The header
        /// browser is handled for every tier, but the privacy-score and system-privacy browsers
        /// only for FreeLimited and Trial. isIPMActivated is set to true at the end on every path,
        /// whatever the tier.
        /// </summary>
        public void Init234()
        {
            if (VelrarenVersion == EnumHelper.velrarenVersion.FreeLimited || VelrarenVersion == EnumHelper.velrarenVersion.Trial)
            {
                try
                {
                    // A failure to load the extra style is only logged, so the browsers below are
                    // still created.
                    velraren.App.styleResources.Add(new ResourceDictionary()
                    {
                        Source = new Uri(appSrc + @"style\BoldButton.xaml", UriKind.Relative)
                    });
                }
                catch (Exception ex)
                {
                    L.Error("Error occurred while loading BoldButton.xaml -> " + ex.Message);
                }
            }
            if (cefBrowserHeader == null)
            {
                // The Name given here is the key that the FrameLoadEnd switch below and the ui
                // argument of LoadIpmByUi match on, so the three strings must stay the same.
                cefBrowserHeader = new ChromiumWebBrowser { Name = "headerui" };
                DockPanel.SetDock(cefBrowserHeader, Dock.Top);
                // Inserting at index 0 makes the new browser the first item in its container.
                IPM234ContainerHeader.Items.Insert(0, cefBrowserHeader);
            }
            else
            {
                // A browser that already exists is reused and just made visible, not rebuilt.
                cefBrowserHeader.Visibility = Visibility.Visible;
            }
            if (VelrarenVersion == EnumHelper.velrarenVersion.FreeLimited || VelrarenVersion == EnumHelper.velrarenVersion.Trial)
            {
                if (cefBrowserPrivacyScore == null)
                {
                    cefBrowserPrivacyScore = new ChromiumWebBrowser { Name = "privacyscore" };
                    DockPanel.SetDock(cefBrowserPrivacyScore, Dock.Top);
                    IPM234ContainerPrivacyScore.Items.Insert(0, cefBrowserPrivacyScore);
                }
                else
                {
                    cefBrowserPrivacyScore.Visibility = Visibility.Visible;
                }

                if (cefBrowserSystempPrivacy == null)
                {
                    cefBrowserSystempPrivacy = new ChromiumWebBrowser { Name = "systemprivacy" };
                    DockPanel.SetDock(cefBrowserSystempPrivacy, Dock.Top);
                    IPM234ContainerSystemPrivacy.Items.Insert(0, cefBrowserSystempPrivacy);
                }
                else
                {
                    cefBrowserSystempPrivacy.Visibility = Visibility.Visible;
                }

                if (cefBrowserHeader != null)
                {
                    // CefSharp raises FrameLoadEnd off the UI thread, so the container change is
                    // sent to the dispatcher. ResetIPM runs after Invoke returns, still on the
                    // event's thread.
                    cefBrowserHeader.FrameLoadEnd += delegate (object sender, FrameLoadEndEventArgs e)
                    {
                        Dispatcher.Invoke(delegate
                        {
                            var webBrowser = sender as ChromiumWebBrowser;
                            // A sender that is not a ChromiumWebBrowser gives a null name and ends
                            // up in the default case, which does nothing.
                            switch (webBrowser?.Name)
                            {
                                // After a frame finishes loading, the container whose name matches
                                // the sender is collapsed.
                                case "headerui":
                                    {
                                        IPM234ContainerHeader.Visibility = Visibility.Collapsed;
                                        break;
                                    }
                                case "privacyscore":
                                    {
                                        IPM234ContainerPrivacyScore.Visibility = Visibility.Collapsed;
                                        break;
                                    }
                                case "systemprivacy":
                                    {
                                        IPM234ContainerSystemPrivacy.Visibility = Visibility.Collapsed;
                                        break;
                                    }
                                default:
                                    break;
                            }
                        });
                        ResetIPM();
                    };
                }
                // ResetIPM also runs once straight away, without waiting for any page load.
                ResetIPM();
            }

            // Set for every tier, including those that skipped the block above.
            isIPMActivated = true;
        }

        /// <summary>
        /// Loads a URL into the pane named by ui. An empty or whitespace URL, or an unknown ui
        /// name, does nothing. The header always loads. The other two panes load only for
        /// FreeLimited and Trial; for any other tier their container is collapsed and their browser
        /// is disposed.
        /// </summary>
        private void LoadIpmByUi(string ui, string url)
        {
            if (!string.IsNullOrWhiteSpace(url))
            {
                switch (ui)
                {
                    case "headerui":
                        {
                            // The field and container are passed by ref so that LoadIpmElem can
                            // swap the objects stored in them.
                            LoadIpmElem(ref cefBrowserHeader, ref IPM234ContainerHeader, ui, url);
                            break;
                        }
                    case "privacyscore":
                        {
                            if (VelrarenVersion == EnumHelper.velrarenVersion.FreeLimited || VelrarenVersion == EnumHelper.velrarenVersion.Trial)
                            {
                                IPM234ContainerPrivacyScore.Visibility = Visibility.Visible;
                                LoadIpmElem(ref cefBrowserPrivacyScore, ref IPM234ContainerPrivacyScore, ui, url);
                            }
                            else
                            {
                                IPM234ContainerPrivacyScore.Visibility = Visibility.Collapsed;

                                // The ?. covers a browser that was never created. Setting the
                                // field to null means a later Init234 builds a new one rather than
                                // reusing the disposed object.
                                cefBrowserPrivacyScore?.Dispose();
                                cefBrowserPrivacyScore = null;
                            }

                            break;
                        }
                    case "systemprivacy":
                        {
                            if (VelrarenVersion == EnumHelper.velrarenVersion.FreeLimited || VelrarenVersion == EnumHelper.velrarenVersion.Trial)
                            {
                                IPM234ContainerSystemPrivacy.Visibility = Visibility.Visible;
                                LoadIpmElem(ref cefBrowserSystempPrivacy, ref IPM234ContainerSystemPrivacy, ui, url);
                            }
                            else
                            {
                                IPM234ContainerSystemPrivacy.Visibility = Visibility.Collapsed;

                                cefBrowserSystempPrivacy?.Dispose();
                                cefBrowserSystempPrivacy = null;

                            }
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Acts only when key is CookieClearIntervalFF; any other key is ignored completely. First,
        /// if automaticCookieClear reports the flag that matches the chosen option, it calls
        /// ChangeFFToLowerOption. Then, on a background task, it stores the option and starts or
        /// stops the Firefox clearing timer.
        /// </summary>
        public void UpdateBrowserCookieSchedulerOption(SchedulerOptions option, string key)
        {
            if (key == ConfigKey.CookieClearIntervalFF)
            {
                switch (option)
                {
                    // Multiple and Never both test IsMultipleOptionForCookieDeletion. EightHours
                    // tests the fourth flag and TwentyFourHour tests the fifth.
                    case SchedulerOptions.Multiple:
                        {
                            if (automaticCookieClear.IsMultipleOptionForCookieDeletion)
                            {
                                automaticCookieClear.ChangeFFToLowerOption();
                            }
                            break;
                        }
                    case SchedulerOptions.EightHours:
                        {
                            if (automaticCookieClear.IsForthOptionForCookieDeletion)
                            {
                                automaticCookieClear.ChangeFFToLowerOption();
                            }
                            break;
                        }
                    case SchedulerOptions.TwentyFourHour:
                        {
                            if (automaticCookieClear.IsFifthOptionForCookieDeletion)
                            {
                                automaticCookieClear.ChangeFFToLowerOption();
                            }
                            break;
                        }
                    case SchedulerOptions.Never:
                        {
                            if (automaticCookieClear.IsMultipleOptionForCookieDeletion)
                            {
                                automaticCookieClear.ChangeFFToLowerOption();
                            }
                            break;
                        }
                    default:
                        break;
                }
                Task.Run(delegate
                {
                    // The old value must be read before configKeyHelper.Update runs, because
                    // reading it afterwards would always equal option and the timer would never be
                    // restarted.
                    SchedulerOptions oldVal = Option(hklmConfig.GetValue(ConfigKey.CookieClearIntervalFF).ToLTString());
                    configKeyHelper.Update(key, option);
                    UpdateAutomaticCookieClearingOptionInRegistry();
                    // The timer is stopped for FreeLimited, for None, and for Never. On any other
                    // tier, a new option restarts it. If the option is unchanged, the timer is
                    // left as it was.
                    if (VelrarenVersion != EnumHelper.velrarenVersion.FreeLimited &&
                        VelrarenVersion != EnumHelper.velrarenVersion.None &&
                        option != SchedulerOptions.Never)
                    {
                        if (oldVal != option)
                        {
                            int timeVar = 0;
                            // A ScheduleFirefoxTestTimer value in seconds overrides the interval
                            // only if it is numeric and between 120 and 1800. For example, 300
                            // gives a 5-minute interval, while 60 or 3600 falls back to the
                            // option.
                            if ((hklmConfig?.GetValue("ScheduleFirefoxTestTimer")?.ToLTString()).ValidateNumber(ref timeVar)
                                && timeVar >= 120 && timeVar <= 1800)//minimum 2 min and max 30 min is allowed other wise default scheduler option should be used
                            {
                                dtClearCookieSchedulerFF.Interval = TimeSpan.FromSeconds(timeVar);
                            }
                            else
                            {
                                // In the fallback, the numeric value of the SchedulerOptions
                                // member is used as a number of hours.
                                dtClearCookieSchedulerFF.Interval = TimeSpan.FromHours(Convert.ToInt32(option));
                            }

                            dtClearCookieSchedulerFF.Start();
                        }
                    }
                    else
                    {
                        // The ?. stops a timer only if one exists.
                        dtClearCookieSchedulerFF?.Stop();
                    }
                });
            }
        }

        public bool ObfuscateChromeFingerprint(string extensionID)
        {
            var prevObf = Task.Factory.StartNew(() => bfp.ObfuscateChromeFingerprint(extensionID));
            prevObf.ContinueWith(delegate (Task<bool> obfuscation)
            {
                if (obfuscation.Result)
                {
                    Task.Factory.StartNew(delegate
                    {
                        // Convert.ToBoolean returns false for a null setting, so a missing value
                        // means no notification.
                        if (Convert.ToBoolean(configKeyHelper.GetAppValue(ConfigKey.IsFingerprintNotify)))
                        {
                            VelrarenNotifyMe(Convert.ToString(languageDictionary["FingerprintChanged"]),
                                ApplicationConst.FingerprintChanged, BalloonIcon.Info);
                        }
                    });
                }
                return obfuscation.Result;
            });
            return prevObf.Result;
        }

        public bool ObfuscateFirefoxFingerprint(string extensionID)
        {
            var prevObf = Task.Factory.StartNew(() => bfp.ObfuscateFirefoxFingerprint(extensionID));
            prevObf.ContinueWith(delegate (Task<bool> obfuscation)
            {
                if (obfuscation.Result)
                {
                    Task.Factory.StartNew(delegate
                    {
                        if (Convert.ToBoolean(configKeyHelper.GetAppValue(ConfigKey.IsFingerprintNotify)))
                        {
                            VelrarenNotifyMe(Convert.ToString(languageDictionary["FingerprintChanged"]),
                                ApplicationConst.FingerprintChanged, BalloonIcon.Info);
                        }
                    });
                }
                return obfuscation.Result;
            });
            return prevObf.Result;
        }

        /// <summary>
        /// Same blocking pattern for Opera. The result returned comes from bfp, not from the
        /// continuation.
        /// </summary>
        public bool ObfuscateOperaFingerprint(string extensionID)
        {
            var prevObf = Task.Factory.StartNew(() => bfp.ObfuscateOperaFingerprint(extensionID));
            prevObf.ContinueWith(delegate (Task<bool> obfuscation)
            {
                if (obfuscation.Result)
                {
                    Task.Factory.StartNew(delegate
                    {
                        if (Convert.ToBoolean(configKeyHelper.GetAppValue(ConfigKey.IsFingerprintNotify)))
                        {
                            VelrarenNotifyMe(Convert.ToString(languageDictionary["FingerprintChanged"]),
                                ApplicationConst.FingerprintChanged, BalloonIcon.Info);
                        }
                    });
                }
                return obfuscation.Result;
            });
            return prevObf.Result;
        }

        /// <summary>
        /// Same blocking pattern for Edge, with the same success-only notification.
        /// </summary>
        public bool ObfuscateEdgeFingerprint(string extensionID)
        {
            var prevObf = Task.Factory.StartNew(() => bfp.ObfuscateEdgeFingerprint(extensionID));
            prevObf.ContinueWith(delegate (Task<bool> obfuscation)
            {
                if (obfuscation.Result)
                {
                    Task.Factory.StartNew(delegate
                    {
                        if (Convert.ToBoolean(configKeyHelper.GetAppValue(ConfigKey.IsFingerprintNotify)))
                        {
                            VelrarenNotifyMe(Convert.ToString(languageDictionary["FingerprintChanged"]),
                                ApplicationConst.FingerprintChanged, BalloonIcon.Info);
                        }
                    });
                }
                return obfuscation.Result;
            });
            return prevObf.Result;
        }

        /// <summary>
        /// Turns off fingerprint changes for one browser and starts restoring its defaults, without
        /// waiting for the restore to finish. A null browser or an unlisted value skips the switch
        /// and runs only the status check at the end.
        /// </summary>
        public void UpdateOnRestorationValue(AllowedBrowsers? browser)
        {
            // The notification setting is read once, before the switch, and the continuations use
            // that captured value.
            bool isFingerprintNotificationToShow = Convert.ToBoolean(configKeyHelper.GetAppValue(ConfigKey.IsFingerprintNotify));
            switch (browser)
            {
                case AllowedBrowsers.GoogleChrome:
                    {
                        // The browser's enabled flag and its GlobalFGChanges key are cleared
                        // before the restore starts.
                        IsChromeBrowserEnabled = false;
                        configKeyHelper.Update(ConfigKey.GlobalFGChangesCH, "false");
                        var prevRestoration = Task.Factory.StartNew(bfp.ChromeRestoreToDefault);
                        // The continuation runs however the restore ends, since prev is never
                        // examined. It may notify, then recomputes PrivacyScoreValue after the
                        // restore is done.
                        prevRestoration.ContinueWith(delegate (Task<bool> prev)
                        {
                            if (isFingerprintNotificationToShow)
                            {
                                VelrarenNotifyMe(Convert.ToString(languageDictionary["FingerprintRestored"]),
                                    ApplicationConst.FingerprintRestored, BalloonIcon.Info);
                            }
                            PrivacyScoreValue = Convert.ToString(velrarenHelper.GetPrivacyScore());
                        });
                        break;
                    }
                case AllowedBrowsers.MozillaFirefox:
                    {
                        // Same steps as the Chrome case, applied to Firefox's flag, key and
                        // restore call.
                        IsFireFoxBrowserEnabled = false;
                        configKeyHelper.Update(ConfigKey.GlobalFGChangesFF, "false");
                        var prevRestoration = Task.Factory.StartNew(bfp.FirefoxRestoreToDefault);
                        prevRestoration.ContinueWith(delegate (Task<bool> prev)
                        {
                            if (isFingerprintNotificationToShow)
                            {
                                VelrarenNotifyMe(Convert.ToString(languageDictionary["FingerprintRestored"]),
                                    ApplicationConst.FingerprintRestored, BalloonIcon.Info);
                            }
                            PrivacyScoreValue = Convert.ToString(velrarenHelper.GetPrivacyScore());
                        });
                        break;
                    }
                case AllowedBrowsers.Opera:
                    {
                        // Same steps for Opera.
                        IsOperaBrowserEnabled = false;
                        configKeyHelper.Update(ConfigKey.GlobalFGChangesOPERA, "false");
                        var prevRestoration = Task.Factory.StartNew(bfp.OperaRestoreToDefault);
                        prevRestoration.ContinueWith(delegate (Task<bool> prev)
                        {
                            if (isFingerprintNotificationToShow)
                            {
                                VelrarenNotifyMe(Convert.ToString(languageDictionary["FingerprintRestored"]),
                                    ApplicationConst.FingerprintRestored, BalloonIcon.Info);
                            }
                            PrivacyScoreValue = Convert.ToString(velrarenHelper.GetPrivacyScore());
                        });
                        break;
                    }
                case AllowedBrowsers.InternetExplorer:
                    {
                        // Same steps for Internet Explorer.
                        IsIEBrowserEnabled = false;
                        configKeyHelper.Update(ConfigKey.GlobalFGChangesIE, "false");
                        var prevRestoration = Task.Factory.StartNew(bfp.IERestoreToDefault);
                        prevRestoration.ContinueWith(delegate (Task<bool> prev)
                        {
                            if (isFingerprintNotificationToShow)
                            {
                                VelrarenNotifyMe(Convert.ToString(languageDictionary["FingerprintRestored"]),
                                    ApplicationConst.FingerprintRestored, BalloonIcon.Info);
                            }
                            PrivacyScoreValue = Convert.ToString(velrarenHelper.GetPrivacyScore());
                        });
                        break;
                    }
                case AllowedBrowsers.MicrosoftEdge:
                    {
                        // Same steps for Edge.
                        IsEdgeBrowserEnabled = false;
                        configKeyHelper.Update(ConfigKey.GlobalFGChangesEDGE, "false");
                        var prevRestoration = Task.Factory.StartNew(bfp.EdgeRestoreToDefault);
                        prevRestoration.ContinueWith(delegate (Task<bool> prev)
                        {
                            if (isFingerprintNotificationToShow)
                            {
                                VelrarenNotifyMe(Convert.ToString(languageDictionary["FingerprintRestored"]),
                                    ApplicationConst.FingerprintRestored, BalloonIcon.Info);
                            }
                            PrivacyScoreValue = Convert.ToString(velrarenHelper.GetPrivacyScore());
                        });
                        break;
                    }
                default:
                    break;
            }

            var browserObfuscationStatus = velrarenHelper.GetBrowsersObfuscationStatus();

            if (!(browserObfuscationStatus.Chrome || browserObfuscationStatus.Opera || browserObfuscationStatus.Edge || browserObfuscationStatus.Firefox ||
               browserObfuscationStatus.IE))
            {
                // A value that is missing or not a number leaves result at 0, so 0 is recorded as
                // the last count.
                int.TryParse(configKeyHelper.GetAppValue(ConfigKey.TrackingAttemptsBlocked_CurrentID), out int result);
                // The current blocked-tracker count is saved as the last count, and then the
                // running counter is reset to "0".
                velrarenEntriesHelper.UpdateLastTrackerCount(result);
                configKeyHelper.Update(ConfigKey.TrackingAttemptsBlocked_CurrentID, "0");
            }
        }

        /// <summary>
        /// Turns start-at-logon on when isTrue is true and off when it is false. If machineConfig
        /// mentions Windows XP or Vista (the match ignores case), the registry Run key is used.
        /// Otherwise a Task Scheduler task is used.
        /// </summary>
        public void AddAutoRegistryChanges(bool isTrue)
        {
            if ((machineConfig.IndexOf("Windows XP", StringComparison.InvariantCultureIgnoreCase) != -1) ||
                (machineConfig.IndexOf("Vista", StringComparison.InvariantCultureIgnoreCase) != -1))
            {
                // Opens the Wow6432Node Run key for writing if it exists, and otherwise the native
                // Run key.
                var velrarenConfig = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Run", true) ??
                                        Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
                var registryKeys = new Dictionary<string, string> { };
                // When turning off, the value is overwritten with a single space rather than
                // deleted.
                registryKeys.Add("CalteNex", isTrue ? Directory.GetCurrentDirectory() + @"\VelrarenAntiTrackPremiumStart.lnk" + "\"" : " ");
                velrarenRegistryHelper.WriteRegistryKey(ref registryKeys, velrarenConfig);
            }
            else
            {
                // /K keeps cmd open after the create command, while /C makes cmd exit after the
                // delete. Create imports the task definition from the XML file in the current
                // directory, and /f overwrites an existing task or skips the delete prompt.
                var Arguments = isTrue ? @"/K schtasks /create /xml """
                                + Directory.GetCurrentDirectory() + @"\VelrarenAntiTrackPremiumStart.xml"
                                + @""" /TN \Microsoft\Windows\CalteNex\CalteNexStart /f" :
                                @"/C schtasks /delete /TN \Microsoft\Windows\CalteNex\CalteNexStart /f";
                Process cmd = new Process();
                cmd.StartInfo = new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = "cmd.exe",
                    Verb = "runas",
                    Arguments = Arguments
                };
                cmd.Start();
                // On removal, the method waits for cmd to exit and then releases the handle. On
                // creation, /K would keep cmd running, so the process is killed after a 500 ms
                // pause instead of being waited on.
                if (!isTrue)
                {
                    cmd.WaitForExit();
                    cmd.Close();
                }
                else
                {
                    Thread.Sleep(500);
                    cmd.Kill();
                }
            }
        }

    }
}
