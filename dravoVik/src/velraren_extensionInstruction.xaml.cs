/*
 * Runs a window that walks the user through adding an extension to each enabled browser, with one
 * tab per browser. The constructor turns the Chrome, Opera and Firefox flags of a BrowserStatus
 * into browserList, which maps each browser to its tab index. It also records the last enabled
 * browser. The window binds to its own properties, and each of them raises PropertyChanged. Launch
 * buttons and links carry a browser number, which OpenBrowserWithExtensionPage uses to open that
 * browser's extension page; for Firefox it may first ask to close a running instance. Skip buttons
 * move to the next tab and close the window after the last one.
 */
using velraren.SDK;
using dravoVik.Models;
using dravoVik.ModelHelper;
using static dravoVik.ModelHelper.Constants;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Documents;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velraren_ExtensionInstruction.xaml
    /// </summary>
    public partial class velraren_ExtensionInstruction : Window, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Used only on the Firefox path, to copy the extension file into place before Firefox is
        /// opened.
        /// </summary>
        BrowserFingerprinting bfp = new BrowserFingerprinting();
        private velrarenDashboard _dashboard;
        private velrarenHelper velrarenHelper = new velrarenHelper();
        private velraren.ModelHelper.ConfigKeyHelper configKeyHelper = new velraren.ModelHelper.ConfigKeyHelper();
        /// <summary>
        /// Set once from the status flags to the last enabled browser in Chrome, Opera, Firefox
        /// order. A skip click on this browser closes the window instead of moving on.
        /// </summary>
        private AllowedBrowsers _lastBrowser;
        private BrowserStatus _displayBrowserStatus;
        private bool _isToDisplayOneBrowser;
        private int _selectedTabItemIndex;

        /// <summary>
        /// Backing fields for the three launch-state properties. The launch paths set them to
        /// Collapsed once a browser has been opened.
        /// </summary>
        private Visibility isChromeLaunched;
        private Visibility isOperaLaunched;
        private Visibility isFirefoxLaunched;

        /// <summary>
        /// Holds only the enabled browsers, each with its fixed tab index: Chrome 0, Opera 1,
        /// Firefox 2. Skip navigation walks these entries in enumeration order to find the next
        /// tab.
        /// </summary>
        Dictionary<AllowedBrowsers, int> browserList;


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null dereference.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Gets or sets ExtensionInstruction.Dashboard property value.
        /// </summary>
        public velrarenDashboard Dashboard
        {
            get { return _dashboard; }
            set
            {
                _dashboard = value;
                OnPropertyChanged("Dashboard");
            }
        }
        /// <summary>
        /// Gets or sets ExtensionInstruction.LastBrowser property value.
        /// </summary>
        public AllowedBrowsers LastBrowser
        {
            get { return _lastBrowser; }
            set
            {
                _lastBrowser = value;
                OnPropertyChanged("LastBrowser");
            }
        }

        /// <summary>
        /// Gets or sets ExtensionInstruction.DisplayBrowserStatus property value.
        /// </summary>
        public BrowserStatus DisplayBrowserStatus
        {
            get { return _displayBrowserStatus; }
            set
            {
                _displayBrowserStatus = value;
                OnPropertyChanged("DisplayBrowserStatus");
            }
        }

        /// <summary>
        /// Gets or sets ExtensionInstruction.IsToShowOneBrowser property value.
        /// </summary>
        public bool IsToShowOneBrowser
        {
            get { return _isToDisplayOneBrowser; }
            set
            {
                _isToDisplayOneBrowser = value;
                OnPropertyChanged("IsToShowOneBrowser");
            }
        }

        /// <summary>
        /// Gets or sets ExtensionInstruction.SelectedTabItemIndex property value.
        /// </summary>
        public int SelectedTabItemIndex
        {
            get { return _selectedTabItemIndex; }
            set
            {
                _selectedTabItemIndex = value;
                OnPropertyChanged("SelectedTabItemIndex");
            }
        }

        public Visibility IsChromeLaunched
        {
            get { return isChromeLaunched; }
            set
            {
                isChromeLaunched = value;
                OnPropertyChanged("IsChromeLaunched");
            }
        }

        public Visibility IsOperaLaunched
        {
            get { return isOperaLaunched; }
            set
            {
                isOperaLaunched = value;
                OnPropertyChanged("IsOperaLaunched");
            }
        }
        public Visibility IsFirefoxLaunched
        {
            get { return isFirefoxLaunched; }
            set
            {
                isFirefoxLaunched = value;
                OnPropertyChanged("IsFirefoxLaunched");
            }
        }


        public velraren_ExtensionInstruction(BrowserStatus displayBrowserStatus, velrarenDashboard dashboard)
        {
            try
            {
                // Points bindings at this window's own properties, so every OnPropertyChanged call
                // refreshes the XAML.
                this.DataContext = this; ;
                browserList = new Dictionary<AllowedBrowsers, int>();
                // The next assignment overwrites this instance with the passed status, so the
                // constructor argument is what InitializeExtensionInstruction reads.
                DisplayBrowserStatus = new BrowserStatus();
                this.Dashboard = dashboard;
                this.DisplayBrowserStatus = displayBrowserStatus;
                // This runs before InitializeComponent because it touches only properties and
                // browserList, not named XAML elements. The bindings pick up its values through
                // PropertyChanged.
                InitializeExtensionInstruction();
                InitializeComponent();
                this.ShowInTaskbar = false;
                // Set Height and Width as per dashboard, Explicit typing of Height and width is not needed
                if (this.Dashboard != null)
                {
                    // Copies the dashboard's rendered size so this window covers the same area.
                    // This is skipped when no dashboard is passed.
                    this.Height = Dashboard.ActualHeight;
                    this.Width = Dashboard.ActualWidth;
                }
                

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ExtensionInstruction");
            }
        }

        private void InitializeExtensionInstruction()
        {
            try
            {
                // Picks the last enabled browser, so Firefox wins over Opera and Opera over
                // Chrome. With no flag set it falls back to Chrome, even though browserList is
                // then empty.
                this.LastBrowser = DisplayBrowserStatus.Firefox ? AllowedBrowsers.MozillaFirefox :
                                    DisplayBrowserStatus.Opera ? AllowedBrowsers.Opera : AllowedBrowsers.GoogleChrome;

                if (DisplayBrowserStatus.Chrome)
                    browserList.Add(AllowedBrowsers.GoogleChrome, 0);
                if (DisplayBrowserStatus.Opera)
                    browserList.Add(AllowedBrowsers.Opera, 1);
                if (DisplayBrowserStatus.Firefox)
                    browserList.Add(AllowedBrowsers.MozillaFirefox, 2);

                // To show or hide "Skip for now" link
                if (browserList.Any())
                {
                    // True only when exactly one browser is enabled, because the surrounding Any
                    // check rules out zero.
                    this.IsToShowOneBrowser = browserList.Count <= 1 ? true : false;
                    // Opens on the first entry's tab. For example, with only Opera and Firefox
                    // enabled, the first entry is Opera and the selected index becomes 1. With
                    // nothing enabled this block is skipped and the index stays 0.
                    this.SelectedTabItemIndex = browserList.Where(x => x.Key == browserList.FirstOrDefault().Key).FirstOrDefault().Value;
                }

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ExtensionInstruction => InitializeExtensionInstruction");
            }
        }

        private void OpenBrowserWithExtensionPage(AllowedBrowsers  browser)
        {
            try
            {
                string _browserName = string.Empty;
                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        _browserName = BrowsersStatic.Chrome;
                        // Chrome and Opera are opened directly, with no running-instance check.
                        velrarenHelper.OpenChromeWithExtensionPage(ConfigKey.ChromeExtensionPath);
                        break;
                    case AllowedBrowsers.MozillaFirefox:
                        _browserName = BrowsersStatic.Firefox;
                        string message = string.Empty;
                        string processToKill = string.Empty;
                        bool isBrowserRunning = false;
                        bool isToCloseFirefox = false;

                        // Dispatcher.Invoke runs the check synchronously on the dashboard's UI
                        // thread so the confirmation dialog can be shown. The lambda writes the
                        // captured locals, which are read right after the call returns.
                        Dashboard.Dispatcher.Invoke(
                          () => isToCloseFirefox = IsBrowserAlreadyRunning(isToCloseFirefox, out message, out processToKill, out isBrowserRunning));
                        // Firefox stays enabled when it was not running or the user agreed to
                        // close it. For example, if it is running and the user declines, the value
                        // is false || false, which is false.
                        Dashboard.IsFireFoxBrowserEnabled = isToCloseFirefox || !isBrowserRunning;

                        

                        if ((!isBrowserRunning) || isToCloseFirefox)
                        {
                            // Only a running instance the user agreed to close is killed. When
                            // Firefox was not running, the extension is installed and the page
                            // opened with no kill.
                            if (isToCloseFirefox)
                                velrarenHelper.KillProcess(processToKill);

                            // Shows the Firefox instructions, hides its skip control and marks
                            // Firefox as launched before the extension file is copied.
                            MozillaFirefox.Visibility = Visibility.Visible;
                            SkipMozillaFirefox.Visibility = Visibility.Collapsed;
                            IsFirefoxLaunched = Visibility.Collapsed;

                            // The source path is the app's local data folder, plus
                            // Support\Extensions, plus the configured Firefox extension ID as the
                            // file name.
                            string sourceExtensionFilePath = LocalAppDataFolder.LocalAppDataVelrarenPath + "\\Support\\Extensions\\"
                                                              + ConfigKey.FirefoxExtensionID;
                            bfp.InstallFirefoxExtensionByCopyXPI(sourceExtensionFilePath);
                            velrarenHelper.OpenFirefoxWithExtensionPage();
                        }
                        else {
                            // The user kept Firefox open, so Firefox is disabled on the dashboard
                            // and the GlobalFGChangesFF config key is set to "false".
                            Dashboard.IsFireFoxBrowserEnabled = false;
                            configKeyHelper.Update(ConfigKey.GlobalFGChangesFF, "false");
                        }
                        break;
                    case AllowedBrowsers.Opera:
                        _browserName = BrowsersStatic.Opera;
                        velrarenHelper.OpenOperaWithExtensionPage();
                        break;
                    default:
                        break;
                }

                // The screenview is sent for every browser value, including the default case,
                // where the browser name is still the empty string.
                GoogleAnalyticsHelper gAnalyticsHelper = new GoogleAnalyticsHelper();
                gAnalyticsHelper.ScreenviewCallout(GAConfig.Screenview.Browsers_ExtensionInstruction, Dashboard.GetGACDParameters(_browserName, ""));

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ExtensionInstruction => OpenBrowserWithExtensionPage");
            }
        }

        /// <summary>
        /// Returns true only when Firefox is running and the user confirms the dialog. If Firefox
        /// is not running, the incoming isToCloseFirefox is returned unchanged. The out values are
        /// assigned before the try, so callers always receive defined values.
        /// </summary>
        public bool IsBrowserAlreadyRunning(bool isToCloseFirefox, out string message, out string processToKill, out bool isBrowserRunning)
        {
            message = processToKill = string.Empty;
            isBrowserRunning = false;
            try
            {
                isBrowserRunning = velrarenHelper.IsBrowserAlreadyRunning(AllowedBrowsers.MozillaFirefox, out processToKill, out message);
                if (isBrowserRunning)
                {

                    var res = new velraren_AlertPopup(this, Convert.ToString(ModelHelper.Constants.Dictionary.LanguageDictionary["FirefoxNeedsToClose"]),
                                       Convert.ToString(ModelHelper.Constants.Dictionary.LanguageDictionary["ToInstallFirefoxExtension"])
                                        + Environment.NewLine + Convert.ToString(ModelHelper.Constants.Dictionary.LanguageDictionary["DoYouWantToCloseAllFirefox"]), false, this.Dashboard, false)
                    {
                        Owner = this

                    };
                    // ShowDialog returns a nullable bool, so closing the dialog without a choice
                    // counts as declining.
                    isToCloseFirefox = (res.ShowDialog() == true) ? true : false;

                }
                return isToCloseFirefox;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ExtensionInstruction => IsBrowserAlreadyRunning");
                // On failure this reports no close, but isBrowserRunning keeps whatever the helper
                // set before the exception.
                return false;
            }

        }
        private void PageNavigation(object sender, RoutedEventArgs e)
        {
            try
            {
                e.Handled = true;
                // The hyperlink's NavigateUri holds a tab index as text, for example "2" for the
                // Firefox tab. Marking the event handled stops WPF from treating it as a real
                // navigation.
                int index = Convert.ToInt32(Convert.ToString((e.OriginalSource as Hyperlink).NavigateUri));
                this.SelectedTabItemIndex = index;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ExtensionInstruction => PageNavigation");
            }
        }



        private void ButtonSecureBrowser_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button clickedButton = sender as Button;
                // Skip buttons are named after the enum member with a "Skip" prefix. For example,
                // SkipGoogleChrome becomes "GoogleChrome", which matches
                // AllowedBrowsers.GoogleChrome.ToString().
                string _browserName = clickedButton?.Name;
                _browserName = _browserName?.Replace("Skip", "").Trim();
                if (_browserName == LastBrowser.ToString())
                {
                    Close();
                }
                else
                {
                    // Finds the clicked browser's entry and takes the one after it. For example,
                    // with Chrome, Opera and Firefox enabled, skipping Chrome selects index 1. If
                    // no later entry exists, the default pair gives index 0.
                    var nextKeyValue = browserList.SkipWhile(x => x.Key.ToString() != _browserName.ToString()).Skip(1).FirstOrDefault();
                    this.SelectedTabItemIndex = nextKeyValue.Value;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ExtensionInstruction => ButtonSecureBrowser_Click");
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ExtensionInstruction => ButtonClose_Click");
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                e.Handled = true;
                var clickedButton = e.OriginalSource as Hyperlink;
                // Here the NavigateUri text is the numeric AllowedBrowsers value rather than a tab
                // index, and it is cast straight to the enum.
                OpenBrowserWithExtensionPage((AllowedBrowsers)Convert.ToInt32(Convert.ToString(clickedButton.NavigateUri)));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ExtensionInstruction => Hyperlink_Click");
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove lets the user move the window by dragging anywhere on it. It throws
                // when the left button is no longer pressed, and the catch logs that case.
                this.DragMove();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ExtensionInstruction => Window_MouseLeftButtonDown");
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Alt-based key presses arrive as Key.System. Marking them handled stops them from
                // going further through the window's key processing.
                if (e.Key == Key.System)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ExtensionInstruction => Window_KeyDown");
            }
        }
        
        private void btnBrowserLaunch_Click(object sender, RoutedEventArgs e)
        {
            
            try
            {
                e.Handled = true;
                Button clickedButton = (e.OriginalSource as Button);
                AllowedBrowsers? browser = null;
                // A Button's Tag takes precedence. The hyperlink branch runs only when the
                // original source is not a Button.
                if (clickedButton != null && browser == null)
                    browser = (AllowedBrowsers)Convert.ToInt32(Convert.ToString(clickedButton.Tag));

                var clickedHyperlink = e.OriginalSource as Hyperlink;
                if (clickedHyperlink != null && browser == null)
                    browser = (AllowedBrowsers)Convert.ToInt32(Convert.ToString(clickedHyperlink.Tag));

                if (browser != null )
                {
                    switch (browser)
                    {
                        // Chrome and Opera update their panels here, before the browser opens.
                        // Firefox has no case because its panel changes only after the
                        // running-instance check in OpenBrowserWithExtensionPage.
                        case AllowedBrowsers.GoogleChrome:
                            GoogleChrome.Visibility = Visibility.Visible;
                            SkipGoogleChrome.Visibility = Visibility.Collapsed;
                            IsChromeLaunched = Visibility.Collapsed;
                            break;
                        case AllowedBrowsers.Opera:
                            Opera.Visibility = Visibility.Visible;
                            SkipOpera.Visibility = Visibility.Collapsed;
                            IsOperaLaunched = Visibility.Collapsed;
                            break;                        
                        default:
                            break;
                    }
                    this.OpenBrowserWithExtensionPage((AllowedBrowsers)browser);
                }

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_ExtensionInstruction => btnBrowserLaunch_Click");
            }
        }

    }
}
