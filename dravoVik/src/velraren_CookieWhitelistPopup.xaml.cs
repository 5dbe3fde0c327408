/*
 * Manages a cookie whitelist kept as a text file under the local app data folder, shown as a popup
 * sized to cover the dashboard. Sites can be added by typing, removed through a per-row hyperlink,
 * or ticked and unticked in a multi-select combobox that lists a bundled set of top sites plus an
 * "All" entry. Every change goes to the file first, either directly or through the dashboard. Then
 * LoadInitialCookieWhitelist reloads the list, writes the file back lowercased, and starts a
 * background privacy-score refresh. When the window closes, the per-browser cookie counts are
 * recomputed in the background and pushed into the dashboard.
 */
using dravoVik.Models;
using dravoVik.ModelHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace dravoVik
{
    /// <summary>
    /// Interaction logic for velraren_CookieWhitelistPopup.xaml
    /// </summary>
    public partial class velraren_CookieWhitelistPopup : Window, INotifyPropertyChanged
    {
        private ResourceDictionary languageDictionary;
        /// <summary>
        /// Raw resource text of the top sites, one per line. Several methods split it again on
        /// their own, each detecting the line-ending style in the same way.
        /// </summary>
        public string topFiftySites;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the delegate to a local first means a subscriber removed between the null check
        /// and the call cannot cause a null dereference.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private velrarenDashboard _dashboard;
        /// <summary>
        /// The setter raises a change notification. Because the window is its own DataContext, XAML
        /// bindings that go through Dashboard pick up the new value.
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
        /// Raises no change notification, so the constructor sets it before InitializeComponent
        /// creates the bindings that read it.
        /// </summary>
        public double ContentWidth { get; set; }

        private velrarenHelper velrarenHelper = new velrarenHelper();
        #region Constructor
        /// <summary>
        /// Localized text of the combobox entry that stands for every top site at once.
        /// UpdateCookieWhitListBox compares a checkbox's content against it, and
        /// UpdateInitialTopWebsiteList adds it to the selection.
        /// </summary>
        private string All = string.Empty;
        public string[] topFiftySiteList = new string[] { };
        public velraren_CookieWhitelistPopup(velrarenDashboard _dashboard, ResourceDictionary _languageDictionary)
        {
            try
            {
                // The "\r\n" test must come first. Splitting "a.com\r\nb.com" on "\n" alone would
                // leave "a.com\r". With StringSplitOptions.None, a trailing line break yields an
                // empty last element.
                topFiftySites = dravoVik.Properties.Resources.topFiftySites;
                All = Convert.ToString(ModelHelper.Constants.Dictionary.LanguageDictionary["All"]);

                if (topFiftySites.Contains("\r\n"))
                {
                    topFiftySiteList = topFiftySites.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToArray();
                }
                else if (topFiftySites.Contains("\n"))
                {
                    topFiftySiteList = topFiftySites.Split(new string[] { "\n" }, StringSplitOptions.None).ToArray();
                }
                else
                {
                    topFiftySiteList = topFiftySites.Split(new string[] { "\r" }, StringSplitOptions.None).ToArray();
                }

                languageDictionary = _languageDictionary;
                Dashboard = _dashboard;
                // Runs before InitializeComponent so that ContentWidth already holds its value
                // when the XAML bindings are first evaluated.
                UpdateContentWidthBasedOnLanguage(Dashboard.Options);
                this.DataContext = this;
                InitializeComponent();
                ShowInTaskbar = false;
                // Matching the dashboard's actual size lets the popup lie exactly over it.
                this.Height = Dashboard.ActualHeight;
                this.Width = Dashboard.ActualWidth;
                // The whitelist file must exist before the next calls run, because
                // UpdateInitialTopWebsiteList uses File.ReadAllLines, which throws on a missing
                // file. The combobox ItemsSource is also set before its SelectedItems.
                CheckForCookieWhitelistFile();
                LoadInitialCookieWhitelist();
                LoadTopWebsiteList();
                UpdateInitialTopWebsiteList();
                // The combobox calls this back whenever one of its checkboxes is toggled, passing
                // that CheckBox as the sender.
                topSitesCombobox.ExecuteParentAction = UpdateCookieWhitListBox;
                GoogleAnalyticsHelper GAHelper = new GoogleAnalyticsHelper();
                GAHelper.ScreenviewCallout(ModelHelper.Constants.GAConfig.Screenview.MyTracks_OpenWhitelist, Dashboard.GetGACDParameters("", ""));
            }
            catch (Exception ex)
            {
                // A failure here is only logged, so the window can still open with some steps
                // above not done.
                Helper.WriteLogEntries(ex, "velraren_CookieWhitelistPopup");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Toggling a site reads the current file and compares entries trimmed and lowercased. For
        /// "All", a tick appends every missing top site and an untick removes every present one.
        /// Any other site is handled singly. Removal goes through the dashboard, using the name
        /// held by the matching list row. The list is then reloaded, which also normalizes the
        /// file.
        /// </summary>
        public void UpdateCookieWhitListBox(object sender, EventArgs e)
        {
            try
            {
                CheckBox chkBox = sender as CheckBox;
                // If the sender is not a CheckBox, chkBox is null. The resulting exception is
                // caught and logged below, and nothing is changed.
                string siteName = chkBox.Content.ToString();
                string cookieWhitelistPath = Constants.LocalAppDataFolder.LocalAppDataVelrarenPath + "\\VelrarenAntiTrackPremiumFiles" + "\\CookieWhitelist.txt";
                List<string> cookieWhitelist = Dashboard.GetCookieWhitelistFromFile(cookieWhitelistPath).ToList();
                if (siteName == All)
                {
                    if (chkBox.IsChecked.Value)
                    {
                        foreach (string item in topFiftySiteList)
                        {
                            // Matching is trimmed and case-insensitive: a file line " Example.COM
                            // " counts as present for the item "example.com".
                            bool existingEntry = cookieWhitelist.Any(x => x.Trim().ToLower() == item.Trim().ToLower());
                            if (!existingEntry)
                            {
                                // Sites are appended lowercased, one line per call, so entries
                                // already in the file are left untouched.
                                File.AppendAllLines(cookieWhitelistPath, new[] { item.ToLower() });
                            }
                        }
                    }
                    else
                    {
                        foreach (string item in topFiftySiteList)
                        {
                            bool existingEntry = cookieWhitelist.Any(x => x.Trim().ToLower() == item.Trim().ToLower());
                            if (existingEntry)
                            {
                                // The row to remove is looked up among the displayed items, which
                                // hold the lowercased names from the last load. The lookup stops
                                // at the first match.
                                foreach (CookieWhitelist cWhitelist in lstCookieWhitelist.Items)
                                {
                                    if (cWhitelist.SiteName.ToLower() == item.ToLower())
                                    {
                                        Dashboard.RemoveEntryFromCookieWhitelist(cWhitelist.SiteName);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (chkBox.IsChecked.Value && siteName != All)
                    {
                        bool existingEntry = cookieWhitelist.Any(x => x.Trim().ToLower() == siteName.Trim().ToLower());
                        if (!existingEntry)
                        {
                            File.AppendAllLines(cookieWhitelistPath, new[] { siteName.ToLower() });
                        }
                    }
                    else
                    {
                        bool existingEntry = cookieWhitelist.Any(x => x.Trim().ToLower() == siteName.Trim().ToLower());
                        if (existingEntry)
                        {
                            foreach (CookieWhitelist cWhitelist in lstCookieWhitelist.Items)
                            {
                                if (cWhitelist.SiteName.ToLower() == siteName.ToLower())
                                {
                                    Dashboard.RemoveEntryFromCookieWhitelist(cWhitelist.SiteName);
                                    break;
                                }
                            }
                        }
                    }
                }
                // Reloading here refreshes the list, rewrites the file in its filtered, lowercased
                // form, and starts a new privacy-score calculation.
                LoadInitialCookieWhitelist();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_CookieWhitelistPopup => UpdateCookieWhitListBox");
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// After the dashboard adds the typed text, the box is cleared. The combobox selection is
        /// then recomputed, so a top site entered by hand shows as ticked.
        /// </summary>
        private void btnAddCookieInWhitelist_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool result;
                Dashboard.AddCookieWhitelistEntry(websiteUrlTextbox.Text, out result);
                websiteUrlTextbox.Text = string.Empty;
                LoadInitialCookieWhitelist();
                UpdateInitialTopWebsiteList();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_CookieWhitelistPopup => btnAddCookieInWhitelist_Click");
            }
        }

        /// <summary>
        /// Return in the text box does the same as the add button. Using PreviewKeyUp catches the
        /// key before the TextBox itself handles it.
        /// </summary>
        private void websiteUrlTextbox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    bool result;
                    Dashboard.AddCookieWhitelistEntry(websiteUrlTextbox.Text, out result);
                    websiteUrlTextbox.Text = string.Empty;
                    LoadInitialCookieWhitelist();
                    UpdateInitialTopWebsiteList();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_CookieWhitelistPopup => websiteUrlTextbox_PreviewKeyUp");
            }
        }

        /// <summary>
        /// Closing raises Window_Closing, which starts the cookie recount.
        /// </summary>
        private void btnDoneCookieWhitelist_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_CookieWhitelistPopup => btnDoneCookieWhitelist_Click");
            }
        }

        /// <summary>
        /// Each row's hyperlink carries the site name in its NavigateUri, and Convert.ToString
        /// turns it back into text. The combobox items are rebuilt before its selection is
        /// reapplied from the updated file.
        /// </summary>
        private void RemoveHyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Hyperlink hl = (sender as Hyperlink);
                Dashboard.RemoveEntryFromCookieWhitelist(Convert.ToString(hl.NavigateUri));
                LoadInitialCookieWhitelist();
                LoadTopWebsiteList();
                UpdateInitialTopWebsiteList();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_CookieWhitelistPopup => RemoveHyperlink_Click");
            }
        }

        private void btnCloseClearDataPopup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_CookieWhitelistPopup => btnCloseClearDataPopup_Click");
            }
        }

        /// <summary>
        /// DragMove lets the window be moved by dragging anywhere on it. It throws
        /// InvalidOperationException if the left button is not down, and that case is logged here.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_CookieWhitelistPopup => Window_MouseLeftButtonDown");
            }
        }

        /// <summary>
        /// Keys pressed with Alt, and F10, arrive as Key.System. Marking them handled stops them
        /// from being processed further for this window.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.System)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_CookieWhitelistPopup => Window_KeyDown");
            }
        }
        #endregion

        /// <summary>
        /// The close is not delayed: the recount runs on a pool thread. The continuation copies the
        /// five per-browser totals into the dashboard. The try block covers only starting the task,
        /// not errors inside it.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                velrarenHelper VelrarenHelper = new velrarenHelper();
                Task.Factory.StartNew(() => VelrarenHelper.GetCookieCount()).ContinueWith((prev) =>
                {
                    Dashboard.ChromeCookieCount = prev.Result.GoogleChrome;
                    Dashboard.IECookieCount = prev.Result.InternetExplorer;
                    Dashboard.OperaCookieCount = prev.Result.Opera;
                    Dashboard.FirefoxCookieCount = prev.Result.MozillaFirefox;
                    Dashboard.EdgeCookieCount = prev.Result.MicrosoftEdge;

                    return prev.Result;
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_CookieWhitelistPopup => Window_Closing");
            }
        }

        /// <summary>
        /// Upper-cases only the first character: "example.com" becomes "Example.com". Null or empty
        /// input throws inside the try, is logged, and yields an empty string.
        /// </summary>
        public static string FirstCharToUpper(string input)
        {
            try
            {
                if (string.IsNullOrEmpty(input))
                { throw new ArgumentException("ARGH!"); }
                return input.First().ToString().ToUpper() + input.Substring(1);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_CookieWhitelistPopup => FirstCharToUpper");
                return string.Empty;
            }
        }

        /// <summary>
        /// Each line becomes both key and value, keeping its original casing. Dictionary.Add throws
        /// on a repeated line, for example two empty lines. In that case ItemsSource is never set
        /// and the error is logged.
        /// </summary>
        private void LoadTopWebsiteList()
        {
            try
            {
                var items = new Dictionary<string, object>();

                foreach (string b in topFiftySites.Contains("\r\n") ? topFiftySites.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToArray()
                    : topFiftySites.Contains("\n") ? topFiftySites.Split(new string[] { "\n" }, StringSplitOptions.None).ToArray()
                                        : topFiftySites.Split(new string[] { "\r" }, StringSplitOptions.None).ToArray())
                {
                    items.Add(b, b);
                }
                topSitesCombobox.ItemsSource = items;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_CookieWhitelistPopup => LoadTopWebsiteList");
            }
        }

        private void UpdateInitialTopWebsiteList()
        {
            try
            {
                // Each file line is lowercased and trimmed, and only the part before the first '|'
                // is kept: "example.com|x" gives "example.com". A missing file throws and is
                // logged, leaving the selection as it was.
                var tempCookieWhitelist = File.ReadAllLines(Constants.LocalAppDataFolder.LocalAppDataVelrarenPath + "\\VelrarenAntiTrackPremiumFiles" + "\\CookieWhitelist.txt")?.Select(s => s?.ToLower()?.Trim()?.Split('|')[0])?.ToList();
                var tempTopFiftySites = (topFiftySites.Contains("\r\n")) ? topFiftySites.Split(new[] { "\r\n" }, StringSplitOptions.None).ToList() : (topFiftySites.Contains("\n")) ? topFiftySites.Split(new[] { "\n" }, StringSplitOptions.None).ToList() : topFiftySites.Split(new[] { "\r" }, StringSplitOptions.None).ToList();

                tempCookieWhitelist = tempCookieWhitelist.ConvertAll(d => d.ToLower());
                // Lowercasing both sides makes the intersection case-insensitive.
                tempTopFiftySites = tempTopFiftySites.ConvertAll(d => d.ToLower());

                // Intersect returns distinct values in the order they appear in the whitelist
                // file.
                var intersectList = tempCookieWhitelist.Intersect(tempTopFiftySites).ToList();
                var items = new Dictionary<string, object>();
                // "All" is selected only when every top site is whitelisted. For example, 50 top
                // sites all present give an intersection of 50, and 50 <= 50 adds it.
                if (tempTopFiftySites.Count <= intersectList.Count)
                {
                    intersectList.Add(All);
                }
                foreach (string selectedWebsite in intersectList)
                {
                    // Selected keys are capitalized. For example, the whitelisted "example.com" is
                    // selected as "Example.com".
                    var tempSelectedSite = FirstCharToUpper(selectedWebsite);
                    items.Add(tempSelectedSite, tempSelectedSite);
                }
                topSitesCombobox.SelectedItems = items;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velraren_CookieWhitelistPopup => UpdateInitialTopWebsiteList");
            }
        }

        /// <summary>
        /// Creates the folder and an empty whitelist file when missing. The writer returned by
        /// CreateText is closed at once so the file is not left locked for the reads that follow.
        /// </summary>
        private void CheckForCookieWhitelistFile()
        {
            try
            {
                var _PrivacyPathFolder = Constants.LocalAppDataFolder.LocalAppDataVelrarenPath + "\\VelrarenAntiTrackPremiumFiles";
                var cookieWhitelistPath = _PrivacyPathFolder + "\\CookieWhitelist.txt";
                if (!Directory.Exists(_PrivacyPathFolder))
                {
                    Directory.CreateDirectory(_PrivacyPathFolder);
                }
                if (!File.Exists(cookieWhitelistPath))
                {
                    File.CreateText(cookieWhitelistPath).Close();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_CookieWhitelistPopup => CheckForCookieWhitelistFile");
            }
        }

        /// <summary>
        /// Rebuilds the list from the file, dropping null and empty lines and lowercasing the rest.
        /// The filtered array is then written back, so the file ends up normalized. Finally, the
        /// dashboard's privacy score is recalculated on a background task and set when it finishes.
        /// </summary>
        public void LoadInitialCookieWhitelist()
        {
            try
            {
                lstCookieWhitelist.Items.Clear();
                var cookieWhitelist = Dashboard.GetCookieWhitelistFromFile(Constants.LocalAppDataFolder.LocalAppDataVelrarenPath + "\\VelrarenAntiTrackPremiumFiles\\CookieWhitelist.txt").ToArray();
                
                cookieWhitelist = cookieWhitelist.Where(s => s != "" && s != null).Select(s => s.ToLowerInvariant()).ToArray();

                // The counter advances only for rows actually added, so Order runs 0..n-1 without
                // gaps. For example, ["a", "  ", "b"] gives a=0 and b=1. The whitespace-only line
                // is still written back to the file, since only null and empty lines were removed.
                int i = 0;
                foreach (var item in cookieWhitelist)
                {
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(item))
                        {
                            lstCookieWhitelist.Items.Add(new CookieWhitelist { Order = i, DisplayOrder = i.ToString(), SiteName = item });
                            i += 1;
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "Velraren_CookieWhitelistPopup => LoadInitialCookieWhitelist_Foreach");
                    }
                }
                File.WriteAllLines(Constants.LocalAppDataFolder.LocalAppDataVelrarenPath + "\\VelrarenAntiTrackPremiumFiles\\CookieWhitelist.txt", cookieWhitelist);
                Task.Factory.StartNew(() => velrarenHelper.GetPrivacyScore()).ContinueWith((prev) =>
                {
                    Dashboard.PrivacyScoreValue = Convert.ToString(prev.Result);
                    return prev.Result;
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_CookieWhitelistPopup => LoadInitialCookieWhitelist");
            }
        }

        /// <summary>
        /// Spanish gets 880 and Hungarian 820. Every other value, including any not listed, falls
        /// through to default and gets 792. The catch block falls back to 792 as well.
        /// </summary>
        private void UpdateContentWidthBasedOnLanguage(velrarenLanguages language)
        {
            try
            {
                switch (language)
                {
                    case velrarenLanguages.English:
                    case velrarenLanguages.Italian:
                    case velrarenLanguages.German:
                    case velrarenLanguages.Russian:
                    case velrarenLanguages.Finnish:
                    case velrarenLanguages.Chinese:
                    case velrarenLanguages.French:
                    case velrarenLanguages.Korean:
                    case velrarenLanguages.Norwegian:
                    case velrarenLanguages.Dutch:
                    case velrarenLanguages.Polish:
                    case velrarenLanguages.Danish:
                    case velrarenLanguages.Portuguese:
                    case velrarenLanguages.ChineseTraditional:
                    case velrarenLanguages.Turkish:
                    case velrarenLanguages.Swedish:
                    case velrarenLanguages.Slovak:
                    case velrarenLanguages.Japanese:
                    default:
                        ContentWidth = 792;
                        break;
                    case velrarenLanguages.Spanish:
                        ContentWidth = 880;
                        break;
                    case velrarenLanguages.Hungarian:
                        ContentWidth = 820;
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Velraren_CookieWhitelistPopup => UpdateContentWidthBasedOnLanguage");
                ContentWidth = 792;
            }
        }
    }
}
