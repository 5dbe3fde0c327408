/*
 * Shows a welcome window over the dashboard where the user can enter an activation key, start a
 * free trial or continue, and reports the result through bound properties. Key input is filtered
 * in two places: PreviewKeyDown blocks spaces and punctuation keys and rewrites Ctrl+V pastes, and
 * Paste_Click does the same cleaning for the context menu. KeyUp and MouseUp enable the activate
 * button only while the box holds text. The activate click checks the key's format, tries
 * AlphaHelper.ActivateWalletKey first, and falls back to the dashboard's Aa.AutoActivate only for
 * keys that ElecKeyPatternMatch accepts. On success it writes license markers to the registry and
 * config, updates the dashboard and shows a notification; on failure it fills ErrorMessage. The
 * isActivateClick flag is shared by the click, PreviewKeyDown and KeyUp handlers, and decides
 * whether a key release clears the last error.
 */
namespace dravoVik
{
    using System;
    using System.Windows;
    using dravoVik.ModelHelper;
    using System.Windows.Documents;
    using System.Linq;
    using dravoVik.Models;
    using System.Windows.Input;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.ComponentModel;
    using Microsoft.Win32;
    using System.Threading.Tasks;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for Velraren_WelcomeScreen.xaml
    /// 12/25/2017
    /// </summary>
    public partial class velraren_WelcomeScreen : Window, INotifyPropertyChanged
    {
        #region Properties
        /// <summary>
        /// The dashboard that is loading this welcome screen.
        /// </summary>
        private velrarenDashboard _dashboard;

        /// <summary>
        /// Dashboard
        /// </summary>
        public velrarenDashboard Dashboard
        {
            get { return this._dashboard; }
            set
            {
                this._dashboard = value;

                // Bindings that read Dashboard are told to refresh each time it is assigned, even
                // when the same dashboard is set again.
                this.OnPropertyChanged("Dashboard");
            }
        }

        /// <summary>
        /// Resource Dictionary
        /// </summary>
        private ResourceDictionary languageDictionary;

        /// <summary>
        /// gaHelper
        /// </summary>
        private GoogleAnalyticsHelper gaHelper = new GoogleAnalyticsHelper();

        /// <summary>
        /// configKeyHelper
        /// </summary>
        private velraren.ModelHelper.ConfigKeyHelper configKeyHelper = new velraren.ModelHelper.ConfigKeyHelper();

        /// <summary>
        /// velrarenHelper
        /// </summary>
        private velrarenHelper velrarenHelper = new velrarenHelper();

        /// <summary>
        /// user interaction
        /// </summary>
        public bool isUserInteractionDone;

        /// <summary>
        /// Text copied or pasted to install key textbox
        /// </summary>
        private string aCode = string.Empty;

        /// <summary>
        /// To remove multiple space in pasted text
        /// </summary>
        public Regex rex = new Regex(" {1,}");

        /// <summary>
        /// To remove special character in pasted text
        /// </summary>
        public Regex rex1 = new Regex(@"[`~!@#$%^&*()_+=]|[{}]|[|]|[\\]|[,./<>?]|[;':]|[[]|[]]|[" + "\"]");

        /// <summary>
        /// Is Unlock UI button clicked.
        /// </summary>
        public bool isActivateClick;

        /// <summary>
        /// Is full version unlocked successfully
        /// </summary>
        private bool _isUnLockFullVersion;

        /// <summary>
        /// To Bind IsUnLockFullVersion property
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// IsProgressBarActive
        /// </summary>
        private bool _isActivationInProgress;

        /// <summary>
        /// ErrorMessage
        /// </summary>
        private string _errorMessage;

        /// <summary>
        /// ClickHereForHelpLink
        /// </summary>
        private string _clickHereForHelpLink;

        /// <summary>
        /// Property Changed
        /// </summary>
        /// <param name="name">Event name</param>
        protected void OnPropertyChanged(string name)
        {
            // When no binding has subscribed yet, raising is skipped. This happens, for example,
            // while the constructor assigns Dashboard before InitializeComponent has run.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Is Unlock Full Version success.
        /// </summary>
        public bool IsUnLockFullVersion
        {
            get
            {
                return this._isUnLockFullVersion;
            }

            set
            {
                this._isUnLockFullVersion = value;
                // The setter raises the change on every assignment, including when the value is
                // unchanged.
                this.OnPropertyChanged("IsUnLockFullVersion");

            }
        }

        /// <summary>
        /// IsActivationInProgress
        /// </summary>
        public bool IsActivationInProgress
        {
            get
            {
                return this._isActivationInProgress;
            }

            set
            {
                this._isActivationInProgress = value;
                // Bound controls such as a progress indicator follow this flag. The activate click
                // sets it to true at the start and back to false in its finally block.
                this.OnPropertyChanged("IsActivationInProgress");
            }
        }

        /// <summary>
        /// ErrorMessage
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return this._errorMessage;
            }

