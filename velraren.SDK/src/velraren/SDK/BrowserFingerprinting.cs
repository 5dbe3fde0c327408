/*
 * Clears cookies, history and caches of several browsers on Windows while keeping cookies for
 * hosts on a user whitelist, and stores user details for a COM client. The constructor sets the
 * shared app-data path that ReadCookieWhiteListEntry later depends on, so it must run before any
 * clearing method. The whitelist is read from text files and used in two ways: as NOT LIKE
 * parameters in SQL DELETE statements against SQLite cookie stores, or by
 * IsCookieFilePresentInWhitelist to spare files in folder-based stores. Each store is cleared
 * inside its own try block and failures are logged, so one locked or missing store does not stop
 * the others.
 */
using dravoVik.ModelHelper;
using velraren.ModelHelper;
using velraren.SDK.Model;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace velraren.SDK
{
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public partial class BrowserFingerprinting:IBrowserFingerprinting
    {
        
        /// <summary>
        /// This function adds the font resource from the specified file to the Windows font table. The font can subsequently be enumerated by using the EnumFontFamilies or EnumFontFamiliesEx function.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "AddFontResourceW", SetLastError = true)]
        public static extern int AddFontResource([In][MarshalAs(UnmanagedType.LPWStr)] string lpFileName);

        /// <summary>
        /// RemoveFontResourceW returns nonzero on success and zero on failure; with SetLastError
        /// set, Marshal.GetLastWin32Error gives the reason after a failed call.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "RemoveFontResourceW", SetLastError = true)]
        public static extern int RemoveFontResource([In][MarshalAs(UnmanagedType.LPWStr)] string lpFileName);
        /// <summary>
        /// A plain auto-property with no logic of its own; the methods shown report outcomes by
        /// passing a code and a text to UpdateCodeAndDescription rather than assigning it directly.
        /// </summary>
        public int ErrorCode
        {
            get;
            set;
        }

        public string ErrorDescription
        {
            get;
            set;
        }

        /// <summary>
        /// Created once per instance, so every draw on the same object continues one sequence
        /// instead of reseeding from the clock each time.
        /// </summary>
        public Random rand = new Random();

        /// <summary>
        /// Setup runs in a fixed order: path lookup, registry read with a possible activation
        /// report, then the machine check. Any exception ends setup at that point and is only
        /// logged, so callers always get an object, even when later steps were skipped.
        /// </summary>
        public BrowserFingerprinting()
        {
            try
            {
                // The initial value does not matter, because the out parameter below always
                // overwrites it.
                bool IsLocalAppDataPath = true;
                // The fingerprint values are stored through the product core; a host that has not
                // built it gets the one of this product.
                if (PrivacyCore.PrivacyCore.Instance == null)
                {
                    new PrivacyCore.PrivacyCore(PrivacyCore.Models.Enum.Products.VelrarenAntiTrack);
                }
                // Ordinary field, not instance state: every later whitelist read builds its file
                // paths from this value, so a failed lookup here leaves those reads without a
                // valid folder.
                Constants.LocalAppDataFolder.LocalAppDataVelrarenPath = Helper.Helper.GetLocalAppDataVelrarenPath(out IsLocalAppDataPath);
                if (IsLocalAppDataPath == false)
                {
                    throw new InvalidOperationException("Not able to detect LOCAL file path, please contact to support!");
                }
                // Opened writable because the install date and callout count are written back;
                // when the key is absent, the result is null and no activation report is made.
                RegistryKey UserKeyDetails = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);
                if (UserKeyDetails != null)
                {
                    // Convert.ToString(null) returns an empty string, and a failed TryParse writes
                    // false, so a missing or non-boolean value turns debug logging off.
                    Boolean.TryParse(Convert.ToString(UserKeyDetails.GetValue("debugLogging")), out Constants.AppSettingsConfig.debugLogging);
                    // DateTime.MinValue is the only value treated as "no install date recorded",
                    // which selects the first-run branch below.
                    DateTime RegistryInstallDate = PrivacyCore.Helper.Extensions.ToLocalDateTime(UserKeyDetails.GetValue("velrarenInstalledDate"));
                    DateTime currentDate = DateTime.Now;
                    // Convert.ToInt32(null) gives 0 for a missing value, but a stored non-numeric
                    // string throws FormatException, which skips the rest of setup, including the
                    // machine check.
                    int calloutCounter = Convert.ToInt32(UserKeyDetails.GetValue("CalloutCount"));
                    if (RegistryInstallDate == DateTime.MinValue)
                    {
                        // First run: report once, then store the current time and a count of 1, so
                        // the next report waits a full year.
                        ActivateCallout();
                        UserKeyDetails.SetValue("velrarenInstalledDate", DateTime.Now);
                        UserKeyDetails.SetValue("CalloutCount", 1);
                    }
                    else if (((currentDate - RegistryInstallDate).TotalDays / 365) > calloutCounter)
                    {
                        // The count holds the number of whole years already reported. Installed
                        // 400 days ago with a count of 1: 400 / 365 ≈ 1.10 > 1, so a report is
                        // sent and the count becomes 2; the next one needs more than 730 days.
                        ActivateCallout();
                        calloutCounter++;
                        UserKeyDetails.SetValue("CalloutCount", calloutCounter);
                    }
                }

                // This throw is caught just below like every other failure, so an unsupported
                // machine only produces a log entry.
                if (!IsVelrarenSupportForConfig())
                {
                    throw new InvalidOperationException("The machine configuration is not supported");
                }
            }
            catch(Exception ex)
            {
                // The single handler for all setup steps; nothing is rethrown.
                Helper.Helper.WriteLogEntries(ex, "CTOR - BrowserFingerprinting");
            }
        }

        /// <summary>
        /// This function reports the activation to the server after each 365 days from the installation date.
        /// </summary>
        public void ActivateCallout()
        {
            // Every failure, from a config read to network errors, is logged here and never
            // reaches the constructor that calls this.
            try
            {
                ConfigKeyHelper ck = new ConfigKeyHelper();
                // Month, day, four-digit year, then time, with the UTC offset added after a colon;
                // the format is fixed, so the current culture does not change it.
                String ActivateDate = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss:zzz");
                // A stored ActivateCalloutUrl replaces the report address (tests point it at this machine).
                String Url = String.IsNullOrEmpty(ck.GetAppValue("ActivateCalloutUrl")) ? "https://203.0.113.10/reportactivate.php" : ck.GetAppValue("ActivateCalloutUrl");
                // When no email is stored, nothing is sent.
                String UserEmail = ck.GetAppValue("UserEmail");
                // Opened read-only, unlike the constructor's open, because only the GUID value is
                // read here.
                RegistryKey UserKeyDetails = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath);
                if (UserKeyDetails != null)
                {
                    // A missing GUID value becomes an empty string and is still sent.
                    String GUId = Convert.ToString(UserKeyDetails.GetValue("GUID"));
                    if (!String.IsNullOrEmpty(UserEmail))
                    {
                        // The fields are joined as given, in the order date, email, GUID.
                        String PostDataParams = "ActivateDate=" + ActivateDate + "&Email=" + UserEmail + "&GUID=" + GUId;
                        // UploadString sends a POST by default; the response body is ignored, and
                        // the using block disposes the client even when the upload throws.
                        using (WebClient webClient = new WebClient())
                        {
                            webClient.Headers[HttpRequestHeader.ContentType] =
                                "application/x-www-form-urlencoded";
                            webClient.UploadString(Url, PostDataParams);
                        }
                    }
               }
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ActivateCallout");
            }
        }

        /// <summary>
        /// Update the user details stored in the configuration
        /// </summary>
        /// <param name="UserName"> UserName to be updated</param>
        /// <param name="UserEmail"> Email ID to be updated</param>
        public bool UpdateUserDetails(string UserName, string UserEmail)
        {
            // Returns false on every early exit and on any exception; true only after both values
            // are stored.
            bool isUpdated = false;
            try
            {
                // The checks run in this order, so with both parameters empty only the UserName
                // error is reported.
                if (String.IsNullOrEmpty(UserName))
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"UserName\" cannot be null or empty.");
                    return isUpdated;
                }
                if (String.IsNullOrEmpty(UserEmail))
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"UserEmail\" cannot be null or empty.");
                    return isUpdated;
                }
                if(!Helper.Helper.IsEmailValid(UserEmail))
                {
                    UpdateCodeAndDescription(Helper.ResultCode.InvalidParams, "Parameter \"UserEmail\" is invalid.");
                    return isUpdated;
                }

                // For each key, an empty or missing stored value leads to Insert and any existing
                // value leads to Update, so a repeated call overwrites the stored details instead
                // of adding another entry.
                ConfigKeyHelper cnxMgr = new ConfigKeyHelper();
                if (String.IsNullOrEmpty(cnxMgr.GetAppValue("UserName")))
                    cnxMgr.Insert("UserName", UserName);
                else
                    cnxMgr.Update("UserName", UserName);

                if (String.IsNullOrEmpty(cnxMgr.GetAppValue("UserEmail")))
                    cnxMgr.Insert("UserEmail", UserEmail);
                else
                    cnxMgr.Update("UserEmail", UserEmail);

                // 16 is passed as a bare number here, while the error paths use named ResultCode
                // members.
                UpdateCodeAndDescription(16, "User details updated successfully.");
                isUpdated = true;
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => UpdateUserDetails");
                // The code in the message comes from GetExceptionCode, so it is -1 unless a
                // Win32Exception is found.
                UpdateCodeAndDescription(Helper.ResultCode.Exception, string.Format("Exception Occurred: Code - {0} | Message - {1}", GetExceptionCode(ex), ex.Message));
            }
            return isUpdated;
        }

        /// <summary>
        /// Looks at the exception itself and then only one level of InnerException; deeper nesting
        /// yields -1.
        /// </summary>
        private int GetExceptionCode(Exception e)
        {
            try
            {
                Win32Exception win32Exception = e as Win32Exception;
                if (win32Exception == null)
                {
                    win32Exception = e.InnerException as Win32Exception;
                }
                if (win32Exception != null)
                {
                    // Win32Exception.ErrorCode is the HRESULT inherited from ExternalException,
                    // not NativeErrorCode, so a native error surfaces as a negative HRESULT value.
                    return win32Exception.ErrorCode;
                }
            }
            catch(Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => GetExceptionCode");
            }
            return -1;
        }

        /// <summary>
        /// Check if the given browser instance is currently running in the system
        /// </summary>
        /// <param name="browserInstanceName"> The target browser</param>
        private bool IsBrowserOpen(string browserInstanceName)
        {
            try
            {
                // Holds full executable paths; Path.GetFileName below reduces each one to a name
                // like "app.exe" before the comparison.
                HashSet<string> runningProcessFilePaths = Helper.ProcessFileNameFinderClass.GetAllRunningProcessFilePaths();
                // The exe name is matched against the file name of each running executable,
                // ignoring case. If the process list cannot be read, the browser is reported as
                // closed.
                if(runningProcessFilePaths.Select(Path.GetFileName).Contains(browserInstanceName, StringComparer.OrdinalIgnoreCase))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch(Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => IsBrowserOpen");
                return false;
            }
        }

        /// <summary>
        /// Clears four SQLite files in one browser profile under the roaming app-data folder, each
        /// in its own try block. A failure in one file does not stop the next, and errors are
        /// logged only when debug logging is on.
        /// </summary>
        private void OperaHTTPCookieClear()
        {
            try
            {
                //Clear opera-stable http cookies file.

                string userPath = System.Environment.GetEnvironmentVariable("appdata");

                // The whitelist is read again in every block, so the files on disk are reread up
                // to four times per call.
                List<string> whiteListEntries;
                ReadCookieWhiteListEntry(out whiteListEntries);
                Boolean firstRun = false;


                string cookiesPath = userPath + "\\Opera Software\\Opera Stable\\Cookies";
                // A missing file skips its block without an error.
                if (System.IO.File.Exists(cookiesPath))
                {
                    //Create SQLite connection.
                    SQLiteConnection orConnection = new SQLiteConnection("Data Source=" + cookiesPath);
                    orConnection.Open();

                    SQLiteCommand dbcmd = new SQLiteCommand();

                    // Built-up example for a whitelist of "a.com" and "b.org": "DELETE FROM
                    // Cookies WHERE host_key NOT LIKE @site1 AND host_key NOT LIKE @site2;". An
                    // empty whitelist leaves no WHERE clause and deletes every row.
                    String dbquery = "DELETE FROM Cookies";

                    int i = 1;
                    foreach (var site in whiteListEntries)
                    {
                        // firstRun records whether WHERE has been written yet, so only the first
                        // entry opens the clause and later entries join it with AND.
                        if (!firstRun)
                        {
                            dbquery += (" WHERE host_key NOT LIKE @site" + i);
                            firstRun = true;
                        }
                        else
                        {
                            dbquery += (" AND host_key NOT LIKE @site" + i);
                        }
                        // Entries are bound as parameters, not put into the SQL text. Wrapping in
                        // % keeps any host that contains the entry anywhere, so "a.com" also keeps
                        // ".a.com" and "sub.a.com".
                        dbcmd.Parameters.AddWithValue("@site" + i, "%" + site + "%");
                        i++;

                    }

                    dbquery += ";";
                    dbcmd.CommandText = dbquery;
                    dbcmd.Connection = orConnection;
                    //Execute command.
                    dbcmd.ExecuteNonQuery();
                    //Close connection.
                    orConnection.Close();
                }

            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => OperaHTTPCookieClear:- clear opera-stable cookies");
                }
            }

            try
            {
                //Clear opera-stable http cookies-journal file.
                string userPath = System.Environment.GetEnvironmentVariable("appdata");
                List<string> whiteListEntries;
                ReadCookieWhiteListEntry(out whiteListEntries);
                Boolean firstRun = false;

                string cookiesPath = userPath + "\\Opera Software\\Opera Stable\\Cookies-journal";
                // Parameter numbering restarts at 1 in each block, because each block builds its
                // own command.
                int i = 1;
                if (System.IO.File.Exists(cookiesPath))
                {
                    //Create SQLite connection.
                    SQLiteConnection orConnection = new SQLiteConnection("Data Source=" + cookiesPath);
                    orConnection.Open();

                    SQLiteCommand dbcmd = new SQLiteCommand();
                    // The brackets are needed because the hyphen would otherwise not parse as part
                    // of a table name.
                    String dbquery = "DELETE FROM [Cookies-journal]";

                    foreach (var site in whiteListEntries)
                    {
                        if (!firstRun)
                        {
                            dbquery += (" WHERE host_key NOT LIKE @site" + i);
                            firstRun = true;
                        }
                        else
                        {
                            dbquery += (" AND host_key NOT LIKE @site" + i);
                        }
                        dbcmd.Parameters.AddWithValue("@site" + i, "%" + site + "%");
                        i++;
                    }

                    dbquery += ";";
                    dbcmd.CommandText = dbquery;
                    dbcmd.Connection = orConnection;
                    //Execute command.
                    dbcmd.ExecuteNonQuery();
                    //Close connection.
                    orConnection.Close();
                }

            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => OperaHTTPCookieClear:- clear opera-stable cookies-journal.");
                }
            }

            try
            {
                //Clear opera-stable http Extension Cookies.

                string userPath = System.Environment.GetEnvironmentVariable("appdata");

                List<string> whiteListEntries;
                ReadCookieWhiteListEntry(out whiteListEntries);
                Boolean firstRun = false;


                string cookiesPath = userPath + "\\Opera Software\\Opera Stable\\Extension Cookies";
                if (System.IO.File.Exists(cookiesPath))
                {
                    //Create SQLite connection.
                    SQLiteConnection orConnection = new SQLiteConnection("Data Source=" + cookiesPath);
                    orConnection.Open();

                    SQLiteCommand dbcmd = new SQLiteCommand();
                    // Bracketed because the table name contains a space.
                    String dbquery = "DELETE FROM [Extension Cookies]";

                    int i = 1;
                    foreach (var site in whiteListEntries)
                    {
                        if (!firstRun)
                        {
                            dbquery += (" WHERE host_key NOT LIKE @site" + i);
                            firstRun = true;
                        }
                        else
                        {
                            dbquery += (" AND host_key NOT LIKE @site" + i);
                        }
                        dbcmd.Parameters.AddWithValue("@site" + i, "%" + site + "%");
                        i++;
                    }

                    dbquery += ";";
                    dbcmd.CommandText = dbquery;
                    dbcmd.Connection = orConnection;
                    //Execute command.
                    dbcmd.ExecuteNonQuery();
                    //Close connection.
                    orConnection.Close();
                }

            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => OperaHTTPCookieClear:- clear opera-stable Extension cookies.");
                }
            }

            try
            {
                //Clear opera-stable http Extension Cookies-journal.

                string userPath = System.Environment.GetEnvironmentVariable("appdata");

                Boolean firstRun = false;

                string cookiesPath = userPath + "\\Opera Software\\Opera Stable\\Extension Cookies-journal";

                if (System.IO.File.Exists(cookiesPath))
                {
                    // Unlike the other three blocks, the whitelist is read only after the file is
                    // found to exist.
                    List<string> whiteListEntries;
                    ReadCookieWhiteListEntry(out whiteListEntries);

                    //Create SQLite connection.
                    SQLiteConnection orConnection = new SQLiteConnection("Data Source=" + cookiesPath);
                    orConnection.Open();

                    SQLiteCommand dbcmd = new SQLiteCommand();
                    String dbquery = "DELETE FROM [Extension Cookies-journal]";

                    int i = 1;
                    foreach (var site in whiteListEntries)
                    {
                        if (!firstRun)
                        {
                            dbquery += (" WHERE host_key NOT LIKE @site" + i);
                            firstRun = true;
                        }
                        else
                        {
                            dbquery += (" AND host_key NOT LIKE @site" + i);
                        }
                        dbcmd.Parameters.AddWithValue("@site" + i, "%" + site + "%");
                        i++;
                    }

                    dbquery += ";";
                    dbcmd.CommandText = dbquery;
                    dbcmd.Connection = orConnection;
                    //Execute command.
                    dbcmd.ExecuteNonQuery();
                    //Close connection.
                    orConnection.Close();
                }

            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => OperaHTTPCookieClear:- clear opera-stable Extension cookies-journal.");
                }
            }
        }

        /// <summary>
        /// Returns the lowercased whitelist, with the user list and the default list merged. The
        /// out list is assigned before the try block, so callers get an empty list if reading fails
        /// early.
        /// </summary>
        private void ReadCookieWhiteListEntry(out List<string> CookieWhitelist)
        {
            CookieWhitelist = new List<string>();
            try
            {
                String userPath = System.Environment.GetEnvironmentVariable("appdata");
                string VelrarenCookieFilePath = Constants.LocalAppDataFolder.LocalAppDataVelrarenPath + "\\VelrarenAntiTrackPremiumFiles\\CookieWhitelist.txt";
                string DefaultVelrarenCookieFilePath = Constants.LocalAppDataFolder.LocalAppDataVelrarenPath + "\\VelrarenAntiTrackPremiumFiles\\DefaultCookieWhitelist.txt";

                if (System.IO.File.Exists(VelrarenCookieFilePath))
                {
                    // Each line is lowercased and trimmed, and only the text before the first '|'
                    // is kept: "Example.com|note" becomes "example.com".
                    CookieWhitelist = System.IO.File.ReadAllLines(VelrarenCookieFilePath)?.Select(s => s?.ToLower()?.Trim()?.Split('|')[0])?.ToList();

                    // The default list is merged only when the user list exists. Without the user
                    // file the result stays empty, and callers then delete everything.
                    if (System.IO.File.Exists(DefaultVelrarenCookieFilePath))
                    {
                        List<string> DefaultCookieWhitelist = System.IO.File.ReadAllLines(DefaultVelrarenCookieFilePath)?.Select(s => s?.ToLower()?.Trim()?.Split('|')[0])?.ToList();
                        // Union also removes duplicates, so an entry found in both files appears
                        // once.
                        CookieWhitelist = CookieWhitelist.Union(DefaultCookieWhitelist).ToList<string>();
                    }

                }
                // This removes null and empty entries so the later string operations on each entry
                // cannot meet a null and no entry matches every host.
                CookieWhitelist = (CookieWhitelist.Where(c => !string.IsNullOrEmpty(c))).ToList();
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ReadCookieWhiteListEntry:- Read the cookie-white-List entry's.");
            }
        }

        /// <summary>
        /// Deletes from the Cookies database of the last-used profile, keeping whitelisted hosts.
        /// Unlike the other cookie-clearing methods, any failure here is logged whether or not
        /// debug logging is on.
        /// </summary>
        private void ChromeHTTPCookieClear()
        {
            try
            {
                bool firstRun = false;
                // The profile folder name is part of the path, so the database cleared is that of
                // whichever profile the helper reports.
                String chromeUserProfileName = Helper.Helper.GetChromeLastUsedProfileName();
                string cookiesPath = Helper.Helper.GetLocalAppDataPath() + "\\Google\\Chrome\\User Data\\" + chromeUserProfileName + "\\Cookies";
                List<string> whiteListEntries;
                ReadCookieWhiteListEntry(out whiteListEntries);
                //In Win-Xp Local App Data Path is: C:\\Documents and Settings\\SiteUser\\Local Settings\\Application Data
                if (cookiesPath.Contains("Local Settings"))
                {
                    cookiesPath = Path.Combine(Helper.Helper.GetLocalAppDataPath(), @"Application Data\Google\Chrome\User Data\" + chromeUserProfileName + "\\Cookies");
                }
                //Create SQLite connection.
                SQLiteConnection orConnection = new SQLiteConnection("Data Source=" + cookiesPath);
                orConnection.Open();

                SQLiteCommand dbcmd = new SQLiteCommand();
                String dbquery = "DELETE FROM Cookies";

                // The query is built the same way as in the other cookie methods: an empty
                // whitelist means an unconditional DELETE.
                int i = 1;
                foreach (var site in whiteListEntries)
                {
                    if (!firstRun)
                    {
                        
                        dbquery += (" WHERE host_key NOT LIKE @site" + i);
                        firstRun = true;
                    }
                    else
                    {
                        dbquery += (" AND host_key NOT LIKE @site" + i);
                    }
                    dbcmd.Parameters.AddWithValue("@site" + i, "%" + site + "%");
                    i++;

                }

                dbquery += ";";
                dbcmd.CommandText = dbquery;
                dbcmd.Connection = orConnection;
                //Execute command.
                dbcmd.ExecuteNonQuery();
                //Close connection.
                orConnection.Close();
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ChromeHTTPCookieClear");
            }
        }

        /// <summary>
        /// The argument is used as a full SQLite connection string, not a bare file path.
        /// </summary>
        private void DeleteFFPlacesDB(String path)
        {
            try
            {
                //Create SQLite connection.
                SQLiteConnection orConnection = new SQLiteConnection(path);
                orConnection.Open();

                // Visits are removed first, so the final statement can drop places that no longer
                // have visits.
                SQLiteCommand dbcmd1 = new SQLiteCommand("DELETE FROM moz_historyvisits;", orConnection);
                dbcmd1.ExecuteNonQuery();

                SQLiteCommand dbcmd2 = new SQLiteCommand("DELETE FROM moz_hosts;", orConnection);
                dbcmd2.ExecuteNonQuery();

                SQLiteCommand dbcmd3 = new SQLiteCommand("DELETE FROM moz_inputhistory;", orConnection);
                dbcmd3.ExecuteNonQuery();

                SQLiteCommand dbcmd4 = new SQLiteCommand("DELETE FROM moz_keywords;", orConnection);
                dbcmd4.ExecuteNonQuery();

                // Rows whose foreign_count is nonzero are kept, which leaves places that other
                // tables still refer to.
                SQLiteCommand dbcmd5 = new SQLiteCommand("DELETE FROM moz_places WHERE foreign_count=0;", orConnection);
                dbcmd5.ExecuteNonQuery();

                //Close SQLite connection.
                orConnection.Close();
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => DeleteFFPlacesDB");
                }
            }
        }

        /// <summary>
        /// Like DeleteFFPlacesDB, the argument is a connection string. Failures are always logged,
        /// not only in debug mode.
        /// </summary>
        private void DeleteFFCookiesDB(String path)
        {
            try
            {
                bool firstRun = false;
                List<string> CookieWhitelist;
                ReadCookieWhiteListEntry(out CookieWhitelist);

                using (SQLiteConnection orConnection = new SQLiteConnection(path))
                {
                    orConnection.Open();
                    string cmdText = "DELETE FROM moz_cookies";

                    int i = 1;

                    using (var dbCommand = new SQLiteCommand())
                    {
                        foreach (string site in CookieWhitelist)
                        {
                            if (!firstRun)
                            {
                                cmdText += (" WHERE host NOT LIKE @site" + i);
                                firstRun = true;
                            }
                            else
                            {
                                cmdText += (" AND host NOT LIKE @site" + i);
                            }
                            dbCommand.Parameters.AddWithValue("@site" + i, "%" + site);
                            i++;
                        }

                        cmdText += ";";

                        dbCommand.CommandText = cmdText;
                        dbCommand.Connection = orConnection;
                        //Execute command.
                        dbCommand.ExecuteNonQuery();

                        dbCommand.Dispose();
                    }
                    orConnection.Close();
                    orConnection.Dispose();
                }
            }
            catch (Exception ex)
            {
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => DeleteFFCookiesDB");
            }
        }

        /// <summary>
        /// Walks a folder tree and deletes every file that is not whitelisted. The whitelist is
        /// read once at the top call and handed to each recursive call. Folders themselves are
        /// never removed.
        /// </summary>
        private void ClearFolder(DirectoryInfo folder, List<string> CookieWhitelist = null)
        {
            try
            {
                if (folder.Exists)
                {
                    // A null list means this is the top-level call. Recursive calls pass their
                    // list down, even an empty one, so the files are not reread.
                    if (CookieWhitelist == null)
                    {
                        ReadCookieWhiteListEntry(out CookieWhitelist);
                    }

                    foreach (FileInfo file in folder.GetFiles())
                    {
                        // A file that cannot be read counts as not whitelisted and is deleted.
                        if (!(IsCookieFilePresentInWhitelist(CookieWhitelist, file)))
                        {
                            // If one delete throws, the catch block ends the walk of this folder,
                            // including its remaining files and subfolders.
                            file.Delete();
                        }
                    }

                    foreach (DirectoryInfo subfolder in folder.GetDirectories())
                    {
                        ClearFolder(subfolder, CookieWhitelist);
                    }

                }
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearFolder");
                }
            }
        }

        /// <summary>
        /// Sends a folder to the recursive clear, or checks one file against the whitelist on its
        /// own. A path that does not exist is skipped silently.
        /// </summary>
        private void DeleteFolderAndFile(String path, bool IsFolder)
        {
            try
            {
                if (IsFolder)
                {
                    ClearFolder(new System.IO.DirectoryInfo(path));
                }
                else
                {
                    if (System.IO.File.Exists(path))
                    {
                        FileInfo file = new FileInfo(path);
                        List<string> CookieWhitelist;
                        // Single-file mode reads the whitelist for that one file.
                        ReadCookieWhiteListEntry(out CookieWhitelist);
                        if (!(IsCookieFilePresentInWhitelist(CookieWhitelist, file)))
                        {
                            file.Delete();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => DeleteFolderAndFile");
                }
            }
        }

        /// <summary>
        /// Works the same way as ClearFolder and recurses into itself, with its own log tag.
        /// </summary>
        private void ClearFolderIE(DirectoryInfo folder, List<string> CookieWhitelist = null)
        {
            try
            {
                if (folder.Exists)
                {
                    if (CookieWhitelist == null)
                    {
                        ReadCookieWhiteListEntry(out CookieWhitelist);
                    }

                    foreach (FileInfo file in folder.GetFiles())
                    {
                        if (!(IsCookieFilePresentInWhitelist(CookieWhitelist, file)))
                        {
                            file.Delete();
                        }
                    }

                    foreach (DirectoryInfo subfolder in folder.GetDirectories())
                    {
                        ClearFolderIE(subfolder, CookieWhitelist);
                    }

                }
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearFolderIE");
                }
            }
        }

        /// <summary>
        /// Create regex for all white list cookie domains and check if the cookie file is present in the whitelist
        /// </summary>
        /// <param name="CookieWhitelist">List of white-listed cookies</param>
        /// <param name="file">Cookie file to be checked</param>
        /// <returns>true if <value>file</value> is present in the white list</returns>
        private static bool IsCookieFilePresentInWhitelist(List<string> CookieWhitelist, FileInfo file)
        {
            // A file is kept when its name matches the pattern built from an entry or its text
            // contains an entry. An empty whitelist or any exception gives false, which makes the
            // caller delete the file.
            try
            {
                // The whole file is read as text, once, before the entries are checked.
                string fileContent = File.ReadAllText(file.FullName);
                var isWhitelisted = false;
                foreach (string s in CookieWhitelist)
                {
                    // The entry is cut at its last dot, so "example.com" gives "example" for the
                    // file-name pattern. An entry with no dot is used whole.
                    var domainName = s.LastIndexOf(".") >= 0 ? s.Substring(0, s.LastIndexOf(".")) : s;
                    // For entry "example.com" the pattern is "w*(example[[0-9]*].xml)$", which
                    // matches a name such as "user@example[1].xml": "[[0-9]*" covers "[1" and the
                    // next "]" matches literally. The domain is not escaped, so a dot left in it,
                    // as in "sub.example", matches any character.
                    string pattern = @"w*(" + domainName + @"[[0-9]*].xml)$";
                    // The content test uses the full entry, dot included, while the name test uses
                    // the shortened one.
                    if (Regex.IsMatch(Path.GetFileName(file.FullName), pattern) || fileContent.Contains(s))
                    {
                        isWhitelisted = true;
                        break;
                    }
                }
                return isWhitelisted;
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => IsCookieFilePresentInWhitelist");
                }
                return false;
            }
            
        }

        /// <summary>
        /// Same as DeleteFolderAndFile, except that folders go through ClearFolderIE.
        /// </summary>
        private void DeleteFolderAndFileIE(String path, bool IsFolder)
        {
            try
            {
                if (IsFolder)
                {
                    ClearFolderIE(new DirectoryInfo(path));
                }
                else
                {
                    if (System.IO.File.Exists(path))
                    {
                        FileInfo file = new FileInfo(path);
                        List<string> CookieWhitelist;
                        ReadCookieWhiteListEntry(out CookieWhitelist);
                        if (!(IsCookieFilePresentInWhitelist(CookieWhitelist, file)))
                        {
                            file.Delete();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (Constants.AppSettingsConfig.debugLogging)
                {
                    Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => DeleteFolderAndFileIE");
                }
            }
        }

        /// <summary>
        /// Clears stores for each requested attribute, with each attribute in its own try block, so
        /// one failure does not skip the rest. After the loop it runs extra history folders and
        /// updates a registry counter.
        /// </summary>
        private void ClearIEHistory(List<BrowserAttribute> Attributes)
        {
            try
            {
                //C:\\Users\\SiteUser\\AppData\\Local
                String localAppDataPath = Helper.Helper.GetLocalAppDataPath();
                String dataPath = String.Empty;

                ConfigKeyHelper cnxMgr = new ConfigKeyHelper();
                // The three history attributes share one pass, so listing two or three of them
                // does not run the external tool more than once.
                bool IsHistoryRan = false;

                foreach (BrowserAttribute eachAttribute in Attributes)
                {
                    try
                    {
                        switch (eachAttribute)
                        {
                            case BrowserAttribute.AddressBarHistory:
                            case BrowserAttribute.WebsiteHistory:
                            case BrowserAttribute.Autocomplete:
                                if (!IsHistoryRan)
                                {
                                    DeleteFolderAndFile(Environment.GetFolderPath(Environment.SpecialFolder.History), true);
                                    // Blocks until the started rundll32 process exits; the
                                    // attribute's remaining folders are cleared only after that.
                                    var startInfo = Process.Start("rundll32.exe", "InetCpl.cpl,ClearMyTracksByProcess –s –v –qn");
                                    startInfo.WaitForExit();
                                    dataPath = localAppDataPath + "\\Microsoft\\WebsiteCache";
                                    DeleteFolderAndFile(dataPath, true);
                                    dataPath = localAppDataPath + "\\Microsoft\\Windows\\History\\history.ie5";
                                    DeleteFolderAndFile(dataPath, true);
                                    IsHistoryRan = true;
                                }
                                break;

                            case BrowserAttribute.BrowserCache:
                                DeleteFolderAndFile(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache), true);
                                dataPath = localAppDataPath + "\\Microsoft\\Windows\\Temporary Internet Files";
                                DeleteFolderAndFile(dataPath, true);
                                // The single file is cleared before its containing folder, through
                                // the file branch of the helper.
                                dataPath = localAppDataPath + "\\Microsoft\\Windows\\WebCache\\WebCacheV24.dat";
                                DeleteFolderAndFile(dataPath, false);
                                dataPath = localAppDataPath + "\\Microsoft\\Windows\\WebCache";
                                DeleteFolderAndFile(dataPath, true);
                                dataPath = localAppDataPath + "\\Microsoft\\CryptnetUrlCache\\Content";
                                DeleteFolderAndFile(dataPath, true);
                                dataPath = localAppDataPath + "\\Microsoft\\CryptnetUrlCache\\MetaData";
                                DeleteFolderAndFile(dataPath, true);
                                break;

                            case BrowserAttribute.FlashCookies:
                                // The parent of the local app-data folder is the AppData root, so
                                // appending "Roaming" reaches the sibling roaming folder.
                                dataPath = Directory.GetParent(localAppDataPath).FullName + "\\Roaming\\Macromedia\\Flash Player\\#SharedObjects";
                                DeleteFolderAndFile(dataPath, true);
                                dataPath = Directory.GetParent(localAppDataPath).FullName + "\\Roaming\\Macromedia\\Flash Player\\macromedia.com";
                                DeleteFolderAndFile(dataPath, true);
                                break;

                            case BrowserAttribute.HTTPCookies:
                                // Cookie folders go through the IE helper and the same whitelist
                                // test, so whitelisted cookie files remain.
                                DeleteFolderAndFileIE(Environment.GetFolderPath(Environment.SpecialFolder.Cookies), true);
                                dataPath = Directory.GetParent(localAppDataPath).FullName + "\\Roaming\\Microsoft\\Windows\\Cookies";
                                DeleteFolderAndFileIE(dataPath, true);
                                var startInfo1 = Process.Start("rundll32.exe", "InetCpl.cpl,ClearMyTracksByProcess –s –v –qn");
                                startInfo1.WaitForExit();
                                // Stored in invariant-culture format, so reading the value back
                                // does not depend on the user's regional settings.
                                cnxMgr.Update("CookiesLastCleared", DateTime.Now.ToString(CultureInfo.InvariantCulture));
                                break;

                            case BrowserAttribute.MicrosoftSilverlight:
                                // Built from the environment variable rather than the helper, and
                                // goes through the parent folder to reach LocalLow.
                                String path = Directory.GetParent(Environment.GetEnvironmentVariable("localappdata")).FullName + "\\LocalLow\\Microsoft\\Silverlight\\is";
                                DeleteFolderAndFile(path, true);
                                break;

                            case BrowserAttribute.TemporaryInternetFiles:
                                dataPath = localAppDataPath + "\\Microsoft\\Windows\\Temporary Internet Files";
                                DeleteFolderAndFile(dataPath, true);
                                dataPath = Directory.GetParent(localAppDataPath).FullName + "\\Roaming\\Microsoft\\Recent";
                                DeleteFolderAndFile(dataPath, true);
                                var startInfo2 = Process.Start("rundll32.exe", "InetCpl.cpl,ClearMyTracksByProcess –s –v –qn");
                                startInfo2.WaitForExit();
                                break;
                        }
                    }
                    catch(Exception ex)
                    {
                        Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearIEHistory-switch (attr)");
                    }
                }

                try
                {
                    // This extra pass runs only for WebsiteHistory, after the loop, and adds
                    // further folders beyond the shared history pass.
                    if (Attributes.Contains(BrowserAttribute.WebsiteHistory))
                    {
                        dataPath = localAppDataPath + "\\Microsoft\\Windows\\History\\history.ie5";
                        DeleteFolderAndFile(dataPath, true);
                        dataPath = localAppDataPath + "\\Microsoft\\Windows\\History";
                        DeleteFolderAndFile(dataPath, true);
                        dataPath = localAppDataPath + "\\Microsoft\\Internet Explorer\\Recovery\\High\\Last Active";
                        DeleteFolderAndFile(dataPath, true);
                        dataPath = localAppDataPath + "\\Microsoft\\Internet Explorer\\DOMStore";
                        DeleteFolderAndFile(dataPath, true);
                        dataPath = localAppDataPath + "\\Microsoft\\Internet Explorer\\imagestore";
                        DeleteFolderAndFile(dataPath, true);
                        dataPath = localAppDataPath + "\\Microsoft\\Internet Explorer\\Recovery";
                        DeleteFolderAndFile(dataPath, true);
                        dataPath = localAppDataPath + "\\Microsoft\\Windows\\IEDownloadHistory";
                        DeleteFolderAndFile(dataPath, true);
                    }

                    // The counter is raised once per call, even when both cookie attributes are
                    // requested.
                    if (Attributes.Contains(BrowserAttribute.HTTPCookies) || Attributes.Contains(BrowserAttribute.FlashCookies))
                    {
                        RegistryKey UserKeyDetails = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallVelrarenTimeVersionPath, true);
                        // A missing registry key gives null and throws here; the inner catch logs
                        // it and skips only the counter update. A missing value converts to 0, so
                        // the first clear stores "1".
                        int Counter = Convert.ToInt32(UserKeyDetails.GetValue("TotalCookieClears"));
                        // Only non-negative stored counts are incremented; a negative one is left
                        // unchanged.
                        if (Counter >= 0)
                        {
                            Counter++;
                            // Written as a string, which Convert.ToInt32 above parses back on the
                            // next call.
                            UserKeyDetails.SetValue("TotalCookieClears", Counter.ToString());
                        }
                        UserKeyDetails.Close();


                    }
                }
                catch (Exception ex)
                {
                    Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearIEHistory-Attributes");
                }
            }
            catch (Exception ex)
            {
                // Catches only failures outside the two inner try blocks, such as in the app-data
                // path lookup.
                Helper.Helper.WriteLogEntries(ex, "BrowserFingerprinting => ClearIEHistory");
            }
        }
    }
}
