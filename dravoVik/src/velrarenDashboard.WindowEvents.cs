/*
 * Handles the dashboard window's UI events: lazy loading of two report lists as the user scrolls,
 * clearing those reports after a confirmation, report links that switch tabs, tab changes that
 * reload each screen, and the start-up sequence in velraren_Loaded. Start-up runs a chain of gate
 * checks (blocked region, local path, registry, key service, licence). Each failure shows a modal
 * dialog and closes the app; otherwise start-up goes on to argument handling, licence status,
 * onboarding, update checks, timers and the first animation. IsApplicationLaunch is shared state:
 * velraren_Loaded clears it near its end, and the tab handler and the browser load-error handler
 * act differently while it is still true. Closing only hides the window, and power-mode changes
 * stop timers on suspend and resync them on resume.
 */
using velraren.SDK;
using velraren.SDK.Helper;
using velraren.SDK.Model;
using dravoVik.ModelHelper;
using dravoVik.Models;
using CefSharp;
using CefSharp.Wpf;
using static Ekc.KeyCheck;
using Hardcodet.Wpf.TaskbarNotification;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Helper = dravoVik.ModelHelper.Helper;

namespace dravoVik
{
    public partial class velrarenDashboard : Window, INotifyPropertyChanged
    {
        #region List items Event for Dashboard window
        /// <summary>
        /// Pages the tracking activity list. Once the user scrolls to 80% or more of the scrollable
        /// height, it re-reads up to 100000 tracking entries and appends the next six after those
        /// already in TrackingActivityReport, or however many remain.
        /// </summary>
        private void ListBoxTrackingActivityReport_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // Marks the event handled so the scroll does not bubble up to outer scroll
                // viewers.
                e.Handled = true;
                int entryToLoad = 6;
                // sv is the list's own ScrollViewer; its offsets drive the paging check below.
                ScrollViewer sv = e.OriginalSource as ScrollViewer;
                // Ignores horizontal-only scroll events and the top position, so returning to
                // offset zero never loads rows.
                if (e.VerticalChange != 0 && sv.VerticalOffset != 0)
                {
                    // Percentage of the way down. For example, offset 400 of scrollable height 500
                    // gives 80 and loads more, while 390 gives 78 and does nothing.
                    if (sv.VerticalOffset / sv.ScrollableHeight * 100 >= 80)
                    {
                        // A fresh BrowserFingerprinting is stored in the shared bfp field and the
                        // whole list is read again on each trigger.
                        bfp = new BrowserFingerprinting();
                        List<TrackingDetails> list = bfp.GetPotentialTrackingAttempts(100000);
                        // The null-conditional comparison is false when either collection is null,
                        // so nothing loads then. It is also false once every row is shown.
                        if (TrackingActivityReport?.Count < list?.Count)
                        {
                            // The rows already shown are the start of list, so their count is the
                            // index of the next row to append.
                            int itemsAdded = TrackingActivityReport.Count;
                            // Example with 20 entries and 10 shown: 10 remain, so six are added
                            // (indices 10-15). On the next trigger 16 are shown and 4 remain, so
                            // the else branch adds indices 16-19.
                            if ((list.Count - itemsAdded) >= entryToLoad)
                            {
                                for (int i = 0; i < entryToLoad; i++)
                                {
                                    TrackingActivityReport.Add(list[itemsAdded + i]);
                                }
                            }
                            else
                            {
                                var totalLoop = list.Count - itemsAdded;
                                for (int i = 0; i < totalLoop; i++)
                                {
                                    TrackingActivityReport.Add(list[itemsAdded + i]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ListBoxTrackingActivityReport_ScrollChanged");
            }
        }

        /// <summary>
        /// Pages the fingerprint-change report like the tracking list, but formats each row before
        /// display. It sets a status text that numbers today's changes, the avatar id and name, a
        /// description, an avatar key and a localized trackers-blocked phrase. Rows that fail the
        /// final check (AvatarId -1 or name "-999") are formatted but not added to
        /// FingurePrintChangesReport.
        /// </summary>
        private void ListBoxFingurePrintChangesReport_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                e.Handled = true;
                int entryToLoad = 6;
                ScrollViewer sv = e.OriginalSource as ScrollViewer;
                if (e.VerticalChange != 0 && sv.VerticalOffset != 0)
                {
                    if (sv.VerticalOffset / sv.ScrollableHeight * 100 >= 80)
                    {
                        bfp = new BrowserFingerprinting();
                        List<ObfuscationDetails> list = bfp.GetFingerprintChanges(100000);
                        // The next rows start after the last row shown, so rows skipped below for
                        // their avatar are not read again.
                        if (ListBoxFingurePrintChangesReport?.Items?.Count < list?.Count)
                        {
                            // FindIndex returns -1 when nothing is shown yet or the last shown Id
                            // is not in the list. In that case itemsAdded becomes 0 and paging
                            // starts from the first row.
                            int itemsAdded = list.FindIndex(c => c.Id == FingurePrintChangesReport?.LastOrDefault()?.Id) + 1;
                            // Counts the rows dated after today's midnight that lie at or beyond
                            // the start index. For example, 9 such rows with 6 already passed
                            // gives 3, so the first today-row formatted here is labelled 3 and the
                            // next 2.
                            int totalDGCountToday = list.Where(c => c.ObfuscatedDateTime > DateTime.Now.Date).Count() - itemsAdded;
                            // One Random instance serves the whole batch, so all adjective and
                            // noun picks in a batch come from one sequence.
                            Random r = new Random();
                            // Takes six rows when at least six remain, otherwise the remainder.
                            // Rows held back by the final check still count toward the six, so a
                            // batch can add fewer than six.
                            if ((list.Count - itemsAdded) >= entryToLoad)
                            {
                                for (int i = 0; i < entryToLoad; i++)
                                {
                                    ObfuscationDetails list1 = list[itemsAdded + i];
                                    // Today's rows get a numbered label that uses "nr." for
                                    // Swedish and Norwegian and "#" otherwise, such as
                                    // FingerprintChange text, "#3", then TodayLower text and a
                                    // period. Older rows get the plain FingerprintChanged text.
                                    // "Today" is decided by comparing short date strings in the
                                    // current culture.
                                    list1.ObfuscationStatus = (list[itemsAdded + i].ObfuscatedDateTime.ToShortDateString() == DateTime.Today.ToShortDateString()) ? list[i].ObfuscationStatus = string.Format("{0} {1}{2} {3}.", Convert.ToString(languageDictionary["FingerprintChange"]), ((AvLanguage == (int)velrarenLanguages.Swedish || AvLanguage == (int)velrarenLanguages.Norwegian) ? "nr." : "#"), totalDGCountToday--, Convert.ToString(languageDictionary["TodayLower"])) : Convert.ToString(languageDictionary["FingerprintChanged"]);
                                    // UpdateAvatarId receives the row Id, its current AvatarId and
                                    // the whole list. Its result sets the avatar resource key and,
                                    // when it is -1, keeps the row out of the report.
                                    list[itemsAdded + i].AvatarId = UpdateAvatarId(list[itemsAdded + i].Id, list[itemsAdded + i].AvatarId, list);
                                    // A "-999" name is replaced by a random "adjective noun" pair
                                    // from the AvatarConst arrays. The pair is then sent with the
                                    // row Id to bfp.UpdateTrackingentryForAvatarName.
                                    if (list[itemsAdded + i].AvatarName == "-999")
                                    {
                                        string anonymousName = PrivacyCore.Models.Constants.AvatarConst.AvatarAdjective[r.Next(PrivacyCore.Models.Constants.AvatarConst.AvatarAdjective.Length)] + " " + PrivacyCore.Models.Constants.AvatarConst.AvatarNoun[r.Next(PrivacyCore.Models.Constants.AvatarConst.AvatarNoun.Length)];
                                        list[itemsAdded + i].AvatarName = anonymousName;
                                        bfp.UpdateTrackingentryForAvatarName(list[itemsAdded + i].Id, anonymousName);
                                    }
                                    list[itemsAdded + i].Description = Convert.ToString(ModelHelper.Constants.Dictionary.LanguageDictionary["YourDeviceFingerprintHasANewDisguise"]);
                                    // The avatar key is "Avatar" plus the id; for example,
                                    // AvatarId 7 gives "Avatar7".
                                    list[itemsAdded + i].Avatar = "Avatar" + list[itemsAdded + i].AvatarId;
                                    int trackerCount;
                                    // TrackersLost is parsed back from its string form; if it does
                                    // not parse, trackerCount is 0.
                                    int.TryParse(list[itemsAdded + i].TrackersLost.ToString(), out trackerCount);
                                    // Negative counts stay bare numbers. A count of 0 or 1 uses
                                    // the singular Trackerblocked text and 2 or more uses the
                                    // plural; for example, 3 becomes "3" followed by the
                                    // Trackersblocked text.
                                    list[itemsAdded + i].TrackersLost = trackerCount < 0 ? trackerCount.ToString() : trackerCount <= 1 ? string.Format("{0} {1}", trackerCount, ModelHelper.Constants.Dictionary.LanguageDictionary["Trackerblocked"]) : string.Format("{0} {1}", trackerCount, ModelHelper.Constants.Dictionary.LanguageDictionary["Trackersblocked"]);
                                    if (list[itemsAdded + i].AvatarId != -1 && list[itemsAdded + i].AvatarName != "-999")
                                        FingurePrintChangesReport?.Add(list[itemsAdded + i]);
                                }
                            }
                            else
                            {
                                // Fewer than six rows remain, so each remaining row is formatted
                                // exactly as in the branch above.
                                var totalLoop = list.Count - itemsAdded;
                                for (int i = 0; i < totalLoop; i++)
                                {
                                    ObfuscationDetails list1 = list[itemsAdded + i];
                                    list1.ObfuscationStatus = (list[itemsAdded + i].ObfuscatedDateTime.ToShortDateString() == DateTime.Today.ToShortDateString()) ? list[i].ObfuscationStatus = string.Format("{0} {1}{2} {3}.", Convert.ToString(languageDictionary["FingerprintChange"]), ((AvLanguage == (int)velrarenLanguages.Swedish || AvLanguage == (int)velrarenLanguages.Norwegian) ? "nr." : "#"), totalDGCountToday--, Convert.ToString(languageDictionary["TodayLower"])) : Convert.ToString(languageDictionary["FingerprintChanged"]);
                                    list[itemsAdded + i].AvatarId = UpdateAvatarId(list[itemsAdded + i].Id, list[itemsAdded + i].AvatarId, list);
                                    if (list[itemsAdded + i].AvatarName == "-999")
                                    {
                                        string anonymousName = PrivacyCore.Models.Constants.AvatarConst.AvatarAdjective[r.Next(PrivacyCore.Models.Constants.AvatarConst.AvatarAdjective.Length)] + " " + PrivacyCore.Models.Constants.AvatarConst.AvatarNoun[r.Next(PrivacyCore.Models.Constants.AvatarConst.AvatarNoun.Length)];
                                        list[itemsAdded + i].AvatarName = anonymousName;
                                        bfp.UpdateTrackingentryForAvatarName(list[itemsAdded + i].Id, anonymousName);
                                    }
                                    list[itemsAdded + i].Description = Convert.ToString(ModelHelper.Constants.Dictionary.LanguageDictionary["YourDeviceFingerprintHasANewDisguise"]);
                                    list[itemsAdded + i].Avatar = "Avatar" + list[itemsAdded + i].AvatarId;
                                    int trackerCount;
                                    int.TryParse(list[itemsAdded + i].TrackersLost.ToString(), out trackerCount);
                                    list[itemsAdded + i].TrackersLost = trackerCount < 0 ? trackerCount.ToString() : trackerCount <= 1 ? string.Format("{0} {1}", trackerCount, ModelHelper.Constants.Dictionary.LanguageDictionary["Trackerblocked"]) : string.Format("{0} {1}", trackerCount, ModelHelper.Constants.Dictionary.LanguageDictionary["Trackersblocked"]);
                                    if (list[itemsAdded + i].AvatarId != -1 && list[itemsAdded + i].AvatarName != "-999")
                                        FingurePrintChangesReport?.Add(list[itemsAdded + i]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => ListBoxFingurePrintChangesReport_ScrollChanged");
            }
        }

        /// <summary>
        /// Asks for confirmation in a modal alert. Only a true dialog result deletes the stored
        /// tracking entries and empties the shown list. An analytics event is sent on the click and
        /// again on confirmation.
        /// </summary>
        private void btnClearTrackingActivity_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                gaHelper.EventActionCallout(ModelHelper.Constants.GAConfig.Screenview.Reports_TrackingActivity, ModelHelper.Constants.GAConfig.EventCategory.Reports, ModelHelper.Constants.GAConfig.EventAction.ClearTrackingActivity, ModelHelper.Constants.GAConfig.EventLabel.Click, string.Empty, GetGACDParameters("", ""));
                velraren_AlertPopup ap = new velraren_AlertPopup(this, Convert.ToString(languageDictionary["ClearTrackingActivity"]), Convert.ToString(languageDictionary["AreYouSureYouWantToClearTrackingActivity"]), true);
                ap.Owner = this;
                bool? result = ap.ShowDialog();
                if (result != null && result.Value)
                {
                    gaHelper.EventActionCallout(ModelHelper.Constants.GAConfig.Screenview.Reports_TrackingActivity, ModelHelper.Constants.GAConfig.EventCategory.Reports, ModelHelper.Constants.GAConfig.EventAction.ClearTrackingActivity, ModelHelper.Constants.GAConfig.EventLabel.Done, string.Empty, GetGACDParameters("", ""));
                    // The wait cursor covers the delete, which runs synchronously on the UI
                    // thread.
                    btnClearTrackingActivity.Cursor = Cursors.Wait;
                    velrarenEntriesHelper.DeleteTracking();
                    // Once the collection is cleared, later scroll paging starts again from
                    // whatever the store then holds.
                    TrackingActivityReport?.Clear();
                    btnClearTrackingActivity.Cursor = Cursors.Hand;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => btnClearTrackingActivity_Click");
            }
        }

        /// <summary>
        /// Uses the same confirm-then-clear flow for the fingerprint change history: it deletes
        /// through DeleteDG and empties FingurePrintChangesReport.
        /// </summary>
        private void btnClearFingerprintChanges_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                gaHelper.EventActionCallout(ModelHelper.Constants.GAConfig.Screenview.Reports_TrackingActivity, ModelHelper.Constants.GAConfig.EventCategory.Reports, ModelHelper.Constants.GAConfig.EventAction.ClearFPChangeHistoryActivity, ModelHelper.Constants.GAConfig.EventLabel.Click, string.Empty, GetGACDParameters("", ""));
                velraren_AlertPopup ap = new velraren_AlertPopup(this, Convert.ToString(languageDictionary["ClearFingerprintChanges"]), Convert.ToString(languageDictionary["AreYouSureYouWantToClearFingerprintData"]), true);
                ap.Owner = this;
                bool? result = ap.ShowDialog();
                if (result != null && result.Value)
                {
                    gaHelper.EventActionCallout(ModelHelper.Constants.GAConfig.Screenview.Reports_TrackingActivity, ModelHelper.Constants.GAConfig.EventCategory.Reports, ModelHelper.Constants.GAConfig.EventAction.ClearFPChangeHistoryActivity, ModelHelper.Constants.GAConfig.EventLabel.Done, string.Empty, GetGACDParameters("", ""));
                    btnClearFingerprintChanges.Cursor = Cursors.Wait;
                    velrarenEntriesHelper.DeleteDG();
                    FingurePrintChangesReport?.Clear();
                    btnClearFingerprintChanges.Cursor = Cursors.Hand;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "btnClearFingerprintChanges_Click");
            }
        }
        /// <summary>
        /// Report links only select the matching tab. TrackOFF_TabControl_SelectionChanged then
        /// does the loading for that tab.
        /// </summary>
        private void lnkRptPrvScBrowserProtection_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                tabItmBrowsers.IsSelected = true;
            }
            catch (System.Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => lnkRptPrvScBrowserProtection_Click");
            }
        }

        /// <summary>
        /// Shares the Browsers tab target with the browser protection link.
        /// </summary>
        private void lnkRptPrvScUnprotectedProtection_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                tabItmBrowsers.IsSelected = true;
            }
            catch (System.Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => lnkRptPrvScUnprotectedProtection_Click");
            }
        }
        /// <summary>
        /// The cookie scheduler link and the whitelist link both open the cookie removal tab.
        /// </summary>
        private void lnkRptPrvScCookieClearScheduler_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                tabItmCookieRemoval.IsSelected = true;
            }
            catch (System.Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => lnkRptPrvScCookieClearScheduler_Click");
            }
        }
        private void lnkRptPrvScCookieWhitelistEntries_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                tabItmCookieRemoval.IsSelected = true;
            }
            catch (System.Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => lnkRptPrvScCookieWhitelistEntries_Click");
            }
        }

        /// <summary>
        /// Opens the system privacy tab, whose selection only sets the screen name and logs a
        /// screen view.
        /// </summary>
        private void lnkRptPrvScSystemPrivacy_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                tabItmOSPrivacy.IsSelected = true;
            }
            catch (System.Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => lnkRptPrvScSystemPrivacy_Click");
            }
        }
        #endregion

        /// <summary>
        /// Lets the window be dragged by pressing the left button on any area that does not handle
        /// the button itself. DragMove throws if the left button is not down, and the catch logs
        /// that.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => Window_MouseLeftButtonDown");
            }
        }

        /// <summary>
        /// WPF reports Alt and Alt-modified keys, and F10, as Key.System. Marking them handled
        /// keeps them from reaching the window's default handling.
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
                Helper.WriteLogEntries(ex, "velrarenDashboard => Window_KeyDown");
            }
        }

        /// <summary>
        /// Reloads the screen for the newly selected tab. It does so only when the registry and
        /// local path checks passed and the event came from the tab control itself; the
        /// OriginalSource test ignores selection events bubbling up from inner lists or combo
        /// boxes.
        /// </summary>
        private void TrackOFF_TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handled is set before the try so the event never bubbles further, even if loading
            // fails.
            e.Handled = true;
            try
            {
                if (IsRegistryKeyExists && isTempTrackOFFPathGet && e.OriginalSource == TrackOFF_TabControl)
                {
                    if (tabItmDashboard.IsSelected)
                    {
                        PrivacyScoreStartValue = "0";
                        CurrentScreenName = "dashboard";
                        // Tracking entries are read on every visit to the dashboard, including the
                        // one during start-up.
                        ReadTrackingEntries();
                        // During start-up velraren_Loaded does the dashboard work, so the screen
                        // view event and full reload are skipped here.
                        if (!IsApplicationLaunch)
                        {
                            gaHelper.ScreenviewCallout(ModelHelper.Constants.GAConfig.Screenview.Dashboard, GetGACDParameters("", ""));
                            LoadDashboardDetails(false);
                        }
                    }
                    else if (tabItmBrowsers.IsSelected)
                    {
                        CurrentScreenName = "browsers";
                        gaHelper.ScreenviewCallout(ModelHelper.Constants.GAConfig.Screenview.Browsers, GetGACDParameters("", ""));
                        LoadBrowsersTabDetails(false);
                    }
                    else if (tabItmCookieRemoval.IsSelected)
                    {
                        CurrentScreenName = "my tracks";
                        gaHelper.ScreenviewCallout(ModelHelper.Constants.GAConfig.Screenview.MyTracks, GetGACDParameters("", ""));
                        LoadCookieRemovalDetails();
                    }
                    else if (tabItmReport.IsSelected)
                    {
                        // The taskbar icon's request to show the report tab is used only once. The
                        // flag is cleared before the popup opens, so later visits to the tab do
                        // not reopen it.
                        if (TaskbarIcon.IsReportTabSelected)
                        {
                            TaskbarIcon.IsReportTabSelected = false;
                            OpenPopUpWindow();
                        }
                        CurrentScreenName = "reports";
                        // Unlike the other tabs, this one sends no screen view event.
                        LoadReportDetails();
                    }
                    else if (tabItmOSPrivacy.IsSelected)
                    {
                        CurrentScreenName = "systemprivacy";
                        gaHelper.ScreenviewCallout(ModelHelper.Constants.GAConfig.Screenview.SystemPrivacy, GetGACDParameters("", ""));
                    }
                }
            }
            catch (System.Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => TrackOFF_TabControl_SelectionChanged");
            }
        }

        /// <summary>
        /// Cancels the close so the window only hides and the application keeps running. The state
        /// is set to Normal so that a later Show does not come back minimized or maximized.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                e.Cancel = true;
                this.WindowState = System.Windows.WindowState.Normal;
                this.Hide();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => MainWindow_Closing");
            }
        }
        #region Load Event for Dashboard window

        /// <summary>
        /// Runs the start-up sequence once the window has loaded. The gate checks come first, in
        /// order: blocked region, local path, registry, key service and licence. Each failure shows
        /// a modal dialog, calls CloseTrackOFF(false) and returns. After the gates it dispatches
        /// command arguments, checks licence status, may show the welcome screen, starts update
        /// checks and timers, clears IsApplicationLaunch, and hides the window if it should start
        /// minimized.
        /// </summary>
        private void velraren_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                #region Embargoed Country Check
                if (IsToBlockApplication)
                {
                    velraren_EmbargoedCountryPopup embargodCountryNotification = new velraren_EmbargoedCountryPopup(this);
                    embargodCountryNotification.Owner = this;
                    // ShowInTaskbar is turned on before each blocking dialog so the app appears in
                    // the taskbar while the dialog is open.
                    this.ShowInTaskbar = true;
                    embargodCountryNotification.ShowDialog();
                    CloseTrackOFF(false);
                    return;
                }
                #endregion

                #region Registry and Local Folder Path Check
                if (!isTempTrackOFFPathGet)
                {
                    velraren_Notifications applicationLocalPathMissing = new velraren_Notifications(this, Convert.ToString(languageDictionary["Error"]), Convert.ToString(languageDictionary["NotAbleToDetectLOCALFilePathPleaseContactToSupport"]), NotificationsType.Error, true);
                    applicationLocalPathMissing.Owner = this;
                    this.ShowInTaskbar = true;
                    applicationLocalPathMissing.ShowDialog();
                    CloseTrackOFF(false);
                    return;
                }
                if (!IsRegistryKeyExists)
                {
                    velraren_Notifications applicationRegistryMissing = new velraren_Notifications(this, Convert.ToString(languageDictionary["Error"]), Convert.ToString(languageDictionary["NotAbleToDetectRegistryPleaseContactToSupport"]), NotificationsType.Error, true);
                    applicationRegistryMissing.Owner = this;
                    this.ShowInTaskbar = true;
                    applicationRegistryMissing.ShowDialog();
                    CloseTrackOFF(false);
                    return;
                }
                // This is set only after both the path check and the registry check pass.
                ModelHelper.Constants.LocalAppDataFolder.LocalAppDataPath = velrarenHelper.GetLocalAppDataPath();
                #endregion

                #region Restart Application - KeySrv Issue
                // A key service failure is tolerated when AlphaHelper.AlphaMigrated is true.
                // Otherwise the user is told to restart and the app closes.
                if (!(IsOpenKeySrvSuccess || AlphaHelper.AlphaMigrated))
                {
                    velraren_Notifications applicationNotOpenKeySrv = new velraren_Notifications(this, Convert.ToString(languageDictionary["Error"]), Convert.ToString(languageDictionary["TrackOFFNeedsToRestart"]), NotificationsType.Error, true);
                    applicationNotOpenKeySrv.Owner = this;
                    this.ShowInTaskbar = true;
                    applicationNotOpenKeySrv.ShowDialog();
                    CloseTrackOFF(false);
                    return;
                }
                #endregion

                #region Restart Application/Remake Key - KeyCheck Issue
                if (!(IsLicInitSuccess || AlphaHelper.AlphaMigrated))
                {
                    // Only a KeyString error offers to remake the key. A true result runs
                    // Kc.RemakeLicense and start-up continues, while any other result closes the
                    // app. Any other error type shows a restart notice and closes the app.
                    if (Kc.ErrType == TErrType.KeyString)
                    {
                        velraren_AlertPopup applicationNotLicInitSuccess = new velraren_AlertPopup(this, Convert.ToString(languageDictionary["Error"]), Convert.ToString(languageDictionary["DoYouWantToRemakeTheKey"]) + "?", true);
                        applicationNotLicInitSuccess.Owner = this;
                        this.ShowInTaskbar = true;
                        bool? alertResult = applicationNotLicInitSuccess.ShowDialog();
                        if (alertResult == true)
                        {
                            Kc.RemakeLicense();
                        }
                        else
                        {
                            CloseTrackOFF(false);
                            return;
                        }
                    }
                    else
                    {
                        velraren_Notifications applicationNotLicInitSuccess = new velraren_Notifications(this, Convert.ToString(languageDictionary["RestartRequired"]), Convert.ToString(languageDictionary["TrackOFFNeedsToRestart"]), NotificationsType.Error, true);
                        applicationNotLicInitSuccess.Owner = this;
                        this.ShowInTaskbar = true;
                        applicationNotLicInitSuccess.ShowDialog();
                        CloseTrackOFF(false);
                        return;
                    }
                }
                #endregion

                // Any sub program calling for TBT free version it need to be passed as "-action=destination -destination=systemprivacy"
                List<string> finalArgs = new List<string>();
                // Collects the process arguments, then adds the configured command argument string
                // only when it is exactly the system privacy destination command.
                finalArgs.AddRange(((velraren.App)Application.Current).Args);
                string com = configKeyHelper.GetAppValue(ModelHelper.Constants.ConfigKey.CommandArgs);
                string[] args1 = com.Split(' ');
                if (com.Trim() == "-action=destination -destination=systemprivacy")
                {
                    finalArgs.AddRange(args1);
                }
                bool isNotParamForVelrarenLaunch = true;
                // isNotParamForVelrarenLaunch stays true unless an argument is -action=taskbar,
                // -action=systray or -action=destination, compared after trimming and
                // lower-casing. Launches with such an argument are not hidden at the end, even
                // when start-minimized is set.
                foreach (string arg1 in finalArgs)
                {
                    if (arg1.Trim().ToLower().Equals("-action=taskbar") || arg1.Trim().ToLower().Equals("-action=systray") || arg1.Trim().ToLower().Equals("-action=destination"))
                    {
                        isNotParamForVelrarenLaunch = false;
                        break;
                    }
                }

                // Argument handling runs on a thread-pool task, so it can overlap the remaining
                // start-up steps.
                Task.Factory.StartNew(() => ExecuteCommandArguments(finalArgs.ToArray()));

                RegistryKey hkcu = RegistryHelper.InitializeUserRegistry();

                #region Product Title
                if (!AlphaHelper.AlphaMigrated)
                {
                    Task.Factory.StartNew(() =>
                    {
                        // On non-migrated installs the product title is computed on a background
                        // task from the stored activation key, or cleared when no key is stored.
                        // Migrated installs skip this and only create the IPM helper.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(hkcu.GetValue(ModelHelper.Constants.ConfigKey.ActivationKey))))
                            ProductTitle = velrarenHelper.UpdateValidProductTitleStatus(Kc, Aa, Convert.ToString(hkcu.GetValue(ModelHelper.Constants.ConfigKey.ActivationKey)), VelrarenVersion);
                        else
                            ProductTitle = string.Empty;
                        // Each site in this method that creates ipmHelper checks for null first,
                        // so an existing helper is reused.
                        if (ipmHelper == null)
                        {
                            ipmHelper = new IPMHelper(this);
                        }
                    });
                }
                else
                {
                    if (ipmHelper == null)
                    {
                        ipmHelper = new IPMHelper(this);
                    }
                }
                #endregion

                #region Check License for Cloud APP - Alert/Error

                Ekasrv.Server.GetProductStatusRes aregRes = null;

                // A failing status query is logged and leaves aregRes null. The checks below then
                // rely on the local AlphaHelper checks and Aa.ErrCode.
                try
                {
                    aregRes = Aa.GetProductStatus(Convert.ToString(hkcu.GetValue(ModelHelper.Constants.ConfigKey.ActivationKey)));
                }
                catch (Exception ex)
                {
                    Helper.WriteLogEntries(ex, "velrarenDashboard => velraren_Loaded => GetProductStatus");
                }

                // agre is true when the paid period is over or either source reports error code
                // 121; aLREnab uses the licence-expired check with the same code. For example, an
                // aregRes.ErrorCode of 121 makes both true whatever the local checks say.
                bool agre = AlphaHelper.PaidExpired() || Aa?.ErrCode == 121 || aregRes?.ErrorCode == 121;

                bool aLREnab = AlphaHelper.IsLicenseExpired() || Aa?.ErrCode == 121 || aregRes?.ErrorCode == 121;

                // The disabled-account dialog is shown only for versions other than Basic and
                // FreeUnlimited. A true result opens re-activation. If that succeeds on Windows 10
                // and the version is now Basic, ResetOnLicenseExpire is set to "false" and the
                // initial privacy screen loads.
                if (agre && VelrarenVersion != ModelHelper.EnumHelper.velrarenVersion.Basic && VelrarenVersion != ModelHelper.EnumHelper.velrarenVersion.FreeUnlimited)
                {
                    velrarenHelper.GAEventForActivation(ModelHelper.Constants.GAConfig.EventAction.ActivationFailure, ModelHelper.Constants.GAConfig.EventValue.AccountDisabled, ModelHelper.Constants.GAConfig.EventValue.AccountDisabledInt);
                    Velraren_ActivationDisabledAlert activationNotificationPopAlert = new Velraren_ActivationDisabledAlert(this, Convert.ToString(languageDictionary["Error"]), Convert.ToString(languageDictionary["YourAccountIsDisabled"]));
                    activationNotificationPopAlert.Owner = this;
                    this.ShowInTaskbar = true;
                    bool? result = activationNotificationPopAlert.ShowDialog();
                    if (result == true)
                    {
                        try
                        {
                            gaHelper.ScreenviewCallout(ModelHelper.Constants.GAConfig.Screenview.ReActivatePopup, GetGACDParameters("", ""));
                            result = new velraren_ReActivate(this).ShowDialog();
                            if (result == true && VelrarenVersion == ModelHelper.EnumHelper.velrarenVersion.Basic && IsWindowsTen)
                            {
                                configKeyHelper.Update(ModelHelper.Constants.ConfigKey.ResetOnLicenseExpire, "false");
                                LoadInitialPrivacyScreen();
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception while re-activating closes the app, whereas declining
                            // either dialog lets start-up continue.
                            Helper.WriteLogEntries(ex, "velrarenDashboard => velraren_Loaded => velraren_ReActivate Pop-up-ShowDialog.");
                            CloseTrackOFF(false);
                            return;
                        }
                    }
                }
                #endregion

                #region Later - OnBoarding

                RegistryKey reguninstallVelrarenTimeVersionPath = Registry.CurrentUser.OpenSubKey(ModelHelper.Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);

                // The welcome screen shows in four cases. First, when the app is unlicensed.
                // Second, when the how-to is unseen and the account is not disabled. Third, when a
                // migrated, still-licensed version other than Basic or FreeUnlimited has no
                // freemium. Fourth, when freemium is available with attended trials on
                // FreeLimited.
                if (VelrarenVersion == ModelHelper.EnumHelper.velrarenVersion.Unlicensed
                    || (!HasSeenHowTo && !agre)
                    || (!IsFreemiumAvailable && VelrarenVersion != ModelHelper.EnumHelper.velrarenVersion.Basic && VelrarenVersion != ModelHelper.EnumHelper.velrarenVersion.FreeUnlimited && !aLREnab && AlphaHelper.AlphaMigrated) || (IsFreemiumAvailable && AlphaHelper.GetAttendedTrialAvailable().Count > 0 && VelrarenVersion == ModelHelper.EnumHelper.velrarenVersion.FreeLimited))
                {
                    notifyIcon.Visibility = Visibility.Visible;
                    ShowWelcomeScreen();
                }
                #endregion

                #region Update Nofications
                // The certificate check for the updates URL runs in the background. Only a true
                // result makes the continuation invoke Uc.OpenUpdateSrv through CustDispatcher,
                // with UpdateResultProc as the callback.
                Task.Factory.StartNew(() => velrarenHelper.IsUpdatesUrlHasCertificateValid()).ContinueWith(p =>
                {
                    if (p.Result)
                    {
                        CustDispatcher.Invoke(new Action(() => Uc.OpenUpdateSrv(UpdateResultProc))); // => Update Notifications                        
                    }
                });
                #endregion

                #region Update TB Product Version in Registry
                // Logs an update timer event with Uc.VersionStr as a custom parameter before
                // MSIInfoCheck runs.
                gaHelper.EventActionCallout(ModelHelper.Constants.GAConfig.Screenview.Settings, ModelHelper.Constants.GAConfig.EventCategory.System, ModelHelper.Constants.GAConfig.EventAction.Updates, ModelHelper.Constants.GAConfig.EventLabel.Timer, string.Empty, GetGACDParameters(string.Empty, Uc.VersionStr));
                MSIInfoCheck();
                #endregion

                #region Timers - Tracking Activity & NetFilter
                // Both background timers start here, after the licence and onboarding steps.
                StratTrackingTimer();
                StratNetFilterTimer();
                #endregion

                // Purge History
                velrarenHelper.ClearOldTrackOFFEntires();

                // Update - OtherSetting Details
                LoadSettingPopupDetails();

                // Finish the start-up
                IsApplicationLaunch = false;

                // consider the obfuscating level of subscription user
                var dic = new Dictionary<string, string>();
                // The three keys start with empty values, and GetAppConfingItemValues fills them
                // through the ref parameter.
                dic.Add(ModelHelper.Constants.ConfigKey.GlobalFGChangesCH, "");
                dic.Add(ModelHelper.Constants.ConfigKey.GlobalFGChangesFF, "");
                dic.Add(ModelHelper.Constants.ConfigKey.GlobalFGChangesOPERA, "");
                configKeyHelper.GetAppConfingItemValues(ref dic);

                // Waits about one second on a pool thread, then starts the privacy_score_increase
                // storyboard on the UI thread through the captured synchronization context. If the
                // indicator is null, the start is skipped.
                Task.Factory.StartNew(() => Thread.Sleep(1000)).ContinueWith(prev =>
                    {
                        var privacyScoreActiveStoryBoard = this.privacyActivationIndicator?.FindResource("privacy_score_increase") as Storyboard;
                        privacyScoreActiveStoryBoard?.Begin(this.privacyActivationIndicator, true);
                    }, TaskScheduler.FromCurrentSynchronizationContext());

                if (ipmHelper == null)
                {
                    ipmHelper = new IPMHelper(this);
                }
                // At start-up SyncIPMTimer is called without arguments; after resume it is called
                // with true.
                ipmHelper.SyncIPMTimer();

                // Load with the avatars at start-up
                LoadElem234Content();

                // A dashboard screen view is logged only when the app is not starting minimized.
                if (!IsMinimizedAtStart)
                {
                    gaHelper.ScreenviewCallout(ModelHelper.Constants.GAConfig.Screenview.Dashboard, GetGACDParameters(string.Empty, string.Empty));
                }

                // The tray icon is made visible both here and in the catch, so it stays reachable
                // even if start-up throws.
                notifyIcon.Visibility = Visibility.Visible;
                // to minimize every system restart.
                if ((IsMinimizedAtStart || IsApplicationParamToMinimizeAtBoot) && isNotParamForVelrarenLaunch)
                {
                    this.ShowInTaskbar = false;
                    // Setting Normal before Hide matches MainWindow_Closing, so showing the window
                    // later restores it in its normal state.
                    this.WindowState = System.Windows.WindowState.Normal;
                    this.Hide();
                }
            }
            catch (Exception ex)
            {
                notifyIcon.Visibility = Visibility.Visible;
                Helper.WriteLogEntries(ex, "velrarenDashboard => velraren_Loaded");
            }
        }

        /// <summary>
        /// Retries a failed CEF page load after two seconds. After start-up, a null browser or an
        /// ERR_ABORTED error is ignored. During start-up every error, aborted ones included,
        /// schedules a reload.
        /// </summary>
        private void CefBrowser_LoadError(object sender, LoadErrorEventArgs e)
        {
            try
            {
                // CefSharp raises LoadError off the WPF UI thread, so the checks and the reload
                // are marshalled through CustDispatcher.
                CustDispatcher.Invoke(new Action(() =>
                {
                    ChromiumWebBrowser browser = (ChromiumWebBrowser)sender;
                    if ((browser == null || e.ErrorText == "ERR_ABORTED") && !this.IsApplicationLaunch)
                    {
                        return;
                    }
                    else
                    {
                        // The two-second wait runs on a pool thread and the reload is invoked back
                        // on the dispatcher, so the UI thread is not blocked while waiting.
                        Task.Factory.StartNew(() => Thread.Sleep(2000)).ContinueWith((t) =>
                        {
                            CustDispatcher.Invoke(() => browser.Reload());
                        });
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => CefBrowser_LoadError");
            }
        }

        /// <summary>
        /// Reacts to power mode changes. On suspend it stops the privacy notification timer and the
        /// in-app engagement timer (Windows 10 only) as well as the IPM timer. On resume it
        /// rechecks licence updates, resyncs the IPM timer with true and, on Windows 10, resyncs
        /// the two timers it stopped.
        /// </summary>
        private void SystemModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            try
            {
                if (e.Mode == PowerModes.Suspend)
                {
                    if (IsWindowsTen)
                    {
                        // The null-conditional with ?? false treats a missing timer as not
                        // running.
                        if (dtPrivacyChangeNotification?.IsEnabled ?? false)
                        {
                            dtPrivacyChangeNotification.Stop();
                        }

                        if (dtSpInAppEngagementIpmTimer.IsEnabled)
                        {
                            dtSpInAppEngagementIpmTimer.Stop();
                        }
                    }

                    if (ipmHelper.ipmTimer?.IsEnabled ?? false)
                    {
                        ipmHelper.ipmTimer.Stop();
                    }
                }

                if (e.Mode == PowerModes.Resume)
                {
                    // The licence update check runs before any timer is restarted.
                    CheckForLicenseUpdates(false);
                    // The helper is recreated if it is missing, so the resync below always has an
                    // instance.
                    if (ipmHelper == null)
                    {
                        ipmHelper = new IPMHelper(this);
                    }
                    ipmHelper.SyncIPMTimer(true);

                    if (IsWindowsTen)
                    {
                        SyncSystemPrivacyTimer();
                        SyncSpInAppEngagementIpmTimer();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenDashboard => SystemModeChanged");
            }
        }
        #endregion
    }
}