            set
            {
                this._errorMessage = value;
                // Bound error text updates immediately. Several handlers reset this to an empty
                // string, and the bound text then shows nothing.
                this.OnPropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// ClickHereForHelpLink
        /// </summary>
        public string ClickHereForHelpLink
        {
            get
            {
                return this._clickHereForHelpLink;
            }

            set
            {
                this._clickHereForHelpLink = value;
                // The help hyperlink opens whatever value this holds. Only the disabled-account
                // branch of the activate click sets it to a non-empty value.
                this.OnPropertyChanged("ClickHereForHelpLink");
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="velraren_WelcomeScreen"/> class.
        /// </summary>
        /// <param name="_dashboard">Dashboard</param>
        /// <param name="_languageDictionary">Language Dictionary</param>
        public velraren_WelcomeScreen(velrarenDashboard _dashboard, ResourceDictionary _languageDictionary)
        {
            // Any failure during setup is logged and swallowed, so the window can still exist with
            // only part of its state set.
            try
            {
                this.Dashboard = _dashboard;
                this.languageDictionary = _languageDictionary;

                // DataContext is set before InitializeComponent, so XAML bindings to ErrorMessage,
                // IsActivationInProgress and the other properties resolve against this window as
                // soon as they are created.
                this.DataContext = this;
                InitializeComponent();
                this.ShowInTaskbar = false;

                // remove the set height & width for all resolution issue (2 resolution 1440, 1050 hit by crash)
                this.Height = _dashboard.ActualHeight;
                // The window takes the dashboard's rendered size rather than a fixed one, so it
                // lines up with the dashboard at any resolution.
                this.Width = _dashboard.ActualWidth;

                this.isUserInteractionDone = false;
                this.isActivateClick = false;

                // Both messages start as empty strings rather than null, so nothing is shown until
                // an activation attempt fails.
                this.ErrorMessage = string.Empty;
                this.ClickHereForHelpLink = string.Empty;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_WelcomeScreen");
            }
        }

        /// <summary>
        /// Welcome Screen On Preview KeyDown
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event argument</param>        
        private void TextBoxActivationKey_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Any key press in the box ends the just-clicked state, so the KeyUp that follows
                // clears an old error message.
                this.isActivateClick = false;

                // For handling Special character
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    // With Shift as the only modifier, the key goes through without the checks
                    // below, so capital letters and shifted keys reach the box unfiltered.
                    e.Handled = false;
                }
                else if (e.Key == Key.Space)
                {
                    // Avoid space in serial key.....
                    e.Handled = true;
                }
                else if (e.Key >= Key.OemSemicolon && e.Key <= Key.OemComma)
                {
                    // In the Key enumeration this range covers the semicolon, plus and comma keys.
                    // It stops just before OemMinus, so the hyphen that activation keys need can
                    // still be typed.
                    e.Handled = true;
                }
                else if (e.Key >= Key.OemPeriod && e.Key <= Key.OemBackslash)
                {
                    // This range runs from the period key to the backslash key and takes in the
                    // bracket, quote, pipe and question keys. OemMinus lies outside both ranges.
                    e.Handled = true;
                }
                else if ((Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.V) || (Keyboard.Modifiers == ModifierKeys.Shift && e.Key == Key.Insert))
                {

                    // A paste is rewritten only when the clipboard reports text. Otherwise control
                    // falls to the else branch below.
                    if (Clipboard.GetDataObject()?.GetDataPresent(DataFormats.Text) == true && Clipboard.GetText() != null)
                    {
                        aCode = Clipboard.GetText();
                        // The pattern " {1,}" matches single spaces too, so every space is
                        // removed, not only runs of spaces. For example, " abcd-efgh  ijkl "
                        // becomes "abcd-efghijkl".
                        aCode = rex.Replace(aCode, "");
                        // The hyphen is not in the punctuation list, so the dashes in a key
                        // survive. After Trim and ToUpper, the example above is inserted as
                        // "ABCD-EFGHIJKL".
                        aCode = rex1.Replace(aCode, "");
                        aCode = aCode.Trim();
                        int index = this.TextBoxActivationKey.SelectionStart;
                        int length = this.TextBoxActivationKey.SelectionLength;
                        // The current selection is replaced by the cleaned text. For example, with
                        // Text "AB", SelectionStart 1 and SelectionLength 0, pasting "xy" gives
                        // "AXYB" and puts the caret at 3.
                        this.TextBoxActivationKey.Text = this.TextBoxActivationKey.Text.Remove(index, length);
                        this.TextBoxActivationKey.Text = this.TextBoxActivationKey.Text.Insert(index, aCode.ToUpper());
                        // Resetting Text moves the caret, so it is placed back just after the
                        // inserted text.
                        this.TextBoxActivationKey.SelectionStart = index + aCode.Length;

                        this.btnActivateTrackOFF.IsEnabled = true;

                        // Marking the key handled stops the text box's own paste, which would
                        // otherwise insert the raw clipboard text a second time.
                        e.Handled = true;
                    }
                    else
                    {
                        // When the clipboard has no text, the paste shortcut empties the box and
                        // disables activation instead of leaving the old text in place.
                        this.TextBoxActivationKey.Text = string.Empty;
                        this.btnActivateTrackOFF.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_WelcomeScreen => TextBoxActivationKey_PreviewKeyDown");
            }
        }

        /// <summary>
        /// User entered the license key textbox
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event argument</param>
        private void TextBoxActivationKey_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // If Activate button Click not hit then hide the error message..
                if (!isActivateClick)
                {
                    // A single chained assignment empties both the error message and the help
                    // link.
                    this.ClickHereForHelpLink = this.ErrorMessage = string.Empty;
                }

                // The activate button is enabled only while the box holds at least one character.
                // This is the same rule MouseUp applies.
                if (this.TextBoxActivationKey.Text != null && this.TextBoxActivationKey.Text != string.Empty)
                {
                    this.btnActivateTrackOFF.IsEnabled = true;
                }
                else
                {
                    this.btnActivateTrackOFF.IsEnabled = false;
                }

                // Only the first key release after an activation attempt is spared, so any later
                // typing clears the error.
                this.isActivateClick = false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_WelcomeScreen => TextBoxActivationKey_KeyUp");
            }
        }

