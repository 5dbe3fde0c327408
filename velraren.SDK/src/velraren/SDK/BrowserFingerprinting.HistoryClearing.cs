/*
 * Deletes stored browser data for Edge, Chrome, Opera and Firefox, chosen by a list of attribute
 * flags, and loads randomly picked fonts. Each Clear*History method works out its base folders
 * once and then loops over the attributes. A switch runs one case per attribute, which deletes
 * folders and files through DeleteFolderAndFile or through the cookie and database helpers, and
 * each case is logged and skipped on failure so the rest still run. After the loop, a
 * cookie-related request increments a TotalCookieClears counter under HKCU, and every cookie case
 * stamps CookiesLastCleared through ConfigKeyHelper. InstallFonts calls FontsRestoreToDefault,
 * registers distinct random .ttf files with gdi32, and saves their names as a comma list in
 * FontList.
 */
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using static dravoVik.ModelHelper.Constants;
using velraren.ModelHelper;
using System.Globalization;
using System.Data;

namespace velraren.SDK
{
    /// <summary>
    /// This class will help AntiTrack to clear history and cookies based on the attributes
    /// </summary>
    public partial class BrowserFingerprinting : IBrowserFingerprinting
    {
        #region Edge Browser

        /// <summary>
        /// This function will attempt to cleanup Microsft Edge's history for the user's selected attributes.
        /// </summary>
        /// <param name="Attributes">List of attributes to clear history for</param>
        private void ClearEdgeHistory(List<velraren.SDK.Model.BrowserAttribute> Attributes)
        {
            // Failures inside the attribute loop and the counter block are caught further down, so
            // only the remaining errors reach the outer catch. One example is a null Attributes
            // list at the foreach. Those errors are logged and rethrown to the caller.
            try
            {
                // The helper's path is used only by the TemporaryInternetFiles case for the Recent
                // folder. Every other Edge path starts from the raw LocalAppData variable on the
                // next line.
                string strWindowsPath = Helper.Helper.GetLocalAppDataPath();
                // If the variable is unset, GetEnvironmentVariable returns null. The
                // concatenations below then start at "\\Packages\\...", and Directory.GetParent in
                // the Silverlight case throws, which that case's catch logs.
                string _strWindowsPath = System.Environment.GetEnvironmentVariable("LocalAppData");
                string _appPath = System.Environment.GetEnvironmentVariable("appdata");
                // Every Edge-specific path below is appended to this package folder under
                // LocalAppData.
                string edgePath = _strWindowsPath + "\\Packages\\Microsoft.MicrosoftEdge_8wekyb3d8bbwe";
                string sPath = string.Empty;
                // AddressBarHistory, WebsiteHistory and Autocomplete share one case, and this flag
                // makes its deletions and its rundll32 call run at most once per call. For
                // example, a list holding AddressBarHistory and Autocomplete runs the block for
                // the first entry and skips it for the second.
                bool bHistoryCache = false;

                // Used only to record CookiesLastCleared in the HTTPCookies case.
                ConfigKeyHelper obj = new ConfigKeyHelper();

                // Cases run in list order. A duplicate entry runs its case again, except for the
                // history case held back by bHistoryCache.
                foreach (velraren.SDK.Model.BrowserAttribute attrToClear in Attributes)
                {
                    // A failure such as an unreadable folder or a process that cannot start is
                    // logged by the catch below, and the loop moves on to the next attribute.
                    try
                    {
                        switch (attrToClear)
                        {

                            case velraren.SDK.Model.BrowserAttribute.AddressBarHistory:
                            case velraren.SDK.Model.BrowserAttribute.WebsiteHistory:
                            case velraren.SDK.Model.BrowserAttribute.Autocomplete:
                                #region code
                                if (!bHistoryCache)
                                {
                                    // The user's History special folder is cleared first, before
                                    // the Internet Options routine runs.
                                    DeleteFolderAndFile(System.Environment.GetFolderPath(System.Environment.SpecialFolder.History), true);
                                    // Runs the Internet Options clear-tracks entry point through
                                    // rundll32. WaitForExit blocks this thread until it finishes,
                                    // so the folder deletions after it start only once it is done.
                                    Process.Start("rundll32.exe", "InetCpl.cpl,ClearMyTracksByProcess –s –v –qn").WaitForExit();
                                    sPath = _strWindowsPath + "\\Microsoft\\WebsiteCache";
                                    DeleteFolderAndFile(sPath, true);
                                    sPath = _strWindowsPath + "\\Microsoft\\Windows\\History\\history.ie5";
                                    DeleteFolderAndFile(sPath, true);

                                    // The rest of this block removes Edge's IndexedDB, recovery,
                                    // image store, DOM storage and history folders. It covers both
                                    // the "#!001" and "#!002" sub-containers and the base AC
                                    // folder.
                                    sPath = edgePath + "\\AppData\\User\\Default\\Indexed DB\\";
                                    DeleteFolderAndFile(sPath, true);
                                    sPath = edgePath + "\\AC\\MicrosoftEdge\\User\\Default\\Recovery\\Active";
                                    DeleteFolderAndFile(sPath, true);

                                    sPath = edgePath + "\\AC\\MicrosoftEdge\\User\\Default\\ImageStore";
                                    DeleteFolderAndFile(sPath, true);
                                    sPath = edgePath + "\\AC\\#!001\\MicrosoftEdge\\User\\Default\\DOMStore";
                                    DeleteFolderAndFile(sPath, true);
                                    sPath = edgePath + "\\AC\\#!002\\MicrosoftEdge\\User\\Default\\DOMStore";
                                    DeleteFolderAndFile(sPath, true);
                                    sPath = edgePath + "\\AC\\#!001\\MicrosoftEdge\\History";
                                    DeleteFolderAndFile(sPath, true);
                                    sPath = edgePath + "\\AC\\#!002\\MicrosoftEdge\\History";
                                    DeleteFolderAndFile(sPath, true);
                                    sPath = edgePath + "\\AC\\MicrosoftEdge\\History";
                                    DeleteFolderAndFile(sPath, true);
                                    sPath = edgePath + "\\AC\\MicrosoftEdge\\User\\Default\\Recovery\\Active";
                                    DeleteFolderAndFile(sPath, true);
                                    // The flag is set only after every deletion above has
                                    // succeeded. If one throws, the flag stays false, and a later
                                    // history attribute in the same list retries the whole block.
                                    bHistoryCache = true;
                                }
                                break;
                            #endregion
                            // This case has no guard, so a repeated BrowserCache entry repeats
                            // every deletion.
                            case velraren.SDK.Model.BrowserAttribute.BrowserCache:
                                #region code
                                // Starts with the InternetCache special folder, then removes
                                // Edge's Cache and AppCache folders in each container.
                                DeleteFolderAndFile(System.Environment.GetFolderPath(System.Environment.SpecialFolder.InternetCache), true);
                                sPath = edgePath + "\\AC\\#!001\\MicrosoftEdge\\Cache";
                                DeleteFolderAndFile(sPath, true);
                                sPath = edgePath + "\\AC\\#!002\\MicrosoftEdge\\Cache";
                                DeleteFolderAndFile(sPath, true);
                                sPath = edgePath + "\\AC\\#!001\\MicrosoftEdge\\User\\Default\\AppCache";
                                DeleteFolderAndFile(sPath, true);
                                sPath = edgePath + "\\AC\\#!002\\MicrosoftEdge\\User\\Default\\AppCache";
                                DeleteFolderAndFile(sPath, true);
                                sPath = edgePath + "\\AC\\MicrosoftEdge\\Cache";
                                DeleteFolderAndFile(sPath, true);

                                sPath = edgePath + "\\AC\\MicrosoftEdge\\User\\Default\\DOMStore";
                                DeleteFolderAndFile(sPath, true);

                                // The WebCache folder sits under Microsoft\Windows of
                                // LocalAppData, outside the Edge package folder.
                                sPath = _strWindowsPath + "\\Microsoft\\Windows\\WebCache";
                                DeleteFolderAndFile(sPath, true);
                                break;
                            #endregion
                            case velraren.SDK.Model.BrowserAttribute.FlashCookies:
                                #region code
                                // Flash shared objects live under Roaming AppData, which comes
                                // from the "appdata" variable, so the same two folders are cleared
                                // whichever browser is chosen.
                                sPath = _appPath + "\\Macromedia\\Flash Player\\#SharedObjects";
                                DeleteFolderAndFile(sPath, true);
                                sPath = _appPath + "\\Macromedia\\Flash Player\\macromedia.com";
                                DeleteFolderAndFile(sPath, true);
                                break;
                            #endregion 
                            case velraren.SDK.Model.BrowserAttribute.HTTPCookies:
                                #region code
                                // Only this case uses DeleteFolderAndFileIE, and it uses it for
                                // all six targets: the Cookies special folder, then the cookie and
                                // DOMStore folders in each Edge container.
                                DeleteFolderAndFileIE(Environment.GetFolderPath(System.Environment.SpecialFolder.Cookies), true);
                                sPath = edgePath + "\\AC\\#!001\\MicrosoftEdge\\Cookies";
                                DeleteFolderAndFileIE(sPath, true);
                                sPath = edgePath + "\\AC\\#!002\\MicrosoftEdge\\Cookies";
                                DeleteFolderAndFileIE(sPath, true);
                                sPath = edgePath + "\\AC\\MicrosoftEdge\\Cookies";
                                DeleteFolderAndFileIE(sPath, true);
                                sPath = edgePath + "\\AC\\#!001\\MicrosoftEdge\\User\\Default\\DOMStore";
                                DeleteFolderAndFileIE(sPath, true);
                                sPath = edgePath + "\\AC\\#!002\\MicrosoftEdge\\User\\Default\\DOMStore";
                                DeleteFolderAndFileIE(sPath, true);
                                // The timestamp is written with InvariantCulture so its text does
                                // not depend on the user's locale. It is reached only if every
                                // deletion above succeeded, because an exception skips straight to
                                // the catch.
                                obj.Update("CookiesLastCleared", DateTime.Now.ToString(CultureInfo.InvariantCulture));
                                break;
                            #endregion
                            case velraren.SDK.Model.BrowserAttribute.MicrosoftSilverlight:
                                #region code
                                // Built on the parent of the LocalAppData variable, as the other
                                // browsers do, to reach LocalLow.
                                string pathForVersions = Directory.GetParent(_strWindowsPath).FullName + "\\LocalLow\\Microsoft\\Silverlight\\is";
                                // Removes the Silverlight isolated storage folder "is" under
                                // LocalLow.
                                DeleteFolderAndFile(pathForVersions, true);
                                break;
                            #endregion
                            case velraren.SDK.Model.BrowserAttribute.TemporaryInternetFiles:
                                #region code
                                sPath = edgePath + "\\Microsoft\\Windows\\Temporary Internet Files";
                                DeleteFolderAndFile(sPath, true);
                                // Goes up from the helper's Local folder to its parent. For
                                // example, C:\Users\<user>\AppData\Local gives
                                // C:\Users\<user>\AppData\Roaming\Microsoft\Recent.
                                sPath = Directory.GetParent(strWindowsPath).FullName + "\\Roaming\\Microsoft\\Recent";
                                DeleteFolderAndFile(sPath, true);
                                // This rundll32 call has no guard, so it runs again even if the
                                // history case already ran it in this call.
                                Process.Start("rundll32.exe", "InetCpl.cpl,ClearMyTracksByProcess –s –v –qn").WaitForExit();
                                break;
                                #endregion
                        }
                    }
                    #region catch
                    catch (Exception ex)
                    {
                        // The tag marks the failure as coming from a single attribute, not from
                        // the whole method.
                        Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearEdgeHistory-switch (attr)");
                    }
                    #endregion

                }
                #region block
                // Runs once after the loop, whether or not any attribute case failed.
                try
                {
                    // The test is on what was requested, not on what succeeded. A list with only
                    // FlashCookies also counts as a cookie clear.
                    if (Attributes.Contains(velraren.SDK.Model.BrowserAttribute.HTTPCookies) || Attributes.Contains(velraren.SDK.Model.BrowserAttribute.FlashCookies))
                    {
                        // Opened writable so the counter can be stored back. If the key does not
                        // exist, OpenSubKey returns null, GetValue then throws, and the catch logs
                        // it without updating the counter.
                        RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallVelrarenTimeVersionPath, true);
                        // The count is stored as a string. A missing value is null, which
                        // Convert.ToInt32 turns into 0, so the first clear writes "1". A
                        // non-numeric string throws FormatException, which is logged.
                        int cookieClearCount = Convert.ToInt32(key.GetValue("TotalCookieClears"));
                        // A stored negative count is left as it is and not incremented.
                        if (cookieClearCount >= 0)
                        {
                            cookieClearCount = cookieClearCount + 1;
                            // Stored back as a string, so the Convert.ToInt32 read above works the
                            // same way next time. For example, "4" becomes "5".
                            key.SetValue("TotalCookieClears", Convert.ToString(cookieClearCount));
                        }
                        key.Close();
                    }
                }
                catch (Exception ex)
                {
                    Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearEdgeHistory-Attributes");
                }
                #endregion
            }


            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearEdgeHistory");
                // Edge failures outside the inner blocks reach the caller after being logged.
                throw ex;
            }
        }

        #endregion Edge Browser

        #region Chrome
        /// <summary>
        /// This function will attempt to cleanup Google's Chrome history for the user's selected attributes.
        /// </summary>
        /// <param name="Attributes">List of attributes to clear history for</param>
        private void ClearChromeHistory(List<velraren.SDK.Model.BrowserAttribute> Attributes)
        {
            // As with Edge, only errors outside the loop and the post-loop block land in the outer
            // catch, where they are logged and rethrown.
            try
            {
                #region txt
                string strWindowsPath = Helper.Helper.GetLocalAppDataPath();
                // The profile folder name goes into every per-profile path. For example, "Profile
                // 1" gives ...\Google\Chrome\User Data\Profile 1\History.
                string chromeLastUsedProfile = velraren.SDK.Helper.Helper.GetChromeLastUsedProfileName();
                // This Cache path is built before the Local Settings adjustment below. cachePath
                // is also shared and reassigned by every case, so what BrowserCache deletes first
                // depends on which case ran before it.
                string cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Cache";
                // A base path containing "Local Settings" gets "Application Data\" appended. For
                // example, C:\Documents and Settings\<user>\Local Settings becomes ...\Local
                // Settings\Application Data\, and all later Chrome paths hang off that.
                if (strWindowsPath.Contains("Local Settings"))
                {
                    strWindowsPath = Path.Combine(strWindowsPath, "Application Data\\");
                }

                ConfigKeyHelper obj = new ConfigKeyHelper();
                #endregion

                foreach (velraren.SDK.Model.BrowserAttribute attrToClear in Attributes)
                {
                    try
                    {
                        switch (attrToClear)
                        {
                            // Removes the profile's history database, its journal, top-sites,
                            // session, tab and shortcut files.
                            case velraren.SDK.Model.BrowserAttribute.AddressBarHistory:
                                #region code
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\History Provider Cache";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\History";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\History-journal";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Top Sites";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\TopSites.json";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Top Sites-journal";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Current Session";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Current Tabs";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Shortcuts";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Shortcuts-journal";
                                DeleteFolderAndFile(cachePath, false);
                                break;
                            #endregion
                            // Removes the saved-login and form-data databases of the last used
                            // profile.
                            case velraren.SDK.Model.BrowserAttribute.Autocomplete:
                                #region code
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Login Data";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Login Data-journal";
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Web Data";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Web Data-journal";
                                DeleteFolderAndFile(cachePath, false);

                                // GetHistory is called after the deletions, and its return value
                                // is not used here.
                                Helper.GoogleChrome objChrome4 = new Helper.GoogleChrome();
                                objChrome4.GetHistory();

                                break;
                            #endregion
                            case velraren.SDK.Model.BrowserAttribute.BrowserCache:
                                #region code
                                // cachePath still holds whatever an earlier case last assigned, or
                                // the initial Cache path if BrowserCache is the first case to run.
                                // For example, in a list of AddressBarHistory then BrowserCache,
                                // these two calls target the Shortcuts-journal path.
                                DeleteFolderAndFile(cachePath, true);

                                DeleteFolderAndFile(cachePath, true);
                                // The cache-like folders of the profile follow: disk cache,
                                // application cache, history provider cache, IndexedDB, Local
                                // Storage and Pepper Data.
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Cache";
                                DeleteFolderAndFile(cachePath, true);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Application Cache\\Cache";
                                DeleteFolderAndFile(cachePath, true);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\History Provider Cache";
                                DeleteFolderAndFile(cachePath, true);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\IndexedDB";
                                DeleteFolderAndFile(cachePath, true);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Local Storage";
                                DeleteFolderAndFile(cachePath, true);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Pepper Data";
                                DeleteFolderAndFile(cachePath, true);
                                break;
                            #endregion
                            case velraren.SDK.Model.BrowserAttribute.FlashCookies:
                                #region code
                                // Pepper Flash shared objects are inside the profile. The two
                                // Macromedia folders are reached through the parent of the base
                                // path plus Roaming.
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Pepper Data\\Shockwave Flash\\WritableRoot\\#SharedObjects";
                                DeleteFolderAndFile(cachePath, true);
                                cachePath = Directory.GetParent(strWindowsPath).FullName + "\\Roaming\\Macromedia\\Flash Player\\#SharedObjects";
                                DeleteFolderAndFile(cachePath, true);
                                cachePath = Directory.GetParent(strWindowsPath).FullName + "\\Roaming\\Macromedia\\Flash Player\\macromedia.com";
                                DeleteFolderAndFile(cachePath, true);
                                break;
                            #endregion
                            case velraren.SDK.Model.BrowserAttribute.HTTPCookies:
                                #region code
                                // This journal sits at the User Data root and is shared by all
                                // profiles, unlike the per-profile files elsewhere.
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\Safe Browsing Cookies-journal";
                                DeleteFolderAndFile(cachePath, false);
                                // Removing the cookies themselves is handed to
                                // ChromeHTTPCookieClear.
                                ChromeHTTPCookieClear();
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Cookies-journal";
                                // Written only if the two steps above did not throw.
                                obj.Update("CookiesLastCleared", DateTime.Now.ToString(CultureInfo.InvariantCulture));
                                break;
                            #endregion
                            case velraren.SDK.Model.BrowserAttribute.MicrosoftSilverlight:
                                #region code
                                // Built from the raw localappdata variable, so the Local Settings
                                // adjustment does not apply here.
                                string pathForVersions = Directory.GetParent(Environment.GetEnvironmentVariable("localappdata")).FullName + "\\LocalLow\\Microsoft\\Silverlight\\is";
                                DeleteFolderAndFile(pathForVersions, true);
                                break;
                            #endregion
                            case velraren.SDK.Model.BrowserAttribute.TemporaryInternetFiles:
                                #region code
                                // Only the Local Storage and Session Storage folders of the
                                // profile are cleared for this attribute.
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Local Storage";
                                DeleteFolderAndFile(cachePath, true);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Session Storage";
                                DeleteFolderAndFile(cachePath, true);
                                break;
                            #endregion
                            // This overlaps with AddressBarHistory. With both in the list, the
                            // shared files are targeted twice, and the second pass depends on how
                            // DeleteFolderAndFile handles paths that are already gone.
                            case velraren.SDK.Model.BrowserAttribute.WebsiteHistory:
                                #region code
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Current Session";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Current Tabs";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Login Data-journal";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\History-journal";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Favicons-journal";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Top Sites.json";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\TopSites.json";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Top Sites-journal";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\History-journal";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\History";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\History Provider Cache";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Shortcuts";
                                DeleteFolderAndFile(cachePath, false);
                                cachePath = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Shortcuts-journal";
                                DeleteFolderAndFile(cachePath, false);
                                break;

                                #endregion
                        }
                    }
                    #region catch
                    catch (Exception ex)
                    {
                        Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearChromeHistory-switch (attr)");
                    }
                    #endregion
                }
                #region block
                // Runs once after the loop, independent of which cases failed.
                try
                {
                    if (Attributes.Contains(velraren.SDK.Model.BrowserAttribute.WebsiteHistory) || Attributes.Contains(velraren.SDK.Model.BrowserAttribute.Autocomplete))
                    {
                        // History gets another attempt here through the standard
                        // LocalApplicationData folder, independent of the helper's path and the
                        // Local Settings adjustment. It runs only when WebsiteHistory or
                        // Autocomplete was requested.
                        cachePath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\History";
                        DeleteFolderAndFile(cachePath, true);
                    }
                    if (Attributes.Contains(velraren.SDK.Model.BrowserAttribute.HTTPCookies) || Attributes.Contains(velraren.SDK.Model.BrowserAttribute.FlashCookies))
                    {
                        // Same counter update as in the other browsers: a missing value becomes
                        // "1", and a missing key or non-numeric value is logged.
                        RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallVelrarenTimeVersionPath, true);
                        int cookieClearCount = Convert.ToInt32(key.GetValue("TotalCookieClears"));
                        if (cookieClearCount >= 0)
                        {
                            cookieClearCount = cookieClearCount + 1;
                            key.SetValue("TotalCookieClears", Convert.ToString(cookieClearCount));
                        }
                        key.Close();
                    }
                }
                catch (Exception ex)
                {
                    Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearChromeHistoryAndStoredData");
                }
                #endregion
                #region Catch
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearChromeHistory");
                // Chrome failures outside the inner blocks reach the caller after being logged.
                throw ex;
            }
            #endregion
        }
        #endregion Chrome

        #region Opera
        /// <summary>
        /// This function will attempt to cleanup Opera Browser's  history for the user's selected attributes.
        /// </summary>
        /// <param name="Attributes">List of attributes to clear history for</param>
        private void ClearOperaHistory(List<velraren.SDK.Model.BrowserAttribute> Attributes)
        {
            // Unlike Edge and Chrome, the outer catch here only logs, so callers are not told of a
            // failure.
            try
            {
                //Opera navigates to Roaming profile
                string strWindowsPath = Helper.Helper.GetLocalAppDataPath();
                // Opera's databases and session files are read from Roaming and its disk caches
                // from Local, so both roots are kept.
                string _appPath = System.Environment.GetEnvironmentVariable("Appdata");
                string _localAppPath = System.Environment.GetEnvironmentVariable("LocalAppData");

                // The initial value is the Local Cache folder, which BrowserCache deletes first.
                string cachePath = _localAppPath + "\\Opera Software\\Opera Stable\\Cache";
                string _chromeAnotherProfile = strWindowsPath + "\\Opera Software\\Opera Stable\\";


                // Only the FlashCookies case uses this Chrome profile name.
                string chromeLastUsedProfile = velraren.SDK.Helper.Helper.GetChromeLastUsedProfileName();
                ConfigKeyHelper obj = new ConfigKeyHelper();



                foreach (velraren.SDK.Model.BrowserAttribute attrToClear in Attributes)
                {
                    try
                    {
                        switch (attrToClear)
                        {
                            #region code
                            // Removes the history database, its journal, the history provider
                            // cache and the current session file from the Roaming Opera Stable
                            // folder.
                            case velraren.SDK.Model.BrowserAttribute.AddressBarHistory:
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\History";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\History-journal";

                                DeleteFolderAndFile(_chromeAnotherProfile, false);
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\History Provider Cache";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\Current Session";

                                DeleteFolderAndFile(_chromeAnotherProfile, false);
                                break;
                            #endregion
                            // Removes the form-data and saved-login databases together with their
                            // journals.
                            case velraren.SDK.Model.BrowserAttribute.Autocomplete:
                                #region code
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\Web Data";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\Web Data-journal";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);

                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\Login Data";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\Login Data-journal";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);
                                break;
                            #endregion
                            // Deletes Cache, Media Cache, then Cache again, followed by Local
                            // Storage and the history provider cache. The reassignment to Cache on
                            // the third step leaves cachePath as it began, so a repeated
                            // BrowserCache entry starts from the same folder.
                            case velraren.SDK.Model.BrowserAttribute.BrowserCache:
                                #region code
                                DeleteFolderAndFile(cachePath, true);
                                cachePath = _localAppPath + "\\Opera Software\\Opera Stable\\Media Cache";
                                DeleteFolderAndFile(cachePath, true);
                                cachePath = _localAppPath + "\\Opera Software\\Opera Stable\\Cache";
                                DeleteFolderAndFile(cachePath, true);
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\Local Storage";
                                DeleteFolderAndFile(_chromeAnotherProfile, true);
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\History Provider Cache";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);
                                break;
                            #endregion 
                            // Clears the Pepper Flash folder under the Chrome profile and the
                            // Macromedia folders under Roaming.
                            case velraren.SDK.Model.BrowserAttribute.FlashCookies:
                                #region code
                                _chromeAnotherProfile = strWindowsPath + "\\Google\\Chrome\\User Data\\" + chromeLastUsedProfile + "\\Pepper Data\\Shockwave Flash\\WritableRoot\\#SharedObjects";
                                DeleteFolderAndFile(_chromeAnotherProfile, true);

                                _chromeAnotherProfile = _appPath + "\\Macromedia\\Flash Player\\#SharedObjects";
                                DeleteFolderAndFile(_chromeAnotherProfile, true);
                                _chromeAnotherProfile = _appPath + "\\Macromedia\\Flash Player\\macromedia.com";
                                DeleteFolderAndFile(_chromeAnotherProfile, true);
                                break;
                            #endregion
                            // Session and login files go first, then cookie removal is handed to
                            // OperaHTTPCookieClear, and the timestamp is written only if none of
                            // these threw.
                            case velraren.SDK.Model.BrowserAttribute.HTTPCookies:
                                #region code
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\Current Session";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);

                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\Login Data";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\Login Data-journal";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);

                                OperaHTTPCookieClear();
                                obj.Update("CookiesLastCleared", DateTime.Now.ToString(CultureInfo.InvariantCulture));
                                break;
                            #endregion
                            case velraren.SDK.Model.BrowserAttribute.MicrosoftSilverlight:
                                #region code
                                // Silverlight storage under LocalLow, built from the raw
                                // localappdata variable.
                                string pathForVersions = Directory.GetParent(Environment.GetEnvironmentVariable("localappdata")).FullName + "\\LocalLow\\Microsoft\\Silverlight\\is";
                                DeleteFolderAndFile(pathForVersions, true);
                                break;
                            #endregion
                            case velraren.SDK.Model.BrowserAttribute.TemporaryInternetFiles:
                                #region code
                                // Clears the Local Storage and Session Storage folders.
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\Local Storage";
                                DeleteFolderAndFile(_chromeAnotherProfile, true);
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\Session Storage";
                                DeleteFolderAndFile(_chromeAnotherProfile, true);

                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\Session Storage";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);
                                break;
                            #endregion
                            // Besides history, session and login files, this also deletes "Local
                            // State" and "default_partner_content" from the Opera Stable root.
                            case velraren.SDK.Model.BrowserAttribute.WebsiteHistory:
                                #region code
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\Current Session";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\Login Data";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\Login Data-journal";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\History";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\History-journal";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\History Provider Cache";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\Favicons-journal";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\Last Session";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);

                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\Local State";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);
                                _chromeAnotherProfile = _appPath + "\\Opera Software\\Opera Stable\\default_partner_content";
                                DeleteFolderAndFile(_chromeAnotherProfile, false);

                                break;

                                #endregion
                        }
                    }
                    #region catch
                    catch (Exception ex)
                    {
                        Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearOperaHistory-switch (attr)");
                    }
                    #endregion
                }
                #region block
                try
                {
                    // Same post-loop counter update as in the other browsers.
                    if (Attributes.Contains(velraren.SDK.Model.BrowserAttribute.HTTPCookies) || Attributes.Contains(velraren.SDK.Model.BrowserAttribute.FlashCookies))
                    {
                        RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallVelrarenTimeVersionPath, true);
                        int cookieClearCount = Convert.ToInt32(key.GetValue("TotalCookieClears"));
                        if (cookieClearCount >= 0)
                        {
                            cookieClearCount = cookieClearCount + 1;
                            key.SetValue("TotalCookieClears", Convert.ToString(cookieClearCount));
                        }
                        key.Close();
                    }
                }
                catch (Exception ex)
                {
                    Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearOperaHistory-Attributes");
                }
                #endregion
            }
            #region Catch
            catch (Exception ex)
            {
                // Logged only, so ClearOperaHistory returns normally even when it fails.
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearOperaHistory");
            }
            #endregion
        }
        #endregion Opera

        #region Firefox

        /// <summary>
        /// This function will attempt to cleanup Firefox Browser's  history for the user's selected attributes.
        /// </summary>
        /// <param name="Attributes">List of attributes to clear history for</param>
        private void ClearFirefoxHistory(List<velraren.SDK.Model.BrowserAttribute> Attributes)
        {
            try
            {
                // The profile string is split on '/', and the part after the first slash is the
                // profile folder. For example, "Profiles/abcd.default" gives "abcd.default".
                // Without a slash, index 1 throws, and so does a null string; the outer catch logs
                // it and nothing is cleared.
                string firefoxProfile = ReadFirefoxProfile();
                string strWindowsPath = Helper.Helper.GetLocalAppDataPath();
                // The Local copy of the profile holds the cache folders.
                string cachePath = Path.Combine(strWindowsPath, "Mozilla\\firefox\\Profiles", firefoxProfile.Split(new char[] { '/' })[1]);
                string appData = string.Empty;
                // The Roaming copy holds the places, form history, search, session and cookie
                // files.
                string pathProfileRoaming = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Mozilla\\firefox\\Profiles", firefoxProfile.Split(new char[] { '/' })[1]);
                appData = pathProfileRoaming;

                // Makes the Autocomplete block run at most once per call, the same way
                // bHistoryCache does for Edge.
                bool autocompleteCleared = false;
                ConfigKeyHelper obj = new ConfigKeyHelper();

                foreach (velraren.SDK.Model.BrowserAttribute attrToClear in Attributes)
                {
                    try
                    {
                        switch (attrToClear)
                        {
                            case velraren.SDK.Model.BrowserAttribute.AddressBarHistory:
                                #region code
                                // DeleteFFPlacesDB takes a connection string of the form "Data
                                // Source=<profile>\places.sqlite", not a bare path.
                                DeleteFFPlacesDB("Data Source=" + pathProfileRoaming + "\\places.sqlite");
                                appData = pathProfileRoaming + "\\sessionstore-backups";
                                DeleteFolderAndFile(appData, true);
                                appData = pathProfileRoaming + "\\formhistory.sqlite";
                                DeleteFolderAndFile(appData, false);
                                break;
                            #endregion
                            case velraren.SDK.Model.BrowserAttribute.Autocomplete:
                                #region code
                                if (!autocompleteCleared)
                                {
                                    // Cache, offline cache, startup cache and thumbnails in the
                                    // Local profile are removed along with places, search and form
                                    // history. The flag is set only after all of them succeed, so
                                    // a failure leaves the block open for a repeated entry.
                                    appData = cachePath + "\\cache2\\";
                                    DeleteFolderAndFile(appData, true);
                                    appData = cachePath + "\\OfflineCache\\";
                                    DeleteFolderAndFile(appData, true);
                                    appData = cachePath + "\\startupCache";
                                    DeleteFolderAndFile(appData, true);
                                    appData = cachePath + "\\thumbnails";
                                    DeleteFolderAndFile(appData, true);
                                    DeleteFFPlacesDB("Data Source=" + pathProfileRoaming + "\\places.sqlite");

                                    DeleteFolderAndFile(pathProfileRoaming + "\\search.sqlite", false);
                                    DeleteFolderAndFile(pathProfileRoaming + "\\search.json", false);
                                    DeleteFolderAndFile(pathProfileRoaming + "\\formhistory.sqlite", false);

                                    autocompleteCleared = true;
                                }
                                break;
                            #endregion
                            // Clears the same cache folders as Autocomplete, plus safebrowsing.
                            // This case has no guard.
                            case velraren.SDK.Model.BrowserAttribute.BrowserCache:
                                #region code
                                appData = cachePath + "\\cache2\\";
                                DeleteFolderAndFile(appData, true);
                                appData = cachePath + "\\OfflineCache\\";
                                DeleteFolderAndFile(appData, true);
                                appData = cachePath + "\\startupCache\\";
                                DeleteFolderAndFile(appData, true);
                                appData = cachePath + "\\thumbnails\\";
                                DeleteFolderAndFile(appData, true);
                                appData = cachePath + "\\safebrowsing\\";
                                DeleteFolderAndFile(appData, true);
                                break;
                            #endregion
                            case velraren.SDK.Model.BrowserAttribute.FlashCookies:
                                #region code
                                // The parent of the helper's Local path plus Roaming leads to the
                                // Macromedia Flash folders.
                                appData = Directory.GetParent(strWindowsPath).FullName + "\\Roaming\\Macromedia\\Flash Player\\#SharedObjects";
                                DeleteFolderAndFile(appData, true);
                                appData = Directory.GetParent(strWindowsPath).FullName + "\\Roaming\\Macromedia\\Flash Player\\macromedia.com";
                                DeleteFolderAndFile(appData, true);
                                break;
                            #endregion
                            case velraren.SDK.Model.BrowserAttribute.HTTPCookies:
                                #region code
                                appData = pathProfileRoaming;
                                // The cookies database is passed as a "Data Source=" connection
                                // string, and the timestamp after it is written only if that call
                                // does not throw.
                                DeleteFFCookiesDB("Data Source=" + appData + "\\cookies.sqlite");
                                obj.Update("CookiesLastCleared", DateTime.Now.ToString(CultureInfo.InvariantCulture));
                                break;
                            #endregion
                            case velraren.SDK.Model.BrowserAttribute.MicrosoftSilverlight:
                                #region code
                                string pathForVersions = Directory.GetParent(Environment.GetEnvironmentVariable("localappdata")).FullName + "\\LocalLow\\Microsoft\\Silverlight\\is";
                                DeleteFolderAndFile(pathForVersions, true);
                                break;
                            #endregion
                            // Clears thumbnails, session backups, cache2 and startupCache.
                            // Thumbnails is targeted twice, with and without a trailing separator.
                            case velraren.SDK.Model.BrowserAttribute.TemporaryInternetFiles:
                                #region code
                                appData = cachePath + "\\thumbnails";
                                DeleteFolderAndFile(appData, true);

                                appData = pathProfileRoaming + "\\sessionstore-backups";
                                DeleteFolderAndFile(appData, true);
                                appData = cachePath + "\\cache2\\";
                                DeleteFolderAndFile(appData, true);
                                appData = cachePath + "\\startupCache\\";
                                DeleteFolderAndFile(appData, true);
                                appData = cachePath + "\\thumbnails\\";
                                DeleteFolderAndFile(appData, true);
                                break;
                            #endregion
                            // Clears the places database, form history and the session backup
                            // folder from the Roaming profile.
                            case velraren.SDK.Model.BrowserAttribute.WebsiteHistory:
                                #region code
                                DeleteFFPlacesDB("Data Source=" + pathProfileRoaming + "\\places.sqlite");
                                appData = pathProfileRoaming + "\\formhistory.sqlite";
                                DeleteFolderAndFile(appData, false);
                                appData = pathProfileRoaming + "\\sessionstore-backups";
                                DeleteFolderAndFile(appData, true);
                                break;

                                #endregion
                        }
                    }
                    #region catch
                    catch (Exception ex)
                    {
                        Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearFirefoxHistory-switch (attr)");
                    }
                    #endregion
                }
                #region block
                try
                {
                    if (Attributes.Contains(velraren.SDK.Model.BrowserAttribute.Autocomplete))
                    {
                        // Form history is deleted again after the loop whenever Autocomplete was
                        // requested, even if the guarded block already removed it.
                        DeleteFolderAndFile(pathProfileRoaming + "\\formhistory.sqlite", false);
                    }
                    if (Attributes.Contains(velraren.SDK.Model.BrowserAttribute.HTTPCookies) || Attributes.Contains(velraren.SDK.Model.BrowserAttribute.FlashCookies))
                    {
                        // Same counter update as in the other browsers: a missing value becomes
                        // "1", and a missing key or non-numeric value is logged.
                        RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallVelrarenTimeVersionPath, true);
                        int cookieClearCount = Convert.ToInt32(key.GetValue("TotalCookieClears"));
                        if (cookieClearCount >= 0)
                        {
                            cookieClearCount = cookieClearCount + 1;
                            key.SetValue("TotalCookieClears", Convert.ToString(cookieClearCount));
                        }
                        key.Close();
                    }
                }
                catch (Exception ex)
                {
                    Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearFirefoxHistory- Update TotalCookieClears count.");
                }
                #endregion
            }
            #region Catch
            catch (Exception ex)
            {
                // Logged only, so a bad profile string or path failure does not reach the caller.
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearFirefoxHistory");
            }
            #endregion
        }
        #endregion Firefox


        #region Fonts randomization
        /// <summary>
        /// Returns true once the chosen fonts are saved, or false after logging any exception, so
        /// callers only get a flag. The font folder is the registry install location plus the
        /// Fonts_Path setting.
        /// </summary>
        private bool InstallFonts(Int32 count)
        {
            try
            {
                ConfigKeyHelper config = new ConfigKeyHelper();

                // Surrounding quotes are removed so the value can be joined to the relative path.
                // For example, "\"C:\\App\\\"" becomes C:\App\.
                string strPath = Helper.Helper.ReadRegistryKey("InstallLocation").Trim(new char[] { '"' });
                string strRelativePath = config.GetAppValue("Fonts_Path");
                // Converting through Uri.LocalPath gives a local file path. For example, C:\App\
                // plus Fonts\ gives C:\App\Fonts\.
                string strFontsPath = new Uri(strPath + strRelativePath).LocalPath;
                string FullFileNameWithDirectory = string.Empty;

                config.GetAppValue("FontList");
                // Called before any new font is added or the list is rebuilt.
                FontsRestoreToDefault();

                // Holds file names only, which serve both as the duplicate check and as the saved
                // list.
                List<string> newfontList = new List<string>();

                // count is the number of picks, not of fonts, because repeated picks are skipped.
                // For example, count 5 with picks a, b, a, c, b loads three fonts. A count of 0 or
                // less saves an empty FontList.
                for (int i = 0; i < count; i++)
                {
                    // Each pick waits 120 ms, so a count of 10 blocks this thread for at least 1.2
                    // seconds.
                    Thread.Sleep(120);
                    // If GetRandomFont fails, it returns an empty string. Its file name "" is then
                    // checked and stored like any other name.
                    FullFileNameWithDirectory = GetRandomFont(strFontsPath);
                    // Duplicates are found by file name alone, so each name is registered and
                    // stored at most once per call.
                    if (!newfontList.Contains(System.IO.Path.GetFileName(FullFileNameWithDirectory)))
                    {
                        // The font table is gdi32's, so fonts are only loaded on Windows.
                        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                            AddFontResource(FullFileNameWithDirectory);
                        Marshal.GetLastWin32Error();
                        newfontList.Add(System.IO.Path.GetFileName(FullFileNameWithDirectory));
                    }
                }
                // Saved as comma-separated file names, for example "a.ttf,b.ttf,c.ttf", and this
                // replaces the previous FontList value.
                config.Update("FontList", string.Join(",", newfontList));
                return true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => InstallFonts");
                return false;
            }

        }

        /// <summary>
        /// Lists only the top-level .ttf files in source and returns one at random. Random.Next(0,
        /// Count) yields an index from 0 to Count-1, so 4 files give 0 to 3. With no files, index 0
        /// is out of range, and a missing folder throws too; both are logged and "" is returned.
        /// </summary>
        private string GetRandomFont(string source)
        {
            try
            {
                ArrayList s = new ArrayList();
                DirectoryInfo di = new DirectoryInfo(source);
                foreach (FileInfo fi in di.GetFiles("*.ttf"))
                {
                    s.Add(fi.FullName);
                }

                int iRand = new Random().Next(0, s.Count);

                return s[iRand].ToString();
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => GetRandomFont");
                return string.Empty;
            }
        }
        #endregion
    }
}
