/*
 * Runs a WPF dialog that replaces the stored license key with a new one typed by the user. On
 * construction it sizes itself to the owning dashboard and loads the previous key from the current
 * user's registry, falling back to the app config. Pressing reactivate checks the key's format and
 * deletes a folder under ProgramData through a hidden cmd process. It then tries the alpha wallet
 * activation and, only if that fails and the key matches the elec pattern, the dashboard's
 * AutoActivate. On success it writes license state and epoch values to the registry key, updates
 * the config and the dashboard, and shows a confirmation; on failure it sends an analytics event
 * and shows a message chosen by error code.
 */
using velraren.ModelHelper;
using dravoVik.ModelHelper;
using dravoVik.Models;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using static dravoVik.ModelHelper.Constants;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velraren_ReActivate.xaml
    /// </summary>
    public partial class velraren_ReActivate : Window, INotifyPropertyChanged, IComponentConnector
    {
        #region Public Events

        /// <summary>
        /// Raised by every property setter below, so controls bound through DataContext = this
        /// refresh when a value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Protected Methods

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first means a subscriber detaching between the null
            // test and the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion Protected Methods

        #region Public Properties

        /// <summary>
        /// Owning dashboard window: it becomes this dialog's Owner, parents every notification, and
        /// receives the activation results.
        /// </summary>
        private velrarenDashboard _dashboard;
        /// <summary>
        /// Instance helper used for analytics events, the elec key pattern test, epoch times and
        /// license version lookup.
        /// </summary>
        private velrarenHelper velrarenHelper = new velrarenHelper();

        public velrarenDashboard Dashboard
        {
            get { return _dashboard; }
            set { _dashboard = value; OnPropertyChanged("Dashboard"); }

        }


        private string _oldLicenseKey;

        public string OldLicenseKey
        {
            get { return _oldLicenseKey; }
            set { _oldLicenseKey = value; OnPropertyChanged("OldLicenseKey"); }

        }

        /// <summary>
        /// Only checked for emptiness in the button handler; the format check reads
        /// TextBoxActivationKey.Text rather than this property.
        /// </summary>
        private string _newLicenseKey;

        public string NewLicenseKey
        {
            get { return _newLicenseKey; }
            set { _newLicenseKey = value; OnPropertyChanged("NewLicenseKey"); }

        }


        /// <summary>
        /// Assigned only when a stored key is non-blank, so it stays false when neither the
        /// registry nor the config holds a key.
        /// </summary>
        private bool _isOldActivationKeyValid;

        public bool IsOldActivationKeyValid
        {
            get { return _isOldActivationKeyValid; }
            set { _isOldActivationKeyValid = value; OnPropertyChanged("IsOldActivationKeyValid"); }

        }
        /// <summary>
        /// Starts true, and the reactivate handler sets it false before any check. It stays true
        /// only if the dialog closes without that button being pressed.
        /// </summary>
        private bool _isForecefullyClosed = true;

        public bool IsForecefullyClosed
        {
            get { return _isForecefullyClosed; }
            set { _isForecefullyClosed = value; OnPropertyChanged("IsForecefullyClosed"); }

        }

        /// <summary>
        /// True only while ButtonReActivate_Click runs; its finally block resets it whether
        /// activation succeeds, fails or throws.
        /// </summary>
        private bool _isActivationInProgress;

        public bool IsActivationInProgress
        {
            get { return _isActivationInProgress; }
            set { _isActivationInProgress = value; OnPropertyChanged("IsActivationInProgress"); }

        }

        #endregion Public Properties


        #region Public Constructors

        /// <summary>
        /// Config store, used as the fallback source of the old key and updated with the new key
        /// after a successful activation.
        /// </summary>
        private ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
        public velraren_ReActivate(velrarenDashboard _parentPopup)
        {

            try
            {
                // DataContext and Owner are set before InitializeComponent, so bindings built
                // while loading the XAML already see this instance. Any exception in these steps
                // is logged and not rethrown.
                Dashboard = _parentPopup;
                DataContext = this;
                this.Owner = Dashboard;
                InitializeComponent();
                ShowInTaskbar = false;
                // Copying the parent's actual size makes the dialog the same size as the dashboard
                // it belongs to.
                this.Height = _parentPopup.ActualHeight;
                this.Width = _parentPopup.ActualWidth;
                ReadLicenseDetails();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ReActivate");
            }
        }

        /// <summary>
        /// Accepts two shapes: five hyphen-separated groups of 4 letters or digits, or three groups
        /// of 6. For example, "AB12-CD34-EF56-GH78-JK90" and "ABC123-DEF456-GHI789" pass. A key
        /// containing an uppercase O is rejected even when the shape matches, so
        /// "AB12-CD34-EF56-GH78-JKO0" fails. A null key throws inside Regex.IsMatch and is caught,
        /// so the method returns false.
        /// </summary>
        public bool IsValidActivationKey(string activationKey)
        {
            try
            {
                string pattern = @"^[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}$";
                string secondPattern = @"^[A-Za-z0-9]{6}-[A-Za-z0-9]{6}-[A-Za-z0-9]{6}$";

                return (Regex.IsMatch(activationKey, pattern) || Regex.IsMatch(activationKey, secondPattern)) && !(activationKey.Contains(" ") || activationKey.Contains("O"));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ReActivate => IsValidActivationKey");
                return false;
            }
        }

        private void ReadLicenseDetails()
        {
            try
            {
                RegistryKey rKey;
                // Opened writable and created when missing, so the next read always has a key to
                // query unless CreateSubKey itself throws.
                rKey = Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallVelrarenTimeVersionPath, true);
                if (rKey == null)
                {
                    rKey = Registry.CurrentUser.CreateSubKey(RegistryPath.UninstallVelrarenTimeVersionPath);
                }


                // A missing value comes back as null and Convert.ToString turns it into an empty
                // string, which sends control to the config fallback below.
                OldLicenseKey = Convert.ToString(rKey.GetValue(ConfigKey.ActivationKey));
                rKey?.Close();

                if (!string.IsNullOrWhiteSpace(OldLicenseKey))
                {
                    IsOldActivationKeyValid = IsValidActivationKey(OldLicenseKey);
                }
                else
                {
                    // The config value is consulted only when the registry value is blank or
                    // whitespace.
                    OldLicenseKey = configKeyHelper.GetAppValue(ConfigKey.ActivationKey);

                    if (!string.IsNullOrWhiteSpace(OldLicenseKey))
                    {
                        IsOldActivationKeyValid = IsValidActivationKey(OldLicenseKey);
                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ReActivate => ReadLicenseDetails");
            }
        }

        /// <summary>
        /// Checks the text box content directly, not NewLicenseKey. A space triggers an analytics
        /// event and a warning, and the method returns false. Otherwise it uses the same two
        /// patterns as IsValidActivationKey but without the letter-O test, so
        /// "AB12-CD34-EF56-GH78-JKO0" passes here. Any exception is logged and returns false.
        /// </summary>
        public bool IsActivationKeyValid()
        {
            try
            {
                if (TextBoxActivationKey.Text.Contains(" "))
                {

                    velrarenHelper.GAEventForActivation(GAConfig.EventAction.ActivationFailure, GAConfig.EventValue.ActivationKeySpace, GAConfig.EventValue.ActivationKeySpaceInt);
                    velraren_Notifications _notlNo = new velraren_Notifications(this, Convert.ToString(Constants.Dictionary.LanguageDictionary["ALERTActionRequired"]),
                        Convert.ToString(Constants.Dictionary.LanguageDictionary["OopsItAppearsYouHaveASpaceInTheTextBox"]),
                       NotificationsType.Warning, false, Dashboard, "here");
                    _notlNo.Owner = Dashboard;
                    // The notification is owned by the dashboard, so this dialog is hidden before
                    // the modal notification appears.
                    Hide();
                    _notlNo.ShowDialog();
                    return false;
                }
                else
                {
                    string pattern = @"^[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}$";
                    string secondPattern = @"^[A-Za-z0-9]{6}-[A-Za-z0-9]{6}-[A-Za-z0-9]{6}$";
                    bool pass = Regex.IsMatch(TextBoxActivationKey.Text, pattern);
                    bool secondpass = Regex.IsMatch(TextBoxActivationKey.Text, secondPattern);

                    if (!(pass || secondpass))
                    {
                        velrarenHelper.GAEventForActivation(GAConfig.EventAction.ActivationFailure, GAConfig.EventValue.BadFormatting, GAConfig.EventValue.BadFormattingInt);
                        // Clearing the key on a format failure means a later click reaches the
                        // empty-key branch of the button handler until new text is entered.
                        NewLicenseKey = string.Empty;
                    }
                    return pass || secondpass;
                }
                
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ReActivate => IsActivationKeyValid");
                return false;
            }
        }

        /// <summary>
        /// Produces an uppercase hyphenated GUID string. It returns the empty string only when an
        /// exception is logged.
        /// </summary>
        public static string GetNewGuid()
        {
            string guid = string.Empty;

            try
            {
                guid = System.Guid.NewGuid().ToString().ToUpper();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ReActivate => GetNewGuid");
            }

            return guid;
        }

        #endregion Public Constructors

        #region Private Methods

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ReActivate => ButtonClose_Click");
            }
        }

        /// <summary>
        /// Steps run in order: empty-key check, format check, folder removal, alpha activation,
        /// then elec activation if needed, registry and config writes, dashboard refresh, and
        /// finally a notification. Each outcome ends with one notification dialog. After a space in
        /// the key, though, both IsActivationKeyValid and this handler show one.
        /// </summary>
        private void ButtonReActivate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IsActivationInProgress = true;
                IsForecefullyClosed = false;

                // Only presence is tested here; IsActivationKeyValid handles the format and shows
                // its own warning for spaces.
                if (!string.IsNullOrEmpty(NewLicenseKey))
                {
                    if (!IsActivationKeyValid())
                    {
                        velraren_Notifications _notlNo = new velraren_Notifications(this, Convert.ToString(Constants.Dictionary.LanguageDictionary["ALERTActionRequired"]),
                            Convert.ToString(Constants.Dictionary.LanguageDictionary["PleaseEnterTheCodeInOneOfTwoFormat"]),
                           NotificationsType.Warning, false, Dashboard, "here");
                        _notlNo.Owner = Dashboard;
                        Hide();
                        _notlNo.ShowDialog();
                    }
                    else
                    {
                        // Runs a hidden cmd that removes the folder tree recursively and without
                        // prompting (/S /Q) before any activation attempt.
                        Process process = new Process
                        {
                            StartInfo = new ProcessStartInfo
                            {
                                FileName = "cmd.exe",
                                Arguments = @"/c RMDIR /S /Q C:\ProgramData\Key-Base\f81def27.053",
                                CreateNoWindow = true,
                                UseShellExecute = false,
                                WindowStyle = ProcessWindowStyle.Hidden
                            }
                        };

                        process.Start();
                        // After half a second, Close only releases the Process handle; it neither
                        // waits for cmd to exit nor stops it.
                        Thread.Sleep(500);
                        process.Close();
                        
                        uint alphaResult = 0;
                        // Alpha activation is tried first, and alphaResult holds its status
                        // number, which the generic failure message at the end shows.
                        bool isAlphaActivated = AlphaHelper.ActivateWalletKey(NewLicenseKey, string.Empty, string.Empty, out alphaResult);
                        bool isElecActivated = false;
                        bool isElecKey = false;

                        // The elec route runs only when alpha failed and the key matches the elec
                        // pattern. isElecKey then selects the error-code branch below even if
                        // AutoActivate fails.
                        if (!isAlphaActivated && velrarenHelper.ElecKeyPatternMatch(NewLicenseKey))
                        {
                            isElecKey = true;
                            isElecActivated = Dashboard.Aa.AutoActivate(Dashboard.Kc, NewLicenseKey);
                            if (isElecActivated)
                            {
                                AlphaHelper.ResetAlphaMigratedFlag();
                            }
                        }

                        if (isAlphaActivated || isElecActivated)
                        {
                            #region IPM code

                            RegistryKey rKey;
                            rKey = Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallVelrarenTimeVersionPath, true);
                            if (rKey == null)
                            {
                                rKey = Registry.CurrentUser.CreateSubKey(RegistryPath.UninstallVelrarenTimeVersionPath);
                            }

                            // These three values record which route succeeded. Elec stores
                            // "false", "0" and the key itself; alpha stores "true", "1" and the
                            // container ID.
                            if (isElecActivated)
                            {
                                rKey?.SetValue(AlphaConstants.atalphmgr, "false");
                                rKey?.SetValue(AlphaConstants.p_alp, "0");
                                rKey?.SetValue(AlphaConstants.p_atlic, NewLicenseKey);
                            }
                            else
                            {
                                rKey?.SetValue(AlphaConstants.atalphmgr, "true");
                                rKey?.SetValue(AlphaConstants.p_alp, "1");
                                rKey?.SetValue(AlphaConstants.p_atlic, AlphaHelper.GetContainerID());
                            }

                            configKeyHelper.Update(ConfigKey.ActivationKey, NewLicenseKey);
                            Dashboard.ActivationCode = NewLicenseKey;

                            // Written under the same registry key and value name that
                            // ReadLicenseDetails reads, so the next reactivation dialog shows this
                            // key as the old one.
                            rKey.SetValue("ActivationKey", NewLicenseKey);

                            // Epoch seconds are cast to int before formatting, so the stored
                            // activation time has no fractional part.
                            rKey.SetValue(IPMConfig.epochAtLicenseActivate, string.Format("{0}", (int)velrarenHelper.GetCurrentEpochTime()));
                            rKey?.SetValue(IPMConfig.epochAtLicenseDisabled, "0");


                            // Runs only when no GUID exists yet. It stores a new GUID, the install
                            // epoch, and the next-IPM epoch as now plus LaunchWait seconds since
                            // 1970. For example, with now at 1,700,000,000 and LaunchWait at 3600,
                            // the stored value is 1700003600.
                            if (string.IsNullOrWhiteSpace(Convert.ToString(rKey.GetValue("GUID"))))
                            {
                                string guid = GetNewGuid();
                                rKey.SetValue("GUID", guid);
                                rKey?.SetValue(IPMConfig.epochAtInstall, string.Format("{0}", velrarenHelper.GetCurrentEpochTime()));
                                rKey?.SetValue(IPMConfig.epochForNextIPM, string.Format("{0}", (int)(DateTime.UtcNow.AddSeconds(IPMConfig.LaunchWait) - new DateTime(1970, 1, 1)).TotalSeconds));
                            }

                            // Covers the case where a GUID already existed but the install epoch
                            // was never written; the helper fills it in.
                            if (rKey.GetValue(IPMConfig.epochAtInstall) == null)
                            {
                                velrarenHelper.UpdateEpochAtInstallForGuidExists(rKey);
                            }
                            rKey.Close();

                            #endregion IPM code

                            velrarenHelper.GAEventForActivation(GAConfig.EventAction.ReActivationSuccess, string.Empty, string.Empty);
                            // The version comes from the route that succeeded: the current alpha
                            // license, or a lookup through the dashboard for the elec key.
                            Dashboard.VelrarenVersion = isAlphaActivated ? AlphaHelper.GetCurrentLicense() : velrarenHelper.GetLicenseVersion(Dashboard, Dashboard.Kc, Dashboard.Aa, NewLicenseKey, true);

                            Dashboard.LoadElem234Content();
                            // Only on Windows 10 does success also clear the reset-on-expire
                            // config flag and reload the initial privacy screen.
                            if (Dashboard.IsWindowsTen)
                            {
                                configKeyHelper.Update(ConfigKey.ResetOnLicenseExpire, "false");
                                Dashboard.LoadInitialPrivacyScreen();
                            }

                            // If this window was opened with ShowDialog, WPF closes it on this
                            // assignment and the caller sees true.
                            DialogResult = true;

                            velraren_Notifications _notlNo = new velraren_Notifications(this, Convert.ToString(Constants.Dictionary.LanguageDictionary["ActivationComplete"]),
                                Convert.ToString(Constants.Dictionary.LanguageDictionary["ThankYouForChoosingVelraren"]),
                               NotificationsType.Info, false, Dashboard, "here");
                            _notlNo.Owner = Dashboard;
                            Hide();
                            _notlNo.ShowDialog();
                        }

                        else if (isElecKey)
                        {
                            // Elec failures are mapped to messages by the numeric code the
                            // dashboard reports: 124, 121 and 101 each get a specific message, and
                            // any other code shows ErrStr and the code.
                            if (Dashboard.Aa.ErrCode == 124)
                            {
                                velrarenHelper.GAEventForActivation(GAConfig.EventAction.ActivationFailure, GAConfig.EventValue.ActivationKeyMaxActivation, GAConfig.EventValue.ActivationKeyMaxActivationInt);

                                velraren_Notifications _notlNo = new velraren_Notifications(this, Convert.ToString(Constants.Dictionary.LanguageDictionary["Error"]), 
                                    Convert.ToString(Constants.Dictionary.LanguageDictionary["ThisActivationKeyHasAlreadyBeenUsed"]),
                                   NotificationsType.Error, false, Dashboard, "here");
                                _notlNo.Owner = Dashboard;
                                Hide();
                                _notlNo.ShowDialog();
                            }
                            else if (Dashboard.Aa.ErrCode == 121)
                            {
                                velrarenHelper.GAEventForActivation(GAConfig.EventAction.ActivationFailure, GAConfig.EventValue.AccountDisabled, GAConfig.EventValue.AccountDisabledInt);

                                velraren_Notifications _notlNo = new velraren_Notifications(this, Convert.ToString(Constants.Dictionary.LanguageDictionary["Error"]), 
                                    Convert.ToString(Constants.Dictionary.LanguageDictionary["YourAccountIsDisabled"]),
                                   NotificationsType.Error, false, Dashboard, "here");
                                _notlNo.Owner = Dashboard;
                                // For code 121 the dialog is disabled rather than hidden, then
                                // re-enabled once the notification closes, so it stays on screen
                                // for another attempt.
                                this.IsEnabled = false;
                                _notlNo.ShowDialog();
                                this.IsEnabled = true;
                            }
                            else if (Dashboard.Aa.ErrCode == 101)
                            {

                                velrarenHelper.GAEventForActivation(GAConfig.EventAction.ActivationFailure, GAConfig.EventValue.ActivationKeyNotFound, GAConfig.EventValue.ActivationKeyNotFoundInt);

                                velraren_Notifications _notlNo = new velraren_Notifications(this, Convert.ToString(Constants.Dictionary.LanguageDictionary["Error"]), 
                                    Convert.ToString(Constants.Dictionary.LanguageDictionary["ThatActivationKeyCouldNotBeFound"]),
                                   NotificationsType.Error, false, Dashboard, "here");
                                _notlNo.Owner = Dashboard;
                                // Topmost keeps this error notification above other windows while
                                // this dialog is hidden.
                                _notlNo.Topmost = true;
                                Hide();
                                _notlNo.ShowDialog();
                            }
                            else
                            {
                                velrarenHelper.GAEventForActivation(GAConfig.EventAction.ActivationFailure, GAConfig.EventValue.ActivationFailureUnknown, GAConfig.EventValue.ActivationFailureUnknownInt);

                                velraren_Notifications _notlNo = new velraren_Notifications(this, Convert.ToString(Constants.Dictionary.LanguageDictionary["Error"]), 
                                    Convert.ToString(Constants.Dictionary.LanguageDictionary["ErrorActivating"]) + " " + Dashboard.Aa.ErrStr + ". " + Convert.ToString(Constants.Dictionary.LanguageDictionary["ErrorCode"]) + " " + Dashboard.Aa.ErrCode + ".\nFor help:\nsupport.example",
                                   NotificationsType.Error, false, Dashboard, "here");
                                _notlNo.Owner = Dashboard;
                                _notlNo.Topmost = true;
                                Hide();
                                _notlNo.ShowDialog();
                            }
                        }
                        else
                        {
                            // Reached when alpha failed and the key did not match the elec
                            // pattern; the message includes alphaResult from the alpha call.
                            velrarenHelper.GAEventForActivation(GAConfig.EventAction.ActivationFailure, GAConfig.EventValue.ActivationFailureUnknown, GAConfig.EventValue.ActivationFailureUnknownInt);

                            velraren_Notifications _notlNo = new velraren_Notifications(this, Convert.ToString(Constants.Dictionary.LanguageDictionary["Error"]),
                                Convert.ToString(Constants.Dictionary.LanguageDictionary["ErrorActivating"]) + " AntiTrack. " + Convert.ToString(Constants.Dictionary.LanguageDictionary["ErrorCode"]) + " " + alphaResult + ".\nFor help:\nsupport.example",
                               NotificationsType.Error, false, Dashboard, "here");
                            _notlNo.Owner = Dashboard;
                            _notlNo.Topmost = true;
                            Hide();
                            _notlNo.ShowDialog();
                        }
                    }
                }
                else
                {
                    // An empty key skips every activation step and only sends a bad-formatting
                    // event and a warning.
                    velrarenHelper.GAEventForActivation(GAConfig.EventAction.ActivationFailure, GAConfig.EventValue.BadFormatting, GAConfig.EventValue.BadFormattingInt);

                    velraren_Notifications _notlNo = new velraren_Notifications(this, Convert.ToString(Constants.Dictionary.LanguageDictionary["Alert"]), 
                        Convert.ToString(Constants.Dictionary.LanguageDictionary["PleaseEnterAValidActivationKey"]),
                       NotificationsType.Warning, false, Dashboard, "here");
                    _notlNo.Owner = Dashboard;
                    Hide();
                    _notlNo.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ReActivate => ButtonReActivate_Click");
            }
            finally
            {
                // Runs after any notification dialog has closed, because ShowDialog blocks until
                // then.
                IsActivationInProgress = false;
            }
        }

        #endregion Private Methods

        /// <summary>
        /// Does nothing, so closing is never cancelled.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Lets the user drag the window by clicking anywhere on it. DragMove throws if the
                // left button is no longer pressed, which the catch absorbs.
                DragMove();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ReActivate => Window_MouseLeftButtonDown");
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // WPF reports Alt combinations such as Alt+F4 as Key.System; marking them handled
                // stops the window's default system-key handling for them.
                if (e.Key == Key.System)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ReActivate => Window_KeyDown");
            }
        }
    }
}