        /// <summary>
        /// Configure copy paste context menu
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event argument</param>
        private void TextBoxActivationKey_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.RightButton == MouseButtonState.Released)
                {
                    // The context menu comes from the window's resources. It is anchored to the
                    // text box that raised the event and opened straight away, and the event is
                    // marked handled so no other menu opens.
                    ContextMenu cm = this.FindResource("RightClickContextMenu") as ContextMenu;
                    cm.PlacementTarget = sender as Xceed.Wpf.Toolkit.WatermarkTextBox;
                    cm.IsOpen = true;
                    e.Handled = true;
                    foreach (var a in cm.Items)
                    {
                        if (a is MenuItem)
                        {
                            MenuItem m = a as MenuItem;
                            // Each MenuItem is enabled only when the clipboard holds text. Entries
                            // that are not MenuItems, such as separators, are left as they are.
                            m.IsEnabled = Clipboard.GetText() != null && Clipboard.GetDataObject()?.GetDataPresent(DataFormats.Text) == true;
                        }
                    }
                }

                // Mouse actions can change the text, for example through a menu paste, so the
                // button state is recomputed here too.
                if (this.TextBoxActivationKey.Text != null && this.TextBoxActivationKey.Text != string.Empty)
                {
                    this.btnActivateTrackOFF.IsEnabled = true;
                }
                else
                {
                    this.btnActivateTrackOFF.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_WelcomeScreen => TextBoxActivationKey_MouseUp");
            }
        }

        /// <summary>
        /// Paste the text to textbox
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void Paste_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Applies the same space and punctuation stripping, upper-casing and selection
                // replacement as the Ctrl+V path in PreviewKeyDown.
                if (Clipboard.GetText() != null && Clipboard.GetDataObject()?.GetDataPresent(DataFormats.Text) == true)
                {
                    aCode = Clipboard.GetText();
                    aCode = rex.Replace(aCode, "");
                    aCode = rex1.Replace(aCode, "");
                    aCode = aCode.Trim();

                    int index = this.TextBoxActivationKey.SelectionStart;
                    int length = this.TextBoxActivationKey.SelectionLength;

                    this.TextBoxActivationKey.Text = this.TextBoxActivationKey.Text.Remove(index, length);
                    this.TextBoxActivationKey.Text = this.TextBoxActivationKey.Text.Insert(index, aCode.ToUpper());

                    this.TextBoxActivationKey.SelectionStart = index + aCode.Length;

                    this.btnActivateTrackOFF.IsEnabled = true;
                }
                else
                {
                    // An empty clipboard clears the box and disables activation, matching the
                    // shortcut path.
                    this.TextBoxActivationKey.Text = string.Empty;
                    this.btnActivateTrackOFF.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_WelcomeScreen => Paste_Click");
            }
        }

        /// <summary>
        /// Hyperlink_Click
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                velrarenHelper helper = new velrarenHelper();

                // The browser is launched on a background task so the window stays responsive. The
                // surrounding catch covers only starting the task, not exceptions thrown inside
                // it.
                Task.Factory.StartNew(() =>
                {
                    helper.LaunchBrowserForSearch(this.ClickHereForHelpLink);
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_WelcomeScreen => Hyperlink_Click");
            }
        }

        /// <summary>
        /// Is Unlock User interface button clicked, to verify License key and unlock if license is valid
        /// and to change the binding  to property IsUnLockFullVersion
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event argument</param>
        private void btnActivateTrackOFF_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Marks that an attempt was made, so the next KeyUp keeps whatever error this
                // attempt sets.
                this.isActivateClick = true;
                this.IsActivationInProgress = true;
                this.ErrorMessage = string.Empty;
                this.ClickHereForHelpLink = string.Empty;
                // Reads the user email value from the app config.
                string userEmail = this.configKeyHelper.GetAppValue("UserEmail");
                string key = this.TextBoxActivationKey.Text;
                // An empty key goes straight to the "enter a valid key" message in the else
                // branch, without any activation attempt.
                if (!string.IsNullOrEmpty(key))
                {
                    // A badly formatted key is rejected here. IsActivationKeyValid has already set
                    // the error text and sent its own failure event, so this method adds nothing
                    // more.
                    if (this.IsActivationKeyValid(key))
                    {                                          
                        uint alphaResult = 0;
                        // The Alpha activation is tried first with empty extra arguments. Its
                        // numeric result in alphaResult is shown in the error text when both paths
                        // fail.
                        bool isAlphaActivationSuccess = AlphaHelper.ActivateWalletKey(key, string.Empty, string.Empty, out alphaResult);
                        bool isElecKeyTrial = false;
                        bool isElecKey = false;
                        // The legacy electronic-key path is tried only when Alpha activation
                        // fails.
                        if (!isAlphaActivationSuccess)
                        {
                            //start check whether we should use legacy for electronic key.
                            if (velrarenHelper.ElecKeyPatternMatch(key))
                            {
                                // isElecKey stays true even when activation fails, which sends a
                                // failure to the ErrCode messages below instead of the Alpha error
                                // text.
                                isElecKey = true;
                                isElecKeyTrial = this.Dashboard.Aa.AutoActivate(this.Dashboard.Kc, key);
                                if (isElecKeyTrial) //if successfully checked, then set migration cache status configkey to false stating we have received an elec key, we did not migrate, even if we might have a alpha container already existing.
                                {
                                    AlphaHelper.ResetAlphaMigratedFlag();
                                }
                            }
                        }

                        // From here on, success on either path takes the same registry, config and
                        // dashboard updates.
                        if (isAlphaActivationSuccess || isElecKeyTrial)
                        {
                            // The key is opened writable and may be null if the path does not
                            // exist. The writes before the null check use ?. and are skipped in
                            // that case.
                            RegistryKey atRegistryKey = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);

                            // setting this key to false even for premium so that the premium user not mistaken by alpha trial user
                            if (isElecKeyTrial)
                            {
                                // On the electronic-key path, the markers record a non-Alpha
                                // license and store the key itself.
                                atRegistryKey?.SetValue(AlphaConstants.atalphmgr, "false"); //Atalphmgr for 80pct and later
                                atRegistryKey?.SetValue(AlphaConstants.p_alp, "0");
                                atRegistryKey?.SetValue(AlphaConstants.p_atlic, key); //P_atlic for 80pct and later
                            }
                            else // if alpha license, store the container id instead of the activation key
                            {
                                atRegistryKey?.SetValue(AlphaConstants.atalphmgr, "true"); //Atalphmgr for 80pct and later
                                atRegistryKey?.SetValue(AlphaConstants.p_alp, "1");
                                atRegistryKey?.SetValue(AlphaConstants.p_atlic, AlphaHelper.GetContainerID()); //P_atlic for 80pct and later
                            }

                            // The how-to screen is marked as seen and the key is stored in the app
                            // config, whichever path activated.
                            this.configKeyHelper.Update(Constants.ConfigKey.HasSeenHowTo, "true");
                            this.configKeyHelper.Update(Constants.ConfigKey.ActivationKey, key);
                            // For IPM and GAC - If for some reason the registry path does not exist then the code should not crash.
                            if (atRegistryKey == null)
                            {
                                //create the regkey before writing values.    
                                atRegistryKey = Registry.CurrentUser.CreateSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath);
                                // GAC - New Installation with Alpha Key - Track
                                Dictionary<string, string> googleAnalyticsCustomDimensionsAndMetrics = this.Dashboard.GetGACDParameters(string.Empty, string.Empty);
                                // The custom metric cm1=1 is sent only when the registry key had
                                // to be created, so this event is counted only for installs
                                // without that key.
                                googleAnalyticsCustomDimensionsAndMetrics.Add("cm1", "1");
                                // The version is read from the newly created key. If app_version
                                // is absent, Convert.ToString yields an empty string.
                                this.gaHelper.EventActionCallout(Constants.GAConfig.Screenview.WelcomeScreen, Constants.GAConfig.EventCategory.Installation, Convert.ToString(atRegistryKey.GetValue("app_version")), string.Empty, string.Empty, googleAnalyticsCustomDimensionsAndMetrics);
                            }

                            // The activation time is stored as a whole number of epoch seconds in
                            // text form, and the license-disabled time is reset to "0".
                            atRegistryKey.SetValue(Constants.IPMConfig.epochAtLicenseActivate, string.Format("{0}", Convert.ToInt32(this.velrarenHelper.GetCurrentEpochTime())));
                            atRegistryKey.SetValue("ActivationKey", key);
                            atRegistryKey?.SetValue(Constants.IPMConfig.epochAtLicenseDisabled, "0");
                            // The dashboard keeps the key that was just accepted.
                            this.Dashboard.ActivationCode = key;

                            //start Track Activation
                            if (atRegistryKey.GetValue("GUID") == null)
                            {
                                string guid = GetRandomString();
                                atRegistryKey.SetValue("GUID", guid);
                                atRegistryKey?.SetValue(Constants.IPMConfig.epochAtInstall, string.Format("{0}", velrarenHelper.GetCurrentEpochTime()));
                                // The next IPM time is now plus LaunchWait seconds, counted in
                                // whole seconds since the Unix epoch.
                                atRegistryKey?.SetValue(Constants.IPMConfig.epochForNextIPM, string.Format("{0}", (int)(DateTime.UtcNow.AddSeconds(Constants.IPMConfig.LaunchWait) - new DateTime(1970, 1, 1)).TotalSeconds));
                            }

                            // When a GUID already existed but the install time did not, the
                            // install time is filled in by the helper.
                            if (atRegistryKey.GetValue(Constants.IPMConfig.epochAtInstall) == null)
                            {
                                velrarenHelper.UpdateEpochAtInstallForGuidExists(atRegistryKey);
                            }

                            //Close atRegistryKey key
                            atRegistryKey.Close();
                            this.velrarenHelper.GAEventForActivation(Constants.GAConfig.EventAction.ActivationSuccess);

                            // The dashboard version comes from AlphaHelper after an Alpha
                            // activation, and from GetLicenseVersion with the typed key after an
                            // electronic-key activation.
                            this.Dashboard.VelrarenVersion = isAlphaActivationSuccess ? AlphaHelper.GetCurrentLicense() : this.velrarenHelper.GetLicenseVersion(this.Dashboard, this.Dashboard.Kc, this.Dashboard.Aa, key, true);

                            if (isAlphaActivationSuccess || isElecKeyTrial)
                            {
                                this.Dashboard.LoadElem234Content(); // Added to retain timeleft resolution.

                                if (this.Dashboard.IsWindowsTen)
                                {
                                    // The reset-on-expire flag is cleared and the privacy screen
                                    // is loaded, but only on Windows 10.
                                    this.configKeyHelper.Update(Constants.ConfigKey.ResetOnLicenseExpire, "false");
                                    this.Dashboard.LoadInitialPrivacyScreen();
                                }
                            }

                            DialogResult = true;
                            // The success notification uses localized strings and is owned by the
                            // dashboard. This window is disabled while the notification is shown
                            // modally.
                            var notification = new velraren_Notifications(this, Convert.ToString(this.languageDictionary["ActivationComplete"]), Convert.ToString(this.languageDictionary["ThankYouForChoosingVelraren"]), NotificationsType.Info, false, this.Dashboard);
                            notification.Owner = this.Dashboard;
                            this.IsEnabled = false;
                            notification.ShowDialog();
                            // The update check starts only after the notification is closed, and
                            // its results go to the dashboard's UpdateResultProc.
                            this.Dashboard.Uc.OpenUpdateSrv(new Upd.UpdateCheck.evResultProcUpd(this.Dashboard.UpdateResultProc));
                        }
                        else if (isElecKey)
                        {
                            if (this.Dashboard.Aa.ErrCode == 124) // "This activation key has already been used."
                            {
                                this.ErrorMessage = Convert.ToString(this.languageDictionary["ThisActivationKeyHasAlreadyBeenUsed"]);
                                this.velrarenHelper.GAEventForActivation(Constants.GAConfig.EventAction.ActivationFailure, Constants.GAConfig.EventValue.ActivationKeyMaxActivation, Constants.GAConfig.EventValue.ActivationKeyMaxActivationInt);
                            }
                            else if (this.Dashboard.Aa.ErrCode == 121) // "The account is disabled."
                            {
                                this.ErrorMessage = Convert.ToString(this.languageDictionary["AccountIsDisabled"]);
                                this.ClickHereForHelpLink = Constants.ApplicationConst.VelrarenRenewSubscription;
                                this.velrarenHelper.GAEventForActivation(Constants.GAConfig.EventAction.ActivationFailure, Constants.GAConfig.EventValue.AccountDisabled, Constants.GAConfig.EventValue.AccountDisabledInt);
                            }
                            else if (this.Dashboard.Aa.ErrCode == 101) // "The specified activation key could not be found...Please check to make sure it wasn't mistyped."
                            {
                                this.ErrorMessage = Convert.ToString(this.languageDictionary["ThatActivationKeyCouldNotBeFound"]);
                                this.velrarenHelper.GAEventForActivation(Constants.GAConfig.EventAction.ActivationFailure, Constants.GAConfig.EventValue.ActivationKeyNotFound, Constants.GAConfig.EventValue.ActivationKeyNotFoundInt);
                            }
                            else
                            {
                                // Codes without a specific message show the activator's own error
                                // string and code, followed by the support text.
                                this.ErrorMessage = Convert.ToString(this.languageDictionary["ErrorActivating"]) + " " + this.Dashboard.Aa.ErrStr + ". " + Convert.ToString(this.languageDictionary["ErrorCode"]) + " " + this.Dashboard.Aa.ErrCode + ".\nFor help:\nsupport.vendor.example";
                                this.velrarenHelper.GAEventForActivation(Constants.GAConfig.EventAction.ActivationFailure, Constants.GAConfig.EventValue.ActivationFailureUnknown, Constants.GAConfig.EventValue.ActivationFailureUnknownInt);
                            }
                        }
                        else
                        {
                            // When Alpha activation fails and the key does not fit the
                            // electronic-key pattern, the Alpha result code is reported instead.
                            this.ErrorMessage = Convert.ToString(this.languageDictionary["ErrorActivating"]) + " AntiTrack. " + Convert.ToString(this.languageDictionary["ErrorCode"]) + " " + alphaResult + ".\nFor help:\nsupport.vendor.example";
                            this.velrarenHelper.GAEventForActivation(Constants.GAConfig.EventAction.ActivationFailure, Constants.GAConfig.EventValue.ActivationFailureUnknown, Constants.GAConfig.EventValue.ActivationFailureUnknownInt);
                        }
                    }
                }
                else
                {
                    this.ErrorMessage = Convert.ToString(this.languageDictionary["PleaseEnterAValidActivationKey"]);
                    this.velrarenHelper.GAEventForActivation(Constants.GAConfig.EventAction.ActivationFailure, Constants.GAConfig.EventValue.BadFormatting, Constants.GAConfig.EventValue.BadFormattingInt);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_WelcomeScreen => btnActivateTrackOFF_Click");
            }
            finally
            {
                // This runs on every path, including after a logged exception. It returns focus to
                // the box, turns the progress flag off and re-enables the window.
                this.TextBoxActivationKey.Focus();
                this.IsActivationInProgress = false;
                this.IsEnabled = true;
            }
        }

        /// <summary>
        /// Welcome Page Navigation Click event
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event argument</param>
        private void WelcomePageNavigation(object sender, RoutedEventArgs e)
        {
            try
            {
                e.Handled = true;
                // The clicked Hyperlink carries the target tab index as its NavigateUri. For
                // example, "2" selects the third tab. A non-numeric value throws and is logged,
                // and the tab stays the same.
                int screenIndex = Convert.ToInt32(Convert.ToString((e.OriginalSource as Hyperlink).NavigateUri));
                this.TabControlWelcomeScreen.SelectedIndex = screenIndex;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_WelcomeScreen => WelcomePageNavigation");
            }
        }

        /// <summary>
        /// ButtonClose Click
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event argument</param>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing through this button always reports false to the caller.
                this.DialogResult = false;

                if (!this.IsUnLockFullVersion)
                {
                    // The dashboard is asked to shut down unless IsUnLockFullVersion is true.
                    this.Dashboard.CloseTrackOFF();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_WelcomeScreen => ButtonClose_Click");
            }
        }

        /// <summary>
        /// This method returns random string
        /// </summary>
        /// <returns>random string</returns>
        public static string GetRandomString()
        {
            string randomString = string.Empty;
            try
            {
                // Returns an upper-case GUID in the usual 8-4-4-4-12 hyphenated form, or an empty
                // string if creation fails.
                randomString = Guid.NewGuid().ToString().ToUpper();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_WelcomeScreen => GetRandomString");
            }

            return randomString;
        }

        /// <summary>
        /// Close this welcome screen
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Cancel event</param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                velrarenHelper aHelper = new velrarenHelper();
                // The dashboard version is refreshed from the registry only while it is
                // FreeUnlimited or 0.
                if (this.Dashboard.VelrarenVersion == EnumHelper.velrarenVersion.FreeUnlimited || this.Dashboard.VelrarenVersion == 0)
                {
                    // The refresh runs on a background task and is not awaited, so the window
                    // closes without waiting for it.
                    Task.Factory.StartNew(() =>
                    {
                        this.Dashboard.VelrarenVersion = aHelper.ProcessActivationKeyFromRegistry(this.Dashboard, this.Dashboard.Kc, this.Dashboard.Aa, this.Dashboard.VelrarenVersion, this.Dashboard.GetGACDParameters(string.Empty, string.Empty));
                    });
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_WelcomeScreen => Window_Closing");
            }
        }

        /// <summary>
        /// Close the welcome screen, and run the Velraren Track app with full or reduced mode
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event argument</param>
        private void ButtonContinueFreeVersion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The key is opened writable. Every write below uses ?., so a missing path skips
                // the writes instead of failing.
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);
                this.isUserInteractionDone = true;
                bool activationDone = false;

                // 80pct alpha test phase code
                if (AlphaHelper.AlphaMigrated || (int)this.Dashboard.VelrarenVersion == 0 || this.Dashboard.VelrarenVersion == EnumHelper.velrarenVersion.FreeLimited)
                {
                    List<string> licenses = AlphaHelper.GetAttendedTrialAvailable();
                    // The first available license whose name contains "antitrack", ignoring case,
                    // is picked. If there is none, null is passed to ActivateAttendedTrial.
                    activationDone = AlphaHelper.ActivateAttendedTrial(licenses?.FirstOrDefault(f => f?.ToLower()?.Contains("antitrack") == true));
                    // The dashboard version is refreshed from AlphaHelper whether or not the trial
                    // started.
                    this.Dashboard.VelrarenVersion = AlphaHelper.GetCurrentLicense();

                    if (activationDone)
                    {
                        // A started trial writes the same Alpha markers as a successful Alpha key
                        // activation.
                        rk?.SetValue(AlphaConstants.atalphmgr, "true"); //Atalphmgr for 80pct and later
                        rk?.SetValue(AlphaConstants.p_alp, "1");
                        rk?.SetValue(AlphaConstants.p_atlic, AlphaHelper.GetContainerID()); //P_atlic for 80pct and later

                        this.Dashboard.LoadElem234Content();
                        this.Dashboard.UpdateDaysLeftFromAlpha();

                        if (this.Dashboard.IsWindowsTen)
                        {
                            this.configKeyHelper.Update(Constants.ConfigKey.ResetOnLicenseExpire, "false");
                            this.Dashboard.LoadInitialPrivacyScreen();
                        }
                    }
                    else
                    {
                        var notification = new velraren_Notifications(this, Convert.ToString(this.languageDictionary["ProblemStartingFreeTrial"]), Convert.ToString(this.languageDictionary["ThereWasAProblemStartingYourFreeTrialOfAntiTrack"]), NotificationsType.Error, false, this.Dashboard);
                        notification.Owner = this.Dashboard;
                        // This window is disabled while the failure notice is shown. It still
                        // closes afterwards, with DialogResult set to false.
                        this.IsEnabled = false;
                        notification.ShowDialog();
                    }
                }
                else //paid
                {
                    // On the paid path the Alpha markers are cleared, and the version is
                    // recomputed with an empty key and reported as done.
                    rk?.SetValue(AlphaConstants.atalphmgr, "false"); //Atalphmgr for 80pct and later
                    rk?.SetValue(AlphaConstants.p_alp, "0");
                    rk?.SetValue(AlphaConstants.p_atlic, string.Empty); //P_atlic for 80pct and later
                    this.Dashboard.VelrarenVersion = this.velrarenHelper.GetLicenseVersion(this.Dashboard, this.Dashboard.Kc, this.Dashboard.Aa, string.Empty, true);
                    activationDone = true;
                }

                // The caller receives true only when a trial started or the paid path ran. Only
                // then is the how-to screen marked as seen.
                this.DialogResult = activationDone;
                if (activationDone)
                {
                    this.configKeyHelper.Update(Constants.ConfigKey.HasSeenHowTo, "true");
                }

                this.Close();

                // The registry handle is released after Close returns. An exception before this
                // point leaves it open.
                rk?.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_WelcomeScreen => ButtonContinueFreeVersion_Click");
            }
        }

        /// <summary>
        /// Close the welcome screen, and run the Velraren Track app with full mode
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void ButtonStartApp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Continuing into the app marks the how-to screen as seen and reports success to
                // the caller.
                this.configKeyHelper.Update(Constants.ConfigKey.HasSeenHowTo, "true");
                this.isUserInteractionDone = true;
                this.DialogResult = true;
                
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_WelcomeScreen => ButtonStartApp_Click");
            }
        }

        /// <summary>
        /// Window_MouseLeftButtonDown
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">MouseButtonEventArgs</param>
        private void WindowWelcomeScreen_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Lets the user drag the window by any area that raises this event. DragMove
                // throws when the left button is no longer down, and that exception is logged.
                this.DragMove();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_WelcomeScreen => Window_MouseLeftButtonDown");
            }
        }

        /// <summary>
        /// Handled alt + f4 key
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Key event argument</param>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // When Alt is involved, WPF reports the key as Key.System. Handling it blocks
                // Alt+F4 and other Alt combinations in this window.
                if (e.Key == Key.System)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_WelcomeScreen => Window_KeyDown");
            }
        }

        /// <summary>
        /// IsActivationKeyValid
        /// </summary>
        /// <param name="activationKey">Activation key</param>
        /// <returns>true/false</returns>
        public bool IsActivationKeyValid(string activationKey)
        {
            try
            {
                // Old error text is cleared, so a key that passes leaves no message behind.
                this.ErrorMessage = string.Empty;

                // Detect white space.
                if (activationKey.Contains(" "))
                {
                    // A key containing spaces gets its own analytics value and is rejected before
                    // the format patterns are tried.
                    this.ErrorMessage = Convert.ToString(this.languageDictionary["PleaseEnterAValidActivationKey"]);
                    this.velrarenHelper.GAEventForActivation(Constants.GAConfig.EventAction.ActivationFailure, Constants.GAConfig.EventValue.ActivationKeySpace, Constants.GAConfig.EventValue.ActivationKeySpaceInt);
                    return false;
                }

                //// Pattern 1 - 0000-0000-0000-0000-0000
                //// Pattern 2 - 000000-000000-000000
                string pattern1 = @"^[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}-[A-Za-z0-9]{4}$";
                // "ABCD-1234-EFGH-5678-IJ90" matches the first pattern and "ABC123-DEF456-GHI789"
                // the second. Lower case is accepted, and "ABCD-1234" matches neither.
                string pattern2 = @"^[A-Za-z0-9]{6}-[A-Za-z0-9]{6}-[A-Za-z0-9]{6}$";
                bool isPattern1Match = Regex.IsMatch(activationKey, pattern1);
                bool isPattern2Match = Regex.IsMatch(activationKey, pattern2);

                // The two-format message is set only when neither pattern matches.
                if (!isPattern1Match && !isPattern2Match)
                {
                    this.ErrorMessage = Convert.ToString(this.languageDictionary["PleaseEnterTheCodeInOneOfTwoFormat"]);
                    this.velrarenHelper.GAEventForActivation(Constants.GAConfig.EventAction.ActivationFailure, Constants.GAConfig.EventValue.BadFormatting, Constants.GAConfig.EventValue.BadFormattingInt);
                }

                return isPattern1Match || isPattern2Match;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_WelcomeScreen => IsActivationKeyValid");
                // Any exception, including one from a null key, is logged and the key is treated
                // as invalid.
                return false;
            }
        }

        /// <summary>
        /// IsEmailValid
        /// </summary>
        /// <param name="email">Email</param>
        /// <returns>true/false</returns>
        public bool IsEmailValid(string email)
        {
            try
            {
                string pattern = @"^[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*@((([\-\w]+\.)+[a-zA-Z]{2,4})|(([0-9]{1,3}\.){3}[0-9]{1,3}))$";
                // A null email makes Regex.IsMatch throw. The catch logs the exception and returns
                // false.
                return Regex.IsMatch(email, pattern);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_WelcomeScreen => IsEmailValid");
                return false;
            }
        }
        #endregion
    }
}
