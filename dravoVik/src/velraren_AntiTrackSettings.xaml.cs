/*
 * Settings window laid over the dashboard: it takes the dashboard's size, binds to its own
 * properties, and lets the user change the application language, check for updates, copy the
 * activation code and open activation. The constructor works out the licence expiry text and
 * whether the newer-version section shows. The language combo box handler treats its first
 * selection as the startup value and only later changes as user requests. The update check runs on
 * a background task, calls the dashboard's updater on the UI thread, and reports results through
 * notification dialogs that are also marshalled to the UI thread. The constructor and each event
 * handler wrap their body in a try/catch that logs the exception.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using dravoVik.ModelHelper;
using dravoVik.Models;
using velraren.ModelHelper;
using velraren.SDK.Helper;
using Microsoft.Win32;
using Upd;
using Helper = dravoVik.ModelHelper.Helper;

namespace dravoVik {
    /// <summary>
    /// Interaction logic for velraren_AntiTrackSettings.xaml
    /// </summary>
    public partial class velraren_AntiTrackSettings : Window, INotifyPropertyChanged {
        private ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
        /// <summary>
        /// Starts true so the first SelectionChanged is taken as the current language, with no
        /// prompt and no restart; that first call clears it.
        /// </summary>
        public bool IsApplicationLaunch = true;
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name) {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Dictionary passed in by the dashboard and used for update notification texts; the
        /// language-change prompt reads Constants.Dictionary.LanguageDictionary instead.
        /// </summary>
        private ResourceDictionary languageDictionary;

        /// <summary>
        /// Cleared while an update check runs and set back to true on each exit path of
        /// btnUpdateMyself_Click, including its continuation.
        /// </summary>
        private bool _IsCheckForUpdatesEnabled;
        public bool IsCheckForUpdatesEnabled {
            get {
                return _IsCheckForUpdatesEnabled;
            }
            set {
                _IsCheckForUpdatesEnabled = value;
                OnPropertyChanged("IsCheckForUpdatesEnabled");
            }
        }

        private velrarenDashboard _dashboard;
        public velrarenDashboard Dashboard {
            get {
                return _dashboard;
            }
            set {
                _dashboard = value;
                OnPropertyChanged("Dashboard");
            }
        }

        /// <summary>
        /// Set by LoadInitialSettings, true only when the dashboard's latest version is strictly
        /// newer than its current one.
        /// </summary>
        private bool isToShowLatestVersionSection;
        public bool IsToShowLatestVersionSection {
            get {
                return isToShowLatestVersionSection;
            }
            set {
                isToShowLatestVersionSection = value;
                OnPropertyChanged("IsToShowLatestVersionSection");
            }
        }

        /// <summary>
        /// The constructor replaces this placeholder with an empty string, so the text stays empty
        /// unless UpdateValidTillProp finds a period in the product title.
        /// </summary>
        private string _validUntil = "MM.dd.yyyy";
        public string ValidUntil {
            get {
                return _validUntil;
            }
            set {
                _validUntil = value;
                OnPropertyChanged("ValidUntil");
            }
        }

        private velrarenHelper _velrarenHelper = new velrarenHelper();
        /// <summary>
        /// DataContext is set before InitializeComponent so markup bindings resolve against this
        /// window from the start. The dashboard must be non-null: its size is read next, and a null
        /// throws, which is only logged and skips the rest of the setup. If assigning the combo
        /// box's SelectedItem raises SelectionChanged, IsApplicationLaunch is still true, so no
        /// prompt appears.
        /// </summary>
        public velraren_AntiTrackSettings(velrarenDashboard _dashboard, ResourceDictionary _languageDictionary) {
            try {
                IsCheckForUpdatesEnabled = true;
                ValidUntil = string.Empty;

                this.languageDictionary = _languageDictionary;
                this.Dashboard = _dashboard;
                this.DataContext = this;
                InitializeComponent();

                this.ShowInTaskbar = false;

                this.Height = _dashboard.ActualHeight;
                this.Width = _dashboard.ActualWidth;

                // Setting Option Langauge from Dashboard.Options value
                ComboBoxSelectLanguage.SelectedItem = Dashboard.Options;

                UpdateValidTillProp();

                LoadInitialSettings();

                // Reports a screen view for the settings screen, with empty strings passed to
                // GetGACDParameters.
                GoogleAnalyticsHelper googleAnalyticsHelper = new GoogleAnalyticsHelper();
                googleAnalyticsHelper.ScreenviewCallout(Constants.GAConfig.Screenview.Settings, Dashboard.GetGACDParameters(string.Empty, string.Empty));
            } catch (Exception ex) {
                Helper.WriteLogEntries(ex, "velraren_AntiTrackSettings");
            }
        }

        /// <summary>
        /// The first call only records that startup is over. On later calls, if the new item
        /// differs from SelectionBoxItem, a modal alert owned by the dashboard asks for
        /// confirmation. If it is confirmed, the language goes to the registry, the dashboard is
        /// hidden and CloseTrackOFF(true) is called; otherwise the selection is put back. If
        /// LanguageDictionary is null, no alert is shown and isChangeLanguage stays true, so the
        /// change is applied unasked.
        /// </summary>
        private void ComboBoxSelectLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
                bool? isChangeLanguage = true;
                // Both operands are typed object, so this compares references.
                if (ComboBoxSelectLanguage.SelectedItem != ComboBoxSelectLanguage.SelectionBoxItem) {
                    if (!IsApplicationLaunch && Constants.Dictionary.LanguageDictionary != null) {
                        velraren_AlertPopup _alertPopup = new velraren_AlertPopup(Dashboard, Convert.ToString(Constants.Dictionary.LanguageDictionary["ChangeApplicationLanguage"]), Convert.ToString(Constants.Dictionary.LanguageDictionary["AreSureToChangeApplicationLanguage"]), true) {
                            Owner = Dashboard
                        };
                        // ShowDialog returns null or false when the alert closes without
                        // confirmation; only true goes on to apply the change.
                        isChangeLanguage = _alertPopup.ShowDialog();
                    }

                    if (isChangeLanguage == true) {
                        if (!IsApplicationLaunch) {
                            velraren.App.UpdateLanguageRegistryEntry((velrarenLanguages)ComboBoxSelectLanguage.SelectedItem);
                            // All four steps take the dashboard off screen and out of the taskbar
                            // before CloseTrackOFF(true) runs.
                            Dashboard.Opacity = 0;
                            Dashboard.ShowInTaskbar = false;
                            Dashboard.WindowState = WindowState.Minimized;
                            Dashboard.Hide();
                            Dashboard.CloseTrackOFF(true);
                        }
                    } else {
                        ComboBoxSelectLanguage.SelectedItem = ComboBoxSelectLanguage.SelectionBoxItem;
                    }
                }
                IsApplicationLaunch = false;
            } catch (Exception ex) {
                Helper.WriteLogEntries(ex, "velraren_AntiTrackSettings => ComboBoxSelectLanguage_SelectionChanged");
            }
        }

        private void ButtonCopyToClipboard_Click(object sender, RoutedEventArgs e) {
            try {
                // Clipboard.SetText throws on a null activation code or when another process holds
                // the clipboard; either case is only logged, and nothing is copied.
                Clipboard.SetText(Dashboard.ActivationCode);
            } catch (Exception ex) {
                Helper.WriteLogEntries(ex, "velraren_AntiTrackSettings => ButtonCopyToClipboard_Click");
            }
        }

        private void btnCloseMe_Click(object sender, RoutedEventArgs e) {
            try {
                Close();
            } catch (Exception ex) {
                Helper.WriteLogEntries(ex, "velraren_AntiTrackSettings => btnCloseMe_Click");
            }
        }

        /// <summary>
        /// The outer try only covers starting the task. An exception inside the task body is not
        /// caught here; it stays in the task, and the continuation still restores
        /// IsCheckForUpdatesEnabled.
        /// </summary>
        private void btnUpdateMyself_Click(object sender, RoutedEventArgs e) {
            try {
                Task.Factory.StartNew(() => {
                    IsCheckForUpdatesEnabled = false;
                    GoogleAnalyticsHelper helper = new GoogleAnalyticsHelper();
                    helper.EventActionCallout(Constants.GAConfig.Screenview.Settings, Constants.GAConfig.EventCategory.System, Constants.GAConfig.EventAction.Updates, Constants.GAConfig.EventLabel.Click, string.Empty, Dashboard.GetGACDParameters(string.Empty, Dashboard.Uc.VersionStr));

                    velrarenHelper helperInstance = new velrarenHelper();
                    // If the update endpoint's certificate check fails, an info notification with
                    // the code-prefixed up-to-date text is shown, a fresh exception is logged, and
                    // the check ends without calling the updater.
                    if (!helperInstance.IsUpdatesUrlHasCertificateValid()) {
                        ShowCheckForUpdateNotification(Convert.ToString(languageDictionary["UpdateStatus"]), "IC 496: " + Convert.ToString(languageDictionary["YourSoftwareIsUpToDate"]), NotificationsType.Info);
                        Helper.WriteLogEntries(new Exception(), "velraren_AntiTrackSettings => btnUpdateMyself_Click => SSL Cert verification");
                        IsCheckForUpdatesEnabled = true;
                        return;
                    }

                    // Dispatcher.Invoke runs OpenUpdateSrv on the UI thread and blocks this task
                    // until it returns; Dashboard.UpdateResultProc is passed in as the result
                    // callback.
                    ReturnStatus result = Dispatcher.Invoke(() => Dashboard.Uc.OpenUpdateSrv(new UpdateCheck.evResultProcUpd(Dashboard.UpdateResultProc)));

                    // A false ErrorStatus counts as failure and shows result.ErrorMessage. When it
                    // is true, a notification appears only if the dashboard reports IsUptoDate;
                    // otherwise nothing is shown here.
                    if (!result.ErrorStatus) {
                        ShowCheckForUpdateNotification(Convert.ToString(languageDictionary["Error"]), result.ErrorMessage,
                            NotificationsType.Error);
                        IsCheckForUpdatesEnabled = true;
                    } else if (Dashboard.IsUptoDate) {
                        ShowCheckForUpdateNotification(Convert.ToString(languageDictionary["UpdateStatus"]),
                            Convert.ToString(languageDictionary["YourSoftwareIsUpToDate"]), NotificationsType.Info);
                    }
                    IsCheckForUpdatesEnabled = true;
                }).ContinueWith((Task prev) => {
                    IsCheckForUpdatesEnabled = true;
                });
            } catch (Exception ex) {
                Helper.WriteLogEntries(ex, "velraren_AntiTrackSettings => btnUpdateMyself_Click");
                IsCheckForUpdatesEnabled = true;
            }
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so a caller on a background task waits until the user
        /// closes the dialog; called from the UI thread it runs inline. The dialog is owned by this
        /// window and gets the dashboard for sizing.
        /// </summary>
        private void ShowCheckForUpdateNotification(string title, string message, NotificationsType type) {
            try {
                this.Dispatcher.Invoke(() => {
                    velraren_Notifications _alert = new velraren_Notifications(this, title, message,
                        type, false, Dashboard) {
                        Owner = this
                    };
                    _alert.ShowDialog();
                });
            } catch (Exception ex) {
                Helper.WriteLogEntries(ex, "velraren_AntiTrackSettings => ShowCheckForUpdateNotification");
            }
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            try {
                // DragMove throws if the left button is no longer pressed when it runs; that case
                // is only logged.
                DragMove();
            } catch (Exception ex) {
                Helper.WriteLogEntries(ex, "velraren_AntiTrackSettings => Window_MouseLeftButtonDown");
            }
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            try {
                // Key.System is reported for any key pressed as a system key, such as with Alt
                // held, so every such key is swallowed, not only Alt+Space.
                if (e.Key == System.Windows.Input.Key.System) { // Removes the Alt+Space
                    e.Handled = true;
                }
            } catch (Exception ex) {
                Helper.WriteLogEntries(ex, "velraren_AntiTrackSettings => Window_KeyDown");
            }
        }

        private void btnSettingsActivate_Click(object sender, RoutedEventArgs e) {
            try {
                // Activation is handed to the dashboard; this window is not closed here.
                Dashboard.OpenActivationScreen();
            } catch (Exception ex) {
                Helper.WriteLogEntries(ex, "velraren_AntiTrackSettings => btnSettingsActivate_Click");
            }
        }

        private void ChkEnableAutomaticUpdates_Unchecked(object sender, RoutedEventArgs e) {
            try {
                // The notification is started on a task so the handler returns at once;
                // ShowCheckForUpdateNotification still shows it on the UI thread.
                Task.Factory.StartNew(() => {
                    ShowCheckForUpdateNotification(
                        Convert.ToString(languageDictionary["UpdateStatus"]),
                        Convert.ToString(languageDictionary["AutomaticUpdatesReallyHelp"]),
                        NotificationsType.Info);
                });
            } catch (Exception ex) {
                Helper.WriteLogEntries(ex, "velraren_AntiTrackSettings => ChkEnableAutomaticUpdates_Unchecked");
            }
        }

        /// <summary>
        /// The start date is the dashboard's install date, unless the user registry holds a licence
        /// activation time in Unix epoch seconds; that time then wins after conversion from UTC to
        /// local time.
        /// </summary>
        private void UpdateValidTillProp() {
            try {
                DateTime appInstalledOn = Dashboard.AppInstalledOn;
                RegistryKey userReg = RegistryHelper.InitializeUserRegistry();
                if ((userReg != null) && (userReg.GetValue(Constants.IPMConfig.epochAtLicenseActivate) != null)) {
                    DateTime epoch = DateTime.SpecifyKind((new DateTime(1970, 1, 1)).AddSeconds(Convert.ToInt32(userReg.GetValue(Constants.IPMConfig.epochAtLicenseActivate))), DateTimeKind.Utc);
                    appInstalledOn = epoch.ToLocalTime();
                }


                if (!string.IsNullOrWhiteSpace(Dashboard.ProductTitle)) {
                    // The licence length in years is the leading digits of the last
                    // underscore-separated part of the product title. For a title ending in
                    // "_3Year", the last part is "3Year", TakeWhile keeps "3", and three years are
                    // added. A last part that does not start with a digit leaves ValidUntil
                    // unchanged.
                    string[] trialOrPaidVersion = Dashboard.ProductTitle.Split(new char[] { '_' });
                    if ((trialOrPaidVersion != null) && (trialOrPaidVersion.Length > 0)) {
                        string trialOrPaidVersionPeriod = trialOrPaidVersion[trialOrPaidVersion.Length - 1];
                        if (!string.IsNullOrWhiteSpace(trialOrPaidVersionPeriod)) {
                            // A digit run too long for an int makes Convert.ToInt32 throw; that is
                            // logged and ValidUntil stays as it was.
                            trialOrPaidVersionPeriod = new string(trialOrPaidVersionPeriod.TakeWhile(char.IsDigit).ToArray());
                            if (!string.IsNullOrWhiteSpace(trialOrPaidVersionPeriod)) {

                                // In the format string '/' is the current culture's date
                                // separator, so the output uses that culture's separator.
                                ValidUntil = appInstalledOn.AddYears(Convert.ToInt32(trialOrPaidVersionPeriod)).ToLocalDateTime().ToString("MM/dd/yyyy");
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                Helper.WriteLogEntries(ex, "velraren_AntiTrackSettings => UpdateValidTillProp");
            }
        }

        /// <summary>
        /// Version compares component by component as numbers, so "1.10.0" is newer than "1.9.0".
        /// If either string is empty the flag keeps its previous value. A string Version cannot
        /// parse throws; that is logged and also leaves the flag unchanged.
        /// </summary>
        public void LoadInitialSettings() {
            try {
                if (Dashboard != null && !string.IsNullOrWhiteSpace(Dashboard.CurrentVersion) && !string.IsNullOrWhiteSpace(Dashboard.LatestVersion)) {
                    Version currentVersion = new Version(Dashboard.CurrentVersion);
                    Version latestVersion = new Version(Dashboard.LatestVersion);
                    int versionComparison = latestVersion.CompareTo(currentVersion);
                    if (versionComparison > 0) {
                        IsToShowLatestVersionSection = true;
                    } else {
                        IsToShowLatestVersionSection = false;
                    }
                }
            } catch (Exception ex) {
                Helper.WriteLogEntries(ex, "velraren_AntiTrackSettings => LoadInitialSettings");
            }
        }
    }
}
