/*
 * Lets the user pick which kinds of stored browsing data to erase for the one browser the
 * dashboard passed in, then erases them and updates the cookie counters. The constructor sizes the
 * window to the dashboard, sends a screen-view callout and loads the checkbox selection, either as
 * a copy of the caller's object or from config when saving is switched on. The clear button checks
 * that at least one box is ticked and reads the ticked boxes into a list on the UI thread. If the
 * browser is running, it asks the user to close it and kills the process. ClearSelectedContent
 * then runs on a worker thread: it saves the selection, calls the clear method for that browser
 * and records how many cookies disappeared. Dispatcher.Invoke brings control back to the UI thread
 * to stop the animations, close the popup and show the done notification.
 */
using velraren.SDK.Model;
using velraren.SDK;
using dravoVik.Models;
using dravoVik.ModelHelper;
using static dravoVik.ModelHelper.Constants;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Win32;
using velraren.ModelHelper;
using Newtonsoft.Json;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velraren_ClearDataPopup.xaml
    /// </summary>
    public partial class velraren_ClearDataPopup : Window, INotifyPropertyChanged
    {

        #region [PageProperties]

        /// <summary>
        /// The browser this popup works on. It picks the display name, the analytics name, the
        /// running-process check and which per-browser clear and count calls ClearSelectedContent
        /// makes.
        /// </summary>
        private AllowedBrowsers _browser;
        /// <summary>
        /// Localized strings looked up by key for the warning, alert and done notifications; it is
        /// only assigned after the switch and GA callout in the constructor.
        /// </summary>
        private ResourceDictionary languageDictionary;

        private velrarenDashboard _dashboard;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the handler to a local before the null check so that an unsubscribe between the
        /// check and the call cannot leave it null.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// The owning dashboard. It gives the popup its size, language and analytics parameters,
        /// owns the final notification, and holds the per-browser cookie counters that
        /// ClearSelectedContent rewrites.
        /// </summary>
        public velrarenDashboard Dashboard
        {
            get { return _dashboard; }
            set { _dashboard = value; OnPropertyChanged("Dashboard"); }
        }

        /// <summary>
        /// Plain auto-property that raises no PropertyChanged, so any binding sees only the value
        /// it holds when first read; it is therefore set before InitializeComponent.
        /// </summary>
        public double ContentWidth { get; set; }
        /// <summary>
        /// Reads and writes the persisted config keys: the saved selection, the save flag and the
        /// cookie totals.
        /// </summary>
        private ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
        private GoogleAnalyticsHelper gaHelper = new GoogleAnalyticsHelper();
        /// <summary>
        /// Mirrors the IsSaveMySetting config key; it is written back on every clear, whatever its
        /// value.
        /// </summary>
        private bool _isSaveMySetting;
        /// <summary>
        /// The checkbox selection state, serialised to JSON under ClearDataSelectionSetting each
        /// time data is cleared.
        /// </summary>
        private MySettingsStatus _settingsStatusEntity;

        public bool IsSaveMySetting
        {
            get { return _isSaveMySetting; }
            set { _isSaveMySetting = value; OnPropertyChanged("IsSaveMySetting"); }
        }

        public MySettingsStatus SettingsStatusEntity
        {
            get { return _settingsStatusEntity; }
            set { _settingsStatusEntity = value; OnPropertyChanged("SettingsStatusEntity"); }
        }

        #endregion

        #region [Constructor]
        /// <summary>
        /// m is an optional selection to start from; when it is null, the selection saved in config
        /// is used only if the save flag is on.
        /// </summary>
        public velraren_ClearDataPopup(velrarenDashboard _dashboard, AllowedBrowsers browser, ResourceDictionary _languageDictionary, MySettingsStatus m)
        {
            try
            {

                #region [Code to set size and position of the current popup]

                // _browser and Dashboard must be set before UpdateContentWidthBasedOnLanguage,
                // which reads Dashboard.Options. DataContext is set before InitializeComponent so
                // that the XAML bindings resolve against this window from the start.
                _browser = browser;
                Dashboard = _dashboard;
                DataContext = this;
                UpdateContentWidthBasedOnLanguage(Dashboard.Options);
                InitializeComponent();
                this.ShowInTaskbar = false;
                // Copies the dashboard's rendered size, so the popup is exactly as large as the
                // dashboard at the moment it opens.
                this.Height = _dashboard.ActualHeight;
                this.Width = _dashboard.ActualWidth;

                #endregion

                languageDictionary = _languageDictionary;

                #region [GA]

                // Any browser value outside these five cases leaves BrowserName empty and
                // txtClearDataBrowserName unchanged before the screen-view callout.
                string BrowserName = string.Empty;
                switch (browser)
                {

                    case AllowedBrowsers.GoogleChrome:
                        txtClearDataBrowserName.Text = "Google Chrome";
                        BrowserName = BrowsersStatic.Chrome;
                        break;

                    case AllowedBrowsers.MozillaFirefox:
                        txtClearDataBrowserName.Text = "Mozilla Firefox";
                        BrowserName = BrowsersStatic.Firefox;
                        break;

                    case AllowedBrowsers.Opera:
                        txtClearDataBrowserName.Text = "Opera";
                        BrowserName = BrowsersStatic.Opera;
                        break;

                    case AllowedBrowsers.InternetExplorer:
                        txtClearDataBrowserName.Text = "Internet Explorer";
                        BrowserName = BrowsersStatic.IE;
                        break;

                    case AllowedBrowsers.MicrosoftEdge:
                        txtClearDataBrowserName.Text = "Microsoft Edge";
                        BrowserName = BrowsersStatic.Edge;
                        break;
                }
                gaHelper.ScreenviewCallout(GAConfig.Screenview.MyTracks_ClearData, Dashboard.GetGACDParameters(BrowserName, ""));
                #endregion

                #region [Set values for save settings and settings status entity]

                // Both keys start empty and GetAppConfingItemValues fills in their values in place
                // through ref.
                Dictionary<string, string> configAppKeys = new Dictionary<string, string>()
                {
                    { ConfigKey.IsSaveMySetting , ""},
                    { ConfigKey.ClearDataSelectionSetting , ""}
                };

                configKeyHelper.GetAppConfingItemValues(ref configAppKeys);

                // Starts with an empty selection, so the popup still has a non-null entity if
                // nothing below replaces it or the conversion below throws.
                SettingsStatusEntity = new MySettingsStatus();

                // Convert.ToBoolean accepts only "True" or "False" text, in any case. Any other
                // text throws into the catch, which leaves the empty selection above and skips
                // loading the saved one.
                IsSaveMySetting = Convert.ToBoolean(configAppKeys[ConfigKey.IsSaveMySetting]);

                // A non-null m is deep-copied by a JSON round trip, so ticking boxes here never
                // changes the caller's object. Otherwise the saved JSON is used only when saving
                // is on and the stored text is neither blank nor the literal "null", which
                // SerializeObject writes for a null entity.
                if (m != null)
                    SettingsStatusEntity = JsonConvert.DeserializeObject<MySettingsStatus>(JsonConvert.SerializeObject(m));
                else
                    if (IsSaveMySetting && !string.IsNullOrWhiteSpace(configAppKeys[ConfigKey.ClearDataSelectionSetting]) && configAppKeys[ConfigKey.ClearDataSelectionSetting] != "null")
                    SettingsStatusEntity = JsonConvert.DeserializeObject<MySettingsStatus>(configAppKeys[ConfigKey.ClearDataSelectionSetting]);

                #endregion
            }
            catch (Exception ex)
            {
                //Write Error Log 
                Helper.WriteLogEntries(ex, "velraren_ClearDataPopup");
            }
        }
        #endregion

        #region [Events]

        /// <summary>
        /// Ticking or unticking the select-all toggle copies its state onto all eight item
        /// checkboxes.
        /// </summary>
        private void checkboxClearDataToggleSelection_Checked(object sender, RoutedEventArgs e)
        {
            ToogleCheckboxSelection(true);
        }

        private void checkboxClearDataToggleSelection_Unchecked(object sender, RoutedEventArgs e)
        {
            ToogleCheckboxSelection(false);
        }

        /// <summary>
        /// Click event handler for a button "btnCloseClearDataPopup"
        /// This event is being used to close the popup window
        /// </summary>
        private void btnCloseClearDataPopup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();

            }
            catch (Exception ex)
            {
                //Write Error Log 
                Helper.WriteLogEntries(ex, "Velraren_ClearDataPopup => btnCloseClearDataPopup_Click");
            }
        }

        /// <summary>
        /// Click event handler for a button "btnClearDataSelected"
        /// This event is being used to clear selected entity 
        /// </summary>
        private void btnClearDataSelected_Click(object sender, RoutedEventArgs e)
        {
            // FindResource throws if a key is missing. That happens before the try, so the catch
            // below cannot log it.
            Storyboard board1 = (Storyboard)FindResource("cookie_fill");
            Storyboard board2 = (Storyboard)FindResource("can_fill");
            Storyboard board3 = (Storyboard)FindResource("cookie_finish");
            try
            {
                // The helper created here is also used by the worker threads to kill the process
                // and to take the after-clear cookie counts.
                velrarenHelper helper = new velrarenHelper();
                #region [Validation]

                //Check if any selection made by user, if not then show that awarning to user
                if ((chkCkRmAddressBar.IsChecked != true) && (chkCkRmAutocomplete.IsChecked != true) && (chkCkRmBrowserCache.IsChecked != true) && (chkCkRmFlashCookie.IsChecked != true) && (chkCkRmHttpCookies.IsChecked != true) && (chkCkRmMicrosoftSilverlight.IsChecked != true) && (chkCkRmTempInternetFiles.IsChecked != true) && (chkCkRmWebsiteHistory.IsChecked != true))
                {
                    // The check before this line uses != true, so an indeterminate (null) checkbox
                    // counts as not selected. The warning is modal, and the handler returns
                    // without clearing or saving anything.
                    new velraren_Notifications(this, Convert.ToString(languageDictionary["SelectOne"]), Convert.ToString(languageDictionary["PleaseSelectAtLeastOneItemToErase"]), NotificationsType.Warning, false, Dashboard, "here") { Owner = this }.ShowDialog();
                    return;
                }

                #endregion

                //Need to decide the Browser for which we need to clear data
                List<BrowserAttribute> attributes = GetBrowserFingerprintingClearHistoryAttribute();
                // The attribute list is built on the UI thread before any thread starts, because
                // WPF checkboxes can only be read on the thread that owns them. Both out values
                // are filled by IsBrowserAlreadyRunning; errorMessage becomes the text of the
                // confirmation alert.
                string processToKill = string.Empty;
                string errorMessage = string.Empty;

                //Check if selected browser is already running
                if (helper.IsBrowserAlreadyRunning(_browser, out processToKill, out errorMessage))
                {
                    //Show notification to get confirmation from user to close the selected browser
                    //If user is not interested to close it then no other action is required
                    //User interested to close it then close selected browser and clear selected content
                    if (new velraren_AlertPopup(this, Convert.ToString(languageDictionary["Alert"]), errorMessage, false, Dashboard, false) { Owner = this }.ShowDialog() == true)
                    {
                        // Only a dialog result of true counts as consent. It starts the fill
                        // animations and the wait cursor before the process is killed.
                        board1?.Begin(this, true);
                        board2?.Begin(this, true);
                        this.Cursor = Cursors.Wait;
                        // The KillProcess task is waited on right after it starts, so the delay
                        // thread below only begins once the kill call has returned.
                        btnClearDataSelected.Cursor = Cursors.Wait;
                        //Close sellected browser before clear the cache of the same browser
                        Task closeBrowsers = Task.Factory.StartNew(() => helper.KillProcess(processToKill));

                        //Wait for browser to close, wait for few milisecond to clear process from process list
                        closeBrowsers.Wait();
                        //Start new thread to delay it after complete closing browser
                        Thread thAfterClose = new Thread(() =>
                        {
                            // This sleep and the clearing run on a separate thread, so the UI
                            // thread is not held during the pause or the file work.
                            Thread.Sleep(500);
                            //Delay is finished now, clear browser data
                            ClearSelectedContent(helper, attributes);

                            //Now close the popup and show the toast notification
                            Dispatcher.Invoke(() =>
                            {
                                // Marshalled back with Dispatcher.Invoke because the storyboards,
                                // cursors and the window belong to the UI thread.
                                board1?.Stop(this);
                                board2?.Stop(this);
                                this.Cursor = Cursors.Arrow;
                                btnClearDataSelected.Cursor = Cursors.Hand;
                                // The popup is closed before the notification appears, so the
                                // notification's owner is the dashboard and not this window.
                                this.Close();
                                new velraren_Notifications(this.Dashboard, Convert.ToString(languageDictionary["WellDone"]), string.Format("{0} ", Convert.ToString(languageDictionary["BrowsingDataCleared"])), NotificationsType.Info, false, Dashboard, "here") { Owner = Dashboard }.ShowDialog();
                            });
                        });
                        thAfterClose.Start();
                    }
                    else //user is not interested to close browser to clear cache, so just close this popup and do nothing
                    {
                        // Declining the alert closes the popup without clearing anything and
                        // without saving the selection.
                        this.Close();
                    }
                }
                else
                {
                    // Browser not running: no confirmation or kill is needed, so the animations
                    // start and clearing begins on a new thread at once.
                    board1?.Begin(this, true);
                    board2?.Begin(this, true);
                    btnClearDataSelected.Cursor = Cursors.Wait;
                    this.Cursor = Cursors.Wait;
                    //If current selected browser is not running than no need to close it and clear data of selected content
                    Thread th = new Thread(() =>
                    {
                        // ClearSelectedContent catches and logs its own exceptions, because the
                        // catch of this handler only covers the work done before the threads
                        // start.
                        ClearSelectedContent(helper, attributes);
                        Dispatcher.Invoke(() => {
                            board1?.Stop(this);
                            board2?.Stop(this);
                            this.Cursor = Cursors.Arrow;
                            btnClearDataSelected.Cursor = Cursors.Hand;
                            // Here the modal notification is shown first and Close runs only after
                            // it is dismissed, so the popup stays open behind it; the
                            // running-browser path does the opposite.
                            new velraren_Notifications(this.Dashboard, Convert.ToString(languageDictionary["WellDone"]), string.Format("{0} ", Convert.ToString(languageDictionary["BrowsingDataCleared"])), NotificationsType.Info, false, Dashboard, "here") { Owner = Dashboard }.ShowDialog();
                            this.Close();
                        });
                    });
                    th.Start();                
                }
            }
            catch (Exception ex)
            {
                // Reached only for errors thrown before a worker thread starts; it stops the fill
                // animations that may already be running.
                board1?.Stop(this);
                board2?.Stop(this);
                //Write Error Log 
                Helper.WriteLogEntries(ex, "Velraren_ClearDataPopup => ButtonClearDataSelected_Click");
            }
        }

        /// <summary>
        /// Window move event handler to move window on mouse left button down
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove needs the left mouse button to be pressed and throws otherwise; that
                // exception is logged here.
                DragMove();
            }
            catch (Exception ex)
            {
                //Write Error Log 
                Helper.WriteLogEntries(ex, "velraren_ClearDataPopup => Window_MouseLeftButtonDown");
            }
        }


        /// <summary>
        /// Window key event handler to disable boarder upside menu enabled with pressing alt key
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Key.System is what WPF reports for Alt and Alt combinations; marking it handled
                // keeps Alt from reaching the window's system menu.
                if (e.Key == Key.System)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                //Write Error Log 
                Helper.WriteLogEntries(ex, "velraren_ClearDataPopup => Window_KeyDown");
            }
        }
        #endregion

        #region [Support Methods]

        /// <summary>
        /// This method is used to save settings status into Config table for which user selected data to clear from browser
        /// </summary>
        private void SaveSettingsStatusToDB()
        {
            try
            {
                // The selection is stored as JSON and the flag as "True" or "False" from
                // Convert.ToString, the form the constructor parses back with Convert.ToBoolean.
                // Both are written even when saving is off, but the constructor loads the
                // selection only when the flag reads true.
                configKeyHelper.Update(ConfigKey.ClearDataSelectionSetting, JsonConvert.SerializeObject(SettingsStatusEntity));
                configKeyHelper.Update(ConfigKey.IsSaveMySetting, Convert.ToString(IsSaveMySetting));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_ClearDataPopup => SaveSettingsStatusToDB");
            }
        }

        /// <summary>
        /// This method is used to toggle checkbox selection based on current sellected value 
        /// </summary>
        /// <param name="value">value to set for selection</param>
        private void ToogleCheckboxSelection(bool value)
        {
            try
            {
                // Chained assignment: the bool is converted to bool? once and the same value goes
                // into all eight IsChecked properties.
                chkCkRmTempInternetFiles.IsChecked = chkCkRmWebsiteHistory.IsChecked = chkCkRmMicrosoftSilverlight.IsChecked = chkCkRmHttpCookies.IsChecked = chkCkRmFlashCookie.IsChecked = chkCkRmBrowserCache.IsChecked = chkCkRmAutocomplete.IsChecked = chkCkRmAddressBar.IsChecked = value;
            }
            catch (Exception ex)
            {
                //Write Error Log 
                Helper.WriteLogEntries(ex, "Velraren_ClearDataPopup => ToogleCheckboxSelection-" + value.ToString());
            }
        }

        /// <summary>
        /// This method is used to get List of selected Attributes to be cleared 
        /// </summary>
        /// <returns>list of attributes to be cleared from browser</returns>
        private List<BrowserAttribute> GetBrowserFingerprintingClearHistoryAttribute()
        {
            // The order of the list follows the order of these checks, not the order of clicks.
            // For example, ticking HTTP cookies and then address bar gives [AddressBarHistory,
            // HTTPCookies]. The click handler never passes an empty list here, because of its
            // validation.
            List<BrowserAttribute> list = new List<BrowserAttribute>();

            try
            {
                //Prepare list of selected attributes
                if (chkCkRmAddressBar.IsChecked == true)
                {
                    list.Add(BrowserAttribute.AddressBarHistory);
                }
                if (chkCkRmAutocomplete.IsChecked == true)
                {
                    list.Add(BrowserAttribute.Autocomplete);
                }
                if (chkCkRmBrowserCache.IsChecked == true)
                {
                    list.Add(BrowserAttribute.BrowserCache);
                }
                if (chkCkRmFlashCookie.IsChecked == true)
                {
                    list.Add(BrowserAttribute.FlashCookies);
                }
                if (chkCkRmHttpCookies.IsChecked == true)
                {
                    list.Add(BrowserAttribute.HTTPCookies);
                }
                if (chkCkRmMicrosoftSilverlight.IsChecked == true)
                {
                    list.Add(BrowserAttribute.MicrosoftSilverlight);
                }
                if (chkCkRmTempInternetFiles.IsChecked == true)
                {
                    // The temporary internet files checkbox maps to
                    // BrowserAttribute.TemporaryInternetFiles.
                    list.Add(BrowserAttribute.TemporaryInternetFiles);
                }
                // Like the other checks, == true leaves out both unticked and indeterminate boxes.
                if (chkCkRmWebsiteHistory.IsChecked == true)
                {
                    list.Add(BrowserAttribute.WebsiteHistory);
                }
            }
            catch (Exception ex)
            {
                //Write Error Log 
                Helper.WriteLogEntries(ex, "Velraren_ClearDataPopup =>  GetBrowserFingerprintingClearHistoryAttribute");
            }

            return list;
        }

        /// <summary>
        /// This method is used to clear selected content of selected browser
        /// </summary>
        /// <param name="helper">helper reference of dravoVik.ModelHelper.velrarenHelper</param>
        /// <param name="attributes">list of attributes to clear</param>
        private void ClearSelectedContent(velrarenHelper helper, List<BrowserAttribute> attributes)
        {

            // Runs on a worker thread. UI-owned objects are reached through Dispatcher.Invoke,
            // while the Dashboard counters are assigned straight from this thread.
            try
            {
                // Save the current selection settings
                SaveSettingsStatusToDB();

                // val carries out the per-browser clear calls; the cookie counts are taken through
                // velrarenHelper instances.
                BrowserFingerprinting val = new BrowserFingerprinting();
                // Resource lookup on the window is marshalled to the UI thread; the storyboard is
                // fetched before clearing so it is ready for the finish animation.
                Storyboard board3 = Dispatcher.Invoke(() => (Storyboard)FindResource("cookie_finish"));
                int cleared = 0;
                int newCount = 0;

                // The before count comes from this new helper ah and the after count from the
                // helper passed in by the caller.
                velrarenHelper ah = new velrarenHelper();

                switch (_browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        // Each case follows the same pattern. For example, Chrome showing 120
                        // cookies before and 95 after gives cleared = 25, and the dashboard
                        // counter becomes 95. If the count grows during clearing, cleared is
                        // negative.
                        Dashboard.ChromeCookieCount = ah.GetGoogleChromeCookieCount();
                        //clearing chrome history and selected stored data
                        val.ClearChromeHistoryAndStoredData(attributes);
                        //getting cookie count after clearing
                        newCount = helper.GetGoogleChromeCookieCount();
                        //getting the diff between cookie count before and after clearing cookie
                        cleared = Dashboard.ChromeCookieCount - newCount;
                        //setting new cookke count
                        Dashboard.ChromeCookieCount = newCount;
                        break;

                    case AllowedBrowsers.MozillaFirefox:
                        Dashboard.FirefoxCookieCount = ah.GetMozillaFirefoxCookieCount();
                        val.ClearFirefoxHistoryAndStoredData(attributes);
                        newCount = helper.GetMozillaFirefoxCookieCount();
                        cleared = Dashboard.FirefoxCookieCount - newCount;
                        Dashboard.FirefoxCookieCount = newCount;
                        break;

                    case AllowedBrowsers.Opera:
                        Dashboard.OperaCookieCount = ah.GetOperaCookieCount();
                        val.ClearOperaHistoryAndStoredData(attributes);
                        newCount = helper.GetOperaCookieCount();
                        cleared = Dashboard.OperaCookieCount - newCount;
                        Dashboard.OperaCookieCount = newCount;
                        break;

                    case AllowedBrowsers.InternetExplorer:
                        Dashboard.IECookieCount = ah.GetIECookieCount();
                        val.ClearIEHistoryAndStoredData(attributes);
                        newCount = helper.GetIECookieCount();
                        cleared = Dashboard.IECookieCount - newCount;
                        Dashboard.IECookieCount = newCount;
                        break;

                    case AllowedBrowsers.MicrosoftEdge:
                        Dashboard.EdgeCookieCount = ah.GetEdgeCookieCount();
                        val.ClearEdgeHistoryAndStoredData(attributes);
                        newCount = helper.GetEdgeCookieCount();
                        cleared = Dashboard.EdgeCookieCount - newCount;
                        Dashboard.EdgeCookieCount = newCount;
                        break;
                }
                //google analytics call 
                gaHelper.EventActionCallout(GAConfig.Screenview.MyTracks, GAConfig.EventCategory.MyTracks, GAConfig.EventAction.MyTracks_ClearData, GAConfig.EventLabel.Done, Convert.ToString(newCount), Dashboard.GetGACDParameters(Dashboard.GetBrowserStaticForGA(_browser), ""));



                // After the analytics event, which reports newCount as its value, the finish
                // animation starts on the UI thread.
                Dispatcher.Invoke(() => {
                board3.Begin(this, true);
                });
                // Holds the worker thread for 2.5 seconds so the finish animation can play before
                // the caller's Dispatcher.Invoke stops the fill animations and closes the popup.
                Thread.Sleep(2500);
                //if cleared count is greaterthan 0 then cookie count updated
                if (cleared != 0)
                {
                    // The stored total is read only when the count changed. Text that does not
                    // parse leaves TryParse at 0, so a stored "300" plus 25 gives 325, while
                    // stored "abc" gives 25.
                    int totalCleared = 0;
                    int.TryParse(configKeyHelper.GetAppValue(dravoVik.ModelHelper.Constants.ConfigKey.TotalCookiesCleared), out totalCleared);
                        totalCleared += cleared;
                    // A negative difference is added to the local total above, but nothing is
                    // written back; only positive differences reach the dashboard, config and
                    // registry.
                    if (cleared > 0)
                    {
                        // CookieClearedByWeek is raised by the same 25 in the example. The
                        // last-cleared time is written with the invariant culture, so the stored
                        // text does not depend on the user's regional format.
                        Dashboard.TotalCookieCleared = totalCleared;
                        Dashboard.CookieClearedByWeek = Dashboard.CookieClearedByWeek + cleared;
                        configKeyHelper.Update(ConfigKey.TotalCookiesCleared, Convert.ToString(totalCleared));
                        configKeyHelper.Update(ConfigKey.CookiesLastCleared, Convert.ToString(DateTime.Now, CultureInfo.InvariantCulture));

                        //Updating value in registry
                        string raPath = dravoVik.ModelHelper.Constants.RegistryPath.UninstallVelrarenTimeVersionPath;
                        // Opened writable under HKEY_CURRENT_USER; a missing key returns null and
                        // the registry update is skipped.
                        RegistryKey rk = Registry.CurrentUser.OpenSubKey(raPath, true);
                        if (rk != null)
                        {
                            int Count = 0;
                            // p_atcd is read as text and a missing or non-numeric value counts as
                            // 0, so a stored "10" plus 25 is written back as "35".
                            int.TryParse(Convert.ToString(rk.GetValue("p_atcd")), out Count);
                            rk.SetValue("p_atcd", String.Format("{0}", cleared + Count));
                            rk.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //Write Error Log 
                Helper.WriteLogEntries(ex, "Velraren_ClearDataPopup => ClearSelectedContent");
            }
        }


        /// <summary>
        /// This method is used to update width of the window || content area based On the current selected language of the application
        /// </summary>
        private void UpdateContentWidthBasedOnLanguage(velrarenLanguages language)
        {
            try
            {
                // The default label shares the 792 block, so any language not listed also gets
                // 792. Dutch, Norwegian and Slovak get 880, and German and French get 840.
                switch (language)
                {
                    case velrarenLanguages.ChineseTraditional:
                    case velrarenLanguages.Danish:
                    case velrarenLanguages.Spanish:
                    case velrarenLanguages.Finnish:
                    case velrarenLanguages.Italian:
                    case velrarenLanguages.Japanese:
                    case velrarenLanguages.Korean:
                    case velrarenLanguages.Polish:
                    case velrarenLanguages.Portuguese:
                    case velrarenLanguages.Russian:
                    case velrarenLanguages.Swedish:
                    case velrarenLanguages.Turkish:
                    case velrarenLanguages.Chinese:
                    default:
                        ContentWidth = 792;
                        break;
                    case velrarenLanguages.Dutch:
                    case velrarenLanguages.Norwegian:
                    case velrarenLanguages.Slovak:
                        ContentWidth = 880;
                        break;
                    case velrarenLanguages.German:
                    case velrarenLanguages.French:
                        ContentWidth = 840;
                        break;
                }
            }
            catch (Exception ex)
            {
                //Write Error Log 
                Helper.WriteLogEntries(ex, "Velraren_ClearDataPopup => UpdateContentWidthBasedOnLanguage");
                // Falls back to the default width of 792 if anything in the switch throws.
                ContentWidth = 792;
            }
        }

        #endregion
    }
}
