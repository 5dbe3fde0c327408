/*
 * Resolves the edition-specific names, paths, registry locations, language sets and flags from the
 * Products value in the Product field, which each per-edition method switches on at call time.
 * Unknown editions mostly get the EllaLio values, though some methods fall back to an empty
 * string, zero, false or an empty list. Paths are layered: GetLocalAppDataPath is the root for the
 * database, log and application-folder paths, and the whitelist paths sit in the application
 * folder. Install location, filter path and language code are read through
 * PrivacyCore.Instance.RegistryHelper. Methods that catch exceptions log them through
 * PrivacyCore.Instance and return a fallback result instead of rethrowing.
 */
using Microsoft.Win32;
using PrivacyCore.Models.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Globalization;

namespace PrivacyCore.Helper
{
    /// <summary>
    /// Exposes the class to COM with an automatically generated dual interface under a fixed GUID.
    /// With AutoDual the interface layout follows the class's public members, so adding, removing
    /// or reordering public members changes what early-bound COM clients see, and changing the GUID
    /// breaks clients registered against the old identity.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("9786AABC-241A-4FD8-9388-A5A9D867F108")]
    public class Generic : IProductPaths
    {
        /// <summary>
        /// The edition every lookup switches on. It is a public mutable field that is read on each
        /// call and never cached, so assigning a new value changes the results of all later calls
        /// on this instance, including every path built on GetLocalAppDataPath.
        /// </summary>
        public Products Product;
        /// <summary>
        /// Only stores the edition; no path or registry value is resolved until a method is called,
        /// so constructing the object never touches the file system or the registry.
        /// </summary>
        public Generic(Products product)
        {
            Product = product;
        }
        #region

        /// <summary>
        /// Executable name of the main interface process for the edition. Unknown editions get the
        /// EllaLio name.
        /// </summary>
        public string GetMainAppName()
        {
            try
            {
                // Unknown enum values, such as an arbitrary number cast to Products, take the
                // default branch and get the EllaLio executable name.
                switch (Product)
                {
                    case Products.EllaLio:
                        return "EllaLioApplication.exe";
                    case Products.talneniaPrivacyGuardian:
                        return "PrivacyGuardianApplication.exe";
                    case Products.VelrarenAntiTrack:
                        return "VelrarenAntiTrackPremium.exe";
                    case Products.MIDALINAntiTrack:
                        return "MIDALINAntiTrack.exe";
                    case Products.EvviriaPrivacyProtector:
                        return "EvviriaPrivacyProtectorApplication.exe";
                    case Products.PrivaVik:
                        return "PrivaVikApplication.exe";
                    default:
                        return "EllaLioApplication.exe";
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            // Reached only if the try block throws; the caller then receives an empty string, not
            // the EllaLio name that the default case gives.
            return string.Empty;
        }
        /// <summary>
        /// Name of the NF close event: a per-edition prefix followed by
        /// _NF-GLOBAL_CloseApplication. For every edition it differs from the name
        /// GetEventwaithandleName returns, and unlike that method it gives EvviriaPrivacyProtector
        /// a non-empty name. Unknown editions share the EllaLio name, so an unknown value cannot be
        /// told apart from EllaLio by this result.
        /// </summary>
        public string GetEventWaitForNFClose()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                        return "TOATP_NF-GLOBAL_CloseApplication";
                    case Products.talneniaPrivacyGuardian:
                        return "PGTP_NF-GLOBAL_CloseApplication";
                    case Products.VelrarenAntiTrack:
                        return "AVATP_NF-GLOBAL_CloseApplication";
                    case Products.MIDALINAntiTrack:
                        return "AVGATP_NF-GLOBAL_CloseApplication";
                    case Products.EvviriaPrivacyProtector:
                        return "FXATP_NF-GLOBAL_CloseApplication";
                    case Products.PrivaVik:
                        return "QHATP_NF-GLOBAL_CloseApplication";
                    default:
                        return "TOATP_NF-GLOBAL_CloseApplication";
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Name of the global close event for the application. EvviriaPrivacyProtector gets an
        /// empty string, so callers must handle an empty name for that edition.
        /// </summary>
        public string GetEventwaithandleName()
        {
            try
            {
                // Each non-empty name is a per-edition prefix followed by
                // -GLOBAL_CloseApplication, and unknown editions share the EllaLio name.
                switch (Product)
                {
                    case Products.EllaLio:
                        return "TO-GLOBAL_CloseApplication";
                    case Products.talneniaPrivacyGuardian:
                        return "PG-GLOBAL_CloseApplication";
                    case Products.VelrarenAntiTrack:
                        return "AV-GLOBAL_CloseApplication";
                    case Products.MIDALINAntiTrack:
                        return "MIDALIN-GLOBAL_CloseApplication";
                    case Products.EvviriaPrivacyProtector:
                        return "";
                    case Products.PrivaVik:
                        return "QH-GLOBAL_CloseApplication";
                    default:
                        return "TO-GLOBAL_CloseApplication";
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Path relative to HKEY_CURRENT_USER, with no hive prefix, because GetHKCUAppRegistryKey
        /// passes it straight to Registry.CurrentUser.OpenSubKey. Each edition gets its own key
        /// under the per-user Uninstall area, and unknown editions share the EllaLio key.
        /// </summary>
        public string GetHKCUPath()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                        return @"Software\Microsoft\Windows\CurrentVersion\Uninstall\ElvedorVersion";
                    case Products.talneniaPrivacyGuardian:
                        return @"Software\Microsoft\Windows\CurrentVersion\Uninstall\PGElvedorVersion";
                    case Products.VelrarenAntiTrack:
                        return @"Software\Microsoft\Windows\CurrentVersion\Uninstall\APElvedorVersion";
                    case Products.MIDALINAntiTrack:
                        return @"Software\Microsoft\Windows\CurrentVersion\Uninstall\MIDALINElvedorVersion";
                    case Products.EvviriaPrivacyProtector:
                        return @"Software\Microsoft\Windows\CurrentVersion\Uninstall\FPPElvedorVersion";
                    case Products.PrivaVik:
                        return @"Software\Microsoft\Windows\CurrentVersion\Uninstall\QHElvedorVersion";
                    default:
                        return @"Software\Microsoft\Windows\CurrentVersion\Uninstall\ElvedorVersion";
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Uninstall key in the 32-bit registry view of HKEY_LOCAL_MACHINE on 64-bit Windows.
        /// GetHKLMAppRegistryKey tries this path first and falls back to GetHKLMPath; for each
        /// edition the last segment is the same in both methods, so either view leads to the same
        /// named entry.
        /// </summary>
        public string GetHKLMWow64Path()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                        return @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\EllaLio";
                    case Products.talneniaPrivacyGuardian:
                        return @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\PrivacyGuardian";
                    case Products.VelrarenAntiTrack:
                        return @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\VelrarenAntiTrackPremium";
                    case Products.MIDALINAntiTrack:
                        return @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\MIDALINAntiTrack";
                    case Products.EvviriaPrivacyProtector:
                        return @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\EvviriaPrivacyProtector";
                    case Products.PrivaVik:
                        return @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\PrivaVik";
                    default:
                        return @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\EllaLio";
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Native-view counterpart of GetHKLMWow64Path; within this class it is opened only when
        /// the WOW6432Node key cannot be. The key names match the strings GetAppFolderName returns
        /// for each edition.
        /// </summary>
        public string GetHKLMPath()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                        return @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\EllaLio";
                    case Products.talneniaPrivacyGuardian:
                        return @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\PrivacyGuardian";
                    case Products.VelrarenAntiTrack:
                        return @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\VelrarenAntiTrackPremium";
                    case Products.MIDALINAntiTrack:
                        return @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\MIDALINAntiTrack";
                    case Products.EvviriaPrivacyProtector:
                        return @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\EvviriaPrivacyProtector";
                    case Products.PrivaVik:
                        return @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\PrivaVik";
                    default:
                        return @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\EllaLio";
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Per-user data root that the database, log and application-folder paths build on: the
        /// LOCALAPPDATA folder plus an edition folder. The folder names match GetAppFolderName but
        /// are repeated here, so renaming one without the other makes the data root and the folder
        /// name disagree.
        /// </summary>
        public string GetLocalAppDataPath()
        {
            try
            {
                string LocalFolderName = string.Empty;
                switch (Product)
                {
                    case Products.EllaLio:
                        LocalFolderName = "EllaLio";
                        break;
                    case Products.talneniaPrivacyGuardian:
                        LocalFolderName = "PrivacyGuardian";
                        break;
                    case Products.VelrarenAntiTrack:
                        LocalFolderName = "VelrarenAntiTrackPremium";
                        break;
                    case Products.MIDALINAntiTrack:
                        LocalFolderName = "MIDALINAntiTrack";
                        break;
                    case Products.EvviriaPrivacyProtector:
                        LocalFolderName = "EvviriaPrivacyProtector";
                        break;
                    case Products.PrivaVik:
                        LocalFolderName = "PrivaVik";
                        break;
                    default:
                        LocalFolderName = "EllaLio";
                        break;
                }

                // An unset or empty LOCALAPPDATA would otherwise produce a root-relative path such
                // as \EllaLio, because concatenating null gives an empty string, so the code falls
                // back to TEMP.
                if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("LOCALAPPDATA")))
                {
                    return Environment.GetEnvironmentVariable("LOCALAPPDATA") + "\\" + LocalFolderName;
                }
                else
                {
                    // The fallback takes the parent of TEMP, so a TEMP of ...\AppData\Local\Temp
                    // gives ...\AppData\Local\PrivaVik for PrivaVik. If TEMP is also unset,
                    // Directory.GetParent receives null and throws ArgumentNullException, which
                    // the catch turns into an empty string.
                    return Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName + "\\" + LocalFolderName;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            // An empty result flows into every derived path, so GetDBPath, GetApplicationFolder
            // and the log paths then produce strings that start with a backslash rather than a
            // folder under the user profile.
            return string.Empty;
        }
        /// <summary>
        /// Key paired with the database file from GetDBPath. Every edition except
        /// talneniaPrivacyGuardian, unknown values included, returns the same string. There is no
        /// try block, so this method cannot log or substitute a fallback.
        /// </summary>
        public string GetDBKey()
        {
            switch (Product)
            {
                case Products.EllaLio:
                    return "<DB_KEY>";
                case Products.talneniaPrivacyGuardian:
                    return "<PG_DB_KEY>";
                case Products.VelrarenAntiTrack:
                    return "<DB_KEY>";
                case Products.MIDALINAntiTrack:
                    return "<DB_KEY>";
                case Products.EvviriaPrivacyProtector:
                    return "<DB_KEY>";
                case Products.PrivaVik:
                    return "<DB_KEY>";
                default:
                    return "<DB_KEY>";
            }
        }
        /// <summary>
        /// Database file under the Data subfolder of the data root. talneniaPrivacyGuardian and
        /// PrivaVik have their own file names and the rest share one, but each still lives in its
        /// own edition folder, so PrivaVik resolves to ...\Local\PrivaVik\Data\PrivaVik.sdf.
        /// LocalAppDataValid checks that this file exists.
        /// </summary>
        public string GetDBPath()
        {
            switch (Product)
            {
                case Products.EllaLio:
                    return GetLocalAppDataPath() + "\\Data\\MyTestSQLCompactDB.sdf";
                case Products.talneniaPrivacyGuardian:
                    return GetLocalAppDataPath() + "\\Data\\PrivacyGuardianDB.sdf";
                case Products.VelrarenAntiTrack:
                    return GetLocalAppDataPath() + "\\Data\\MyTestSQLCompactDB.sdf";
                case Products.MIDALINAntiTrack:
                    return GetLocalAppDataPath() + "\\Data\\MyTestSQLCompactDB.sdf";
                case Products.EvviriaPrivacyProtector:
                    return GetLocalAppDataPath() + "\\Data\\MyTestSQLCompactDB.sdf";
                case Products.PrivaVik:
                    return GetLocalAppDataPath() + "\\Data\\PrivaVik.sdf";
                default:
                    return GetLocalAppDataPath() + "\\Data\\MyTestSQLCompactDB.sdf";
            }
        }
        /// <summary>
        /// Folder for the edition's working files: a subfolder named after the edition with a Files
        /// suffix inside the data root, for example ...\Local\EllaLio\EllaLioFiles. Both cookie
        /// whitelist paths are built from it.
        /// </summary>
        public string GetApplicationFolder()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                        return GetLocalAppDataPath() + "\\EllaLioFiles";
                    case Products.talneniaPrivacyGuardian:
                        return GetLocalAppDataPath() + "\\PrivacyGuardianFiles";
                    case Products.VelrarenAntiTrack:
                        return GetLocalAppDataPath() + "\\VelrarenAntiTrackPremiumFiles";
                    case Products.MIDALINAntiTrack:
                        return GetLocalAppDataPath() + "\\MIDALINAntiTrackFiles";
                    case Products.EvviriaPrivacyProtector:
                        return GetLocalAppDataPath() + "\\EvviriaPrivacyProtectorFiles";
                    case Products.PrivaVik:
                        return GetLocalAppDataPath() + "\\PrivaVikFiles";
                    default:
                        return GetLocalAppDataPath() + "\\EllaLioFiles";
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// EllaLio and VelrarenAntiTrack read the V5 whitelist file name. The other editions read
        /// CookieWhitelist.txt. Both live in GetApplicationFolder.
        /// </summary>
        public string GetCookieWhitelistPath()
        {
            if (Product == Products.EllaLio || Product == Products.VelrarenAntiTrack)
            {
                return GetApplicationFolder() + "\\CookieWhitelistV5.txt";
            }
            else
            {
                return GetApplicationFolder() + "\\CookieWhitelist.txt";
            }
        }
        /// <summary>
        /// Unlike GetCookieWhitelistPath, the file name is the same for every edition; only the
        /// folder differs, because it comes from GetApplicationFolder.
        /// </summary>
        public string GetDefaultCookieWhitelistPath()
        {
            return GetApplicationFolder() + "\\DefaultCookieWhitelist.txt";
        }
        /// <summary>
        /// Log folder under the data root. GetVPNLogFilePath builds the same folder path on its own
        /// instead of calling this method, so the two must change together.
        /// </summary>
        public string GetErrorLogLocation()
        {
            return GetLocalAppDataPath() + "\\Log";
        }

        /// <summary>
        /// VPN log file inside the Log folder of the data root. For EllaLio the result is
        /// ...\Local\EllaLio\Log\ellaliovpn.log, and unknown editions resolve to that same path
        /// because both the folder and the file name default to EllaLio.
        /// </summary>
        public string GetVPNLogFilePath()
        {
            try
            {
                string fileName = string.Empty;
                switch (Product)
                {
                    case Products.EllaLio:
                        fileName = "ellaliovpn.log";
                        break;
                    case Products.talneniaPrivacyGuardian:
                        fileName = "privacyguardianvpn.log";
                        break;
                    case Products.VelrarenAntiTrack:
                        fileName = "avastantitrackvpn.log";
                        break;
                    case Products.MIDALINAntiTrack:
                        fileName = "avgantitrackvpn.log";
                        break;
                    case Products.EvviriaPrivacyProtector:
                        fileName = "foxitvpn.log";
                        break;
                    case Products.PrivaVik:
                        fileName = "privavikvpn.log";
                        break;
                    default:
                        fileName = "ellaliovpn.log";
                        break;
                }

                // Only builds the string; nothing here creates the Log folder or the file.
                return GetLocalAppDataPath() + "\\Log\\" + fileName;
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Per-category threshold values keyed by category name. Every edition case falls through
        /// to default, so all editions, known or not, get the same six entries. A new dictionary is
        /// built on each call, so a caller may modify it without affecting later calls. Lookups use
        /// the default case-sensitive comparer, so socialMedia must be spelled exactly.
        /// </summary>
        public Dictionary<string, int> GetCategoryThreshold()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                    case Products.talneniaPrivacyGuardian:
                    case Products.VelrarenAntiTrack:
                    case Products.MIDALINAntiTrack:
                    case Products.EvviriaPrivacyProtector:
                    case Products.PrivaVik:
                    default:
                        return new Dictionary<string, int>()
                        {
                            {"generic", 60},
                            {"news", 30},
                            {"socialMedia", 30},
                            {"finance", 30},
                            {"government", 30},
                            {"EllaLioTestTracker", 60},
                        };
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            // null rather than an empty dictionary signals failure, so callers must check before
            // indexing.
            return null;
        }
        /// <summary>
        /// Process names in the HTTP list, the same for every edition. Compared with
        /// GetHttpsAllowedBrowsers this list also holds firefox.exe. Names are lower-case and a new
        /// array is returned on each call.
        /// </summary>
        public string[] GetHttpAllowedBrowsers()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                    case Products.talneniaPrivacyGuardian:
                    case Products.VelrarenAntiTrack:
                    case Products.MIDALINAntiTrack:
                    case Products.EvviriaPrivacyProtector:
                    case Products.PrivaVik:
                    default:
                        return new string[] { "chrome.exe", "firefox.exe", "opera.exe", "microsoftedgecp.exe", "iexplore.exe" };
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return new string[] { };
        }
        /// <summary>
        /// HTTPS counterpart of GetHttpAllowedBrowsers with four names instead of five; firefox.exe
        /// is the only one left out.
        /// </summary>
        public string[] GetHttpsAllowedBrowsers()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                    case Products.talneniaPrivacyGuardian:
                    case Products.VelrarenAntiTrack:
                    case Products.MIDALINAntiTrack:
                    case Products.EvviriaPrivacyProtector:
                    case Products.PrivaVik:
                    default:
                        return new string[] { "chrome.exe", "opera.exe", "microsoftedgecp.exe", "iexplore.exe" };
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return new string[] { };
        }
        /// <summary>
        /// Folder name of the edition. GetLocalAppFolderName appends it to a local app data path,
        /// and the strings match those hard-coded in GetLocalAppDataPath and GetHKLMPath.
        /// </summary>
        public string GetAppFolderName()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                        return "EllaLio";
                    case Products.talneniaPrivacyGuardian:
                        return "PrivacyGuardian";
                    case Products.VelrarenAntiTrack:
                        return "VelrarenAntiTrackPremium";
                    case Products.MIDALINAntiTrack:
                        return "MIDALINAntiTrack";
                    case Products.EvviriaPrivacyProtector:
                        return "EvviriaPrivacyProtector";
                    case Products.PrivaVik:
                        return "PrivaVik";
                    default:
                        return "EllaLio";
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Returns the same string as GetAppFolderName for every edition. It differs from
        /// GetProductName, which uses spaced names for four editions, and from GetGA_AppName for
        /// VelrarenAntiTrack.
        /// </summary>
        public string GetAppName()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                        return "EllaLio";
                    case Products.talneniaPrivacyGuardian:
                        return "PrivacyGuardian";
                    case Products.VelrarenAntiTrack:
                        return "VelrarenAntiTrackPremium";
                    case Products.MIDALINAntiTrack:
                        return "MIDALINAntiTrack";
                    case Products.EvviriaPrivacyProtector:
                        return "EvviriaPrivacyProtector";
                    case Products.PrivaVik:
                        return "PrivaVik";
                    default:
                        return "EllaLio";
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Licence tier names accepted by the edition. An empty array is returned for
        /// talneniaPrivacyGuardian, EvviriaPrivacyProtector, unknown editions and any exception, so
        /// callers cannot tell these cases apart.
        /// </summary>
        public string[] GetAllowedLicense()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                        return new string[] { "elite", "basic", "plus", "freeunlimited" };
                    case Products.talneniaPrivacyGuardian:
                        return new string[] { };
                    case Products.VelrarenAntiTrack:
                    case Products.MIDALINAntiTrack:
                        return new string[] { "basic", "freeunlimited" };
                    case Products.EvviriaPrivacyProtector:
                        return new string[] { };
                    case Products.PrivaVik:
                        return new string[] { "basic", "freeunlimited" };
                    default:
                        return new string[] { };
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return new string[] { };
        }

        /// <summary>
        /// Check whether the database is available or not
        /// </summary>
        /// <returns>True/False</returns>
        public bool LocalAppDataValid()
        {
            try
            {
                // Both the data root folder and the database file must exist. The directory check
                // runs first and short-circuits, and each check recomputes its path from the
                // current Product, so when LOCALAPPDATA and TEMP are both unset the empty root
                // fails Directory.Exists and the method returns false.
                if (!Directory.Exists(GetLocalAppDataPath()) || !File.Exists(GetDBPath()))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return false;
        }
        /// <summary>
        /// Joins the local app data path from PrivacyCore.Instance.CommonHelper with
        /// GetAppFolderName. When Instance is null the null-conditional yields null, which
        /// concatenation treats as empty, so the result is just a backslash followed by the folder
        /// name.
        /// </summary>
        public string GetLocalAppFolderName()
        {
            try
            {
                return PrivacyCore.Instance?.CommonHelper.GetLocalAppDataPath() + "\\" + GetAppFolderName();
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Installer language as a Windows LCID, for example 1033. talneniaPrivacyGuardian reads it
        /// from the per-user key; the other editions read it from HKLM.
        /// </summary>
        public int GetLanguageCode()
        {
            try
            {
                // English is both the starting value and every fallback, so a missing, empty or
                // non-numeric InstallerLanguage value resolves to the English code.
                int languageCode = (int)Language.English;
                if (Product == Products.talneniaPrivacyGuardian)
                {
                    // int.TryParse sets languageCode to 0 when it fails, so English has to be
                    // reassigned afterwards. Convert.ToString turns a null registry value into an
                    // empty string, which fails the parse. Any integer that does parse, such as
                    // 1031, is returned as it is, without a check against the Language values.
                    if (!int.TryParse(Convert.ToString(PrivacyCore.Instance?.RegistryHelper?.GetHKCUKeyValue("InstallerLanguage")), out languageCode)) languageCode = (int)Language.English;
                }
                else
                {
                    if (!int.TryParse(Convert.ToString(PrivacyCore.Instance?.RegistryHelper?.GetHKLMKeyValue("InstallerLanguage")), out languageCode)) languageCode = (int)Language.English;
                }
                return languageCode;
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            // Exceptions also give English, the same value a missing registry entry produces.
            return (int)Language.English;
        }
        /// <summary>
        /// Maps the current culture's two-letter ISO language name to a Language code. The checks
        /// run in a fixed order and the first substring match returns, so a culture whose
        /// two-letter name is de yields German.
        /// </summary>
        public int CheckMachineLanguage()
        {
            try
            {
                //finding machine language
                string machineLanguage = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                // A blank name is treated as en, and the value is lower-cased and trimmed before
                // matching, so every comparison below is made against lower-case text.
                machineLanguage = string.IsNullOrWhiteSpace(machineLanguage) ? "en" : machineLanguage.ToLower().Trim();

                // Contains rather than equality means any name holding these letters matches, and
                // because each match returns at once, a name matching several entries gets the
                // earliest one in this list.
                if ((machineLanguage.Contains("en")))
                {
                    return (int)Language.English;
                }
                if ((machineLanguage.Contains("de")))
                {
                    return (int)Language.German;
                }
                if ((machineLanguage.Contains("es")))
                {
                    return (int)Language.Spanish;
                }
                if ((machineLanguage.Contains("fr")))
                {
                    return (int)Language.French;
                }
                if ((machineLanguage.Contains("it")))
                {
                    return (int)Language.Italian;
                }
                if ((machineLanguage.Contains("ja")))
                {
                    return (int)Language.Japanese;
                }
                if ((machineLanguage.Contains("nl")))
                {
                    return (int)Language.Dutch;
                }
                if ((machineLanguage.Contains("pl")))
                {
                    return (int)Language.Polish;
                }
                if ((machineLanguage.Contains("ru")))
                {
                    return (int)Language.Russian;
                }
                if ((machineLanguage.Contains("zh")))
                {
                    return (int)Language.Chinese;
                }
                if ((machineLanguage.Contains("ar")))
                {
                    return (int)Language.Arabic;
                }
                if ((machineLanguage.Contains("zh-CHT")))
                {
                    return (int)Language.ChineseTraditional;
                }
                if ((machineLanguage.Contains("cs")))
                {
                    return (int)Language.Czech;
                }
                if ((machineLanguage.Contains("da")))
                {
                    return (int)Language.Danish;
                }
                if ((machineLanguage.Contains("fi")))
                {
                    return (int)Language.Finnish;
                }
                if ((machineLanguage.Contains("hu")))
                {
                    return (int)Language.Hungarian;
                }
                if ((machineLanguage.Contains("ko")))
                {
                    return (int)Language.Korean;
                }
                if ((machineLanguage.Contains("no")))
                {
                    return (int)Language.Norwegian;
                }
                if ((machineLanguage.Contains("pt-BR")))
                {
                    return (int)Language.Portuguese;
                }
                if ((machineLanguage.Contains("sk")))
                {
                    return (int)Language.Slovak;
                }
                if ((machineLanguage.Contains("sv")))
                {
                    return (int)Language.Swedish;
                }
                if ((machineLanguage.Contains("tr")))
                {
                    return (int)Language.Turkish;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            // Reached both after an exception and when no check matched, so any culture not listed
            // resolves to English.
            return (int)Language.English;
        }
        /// <summary>
        /// Base name for the system-start entry. Unlike most lookups here, an unknown edition gets
        /// an empty string instead of the EllaLio name, so callers must handle an empty name.
        /// </summary>
        public string GetFileNameForSystemStart()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                        return "EllaLioStart";
                    case Products.talneniaPrivacyGuardian:
                        return "PrivacyGuardianStart";
                    case Products.VelrarenAntiTrack:
                        return "VelrarenAntiTrackPremiumStart";
                    case Products.MIDALINAntiTrack:
                        return "MIDALINAntiTrackStart";
                    case Products.EvviriaPrivacyProtector:
                        return "EvviriaPrivacyProtectorStart";
                    case Products.PrivaVik:
                        return "PrivaVikStart";
                    default:
                        return string.Empty;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Counts entries under a folder: with isFile true it counts every file in the whole tree,
        /// with isFile false only the immediate subfolders. A blank, missing or non-directory path
        /// gives 0. Any exception during enumeration, such as an inaccessible subfolder, is logged
        /// and also gives 0, because totalItem is assigned only after Count completes.
        /// </summary>
        public int GetFolderTotalSize(string path, bool isFile)
        {
            int totalItem = 0;
            try
            {
                // Only double-quote characters are trimmed, from both ends, so a value such as
                // "C:\Data" in quotes is checked as C:\Data. A blank or null path becomes empty,
                // which Directory.Exists rejects.
                path = string.IsNullOrWhiteSpace(path) ? string.Empty : path.Trim(new char[] { '"' });

                if (Directory.Exists(path))
                {
                    if (isFile)
                    {
                        // Files are enumerated lazily and counted without being collected into a
                        // list, so a large tree is not held in memory at once.
                        totalItem = Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories).Count();
                    }
                    else
                    {
                        // Only direct children are counted here; folders nested below them are
                        // not.
                        totalItem = Directory.EnumerateDirectories(path, "*", SearchOption.TopDirectoryOnly).Count();
                    }
                }

            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
            return totalItem;
        }

        /// <summary>
        /// Display name with spaces, unlike GetAppName. EllaLio and unknown editions share the
        /// final branch.
        /// </summary>
        public string GetProductName()
        {
            try
            {
                switch (Product)
                {
                    case Products.talneniaPrivacyGuardian:
                        return "Privacy Guardian";
                    case Products.VelrarenAntiTrack:
                        return "Velraren AntiTrack";
                    case Products.MIDALINAntiTrack:
                        return "MIDALIN AntiTrack";
                    case Products.EvviriaPrivacyProtector:
                        return "Evviria Privacy Protector";
                    case Products.PrivaVik:
                        return "PrivaVik";
                    case Products.EllaLio:
                    default:
                        return "EllaLio";
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Opens the edition's HKLM uninstall key, trying the WOW6432Node path read-only first and
        /// then the native path with write access. The caller receives an open RegistryKey that it
        /// must dispose, or null when neither key exists or opening fails, and whether the key is
        /// writable depends on which path succeeded.
        /// </summary>
        public RegistryKey GetHKLMAppRegistryKey()
        {
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(GetHKLMWow64Path(), false);
                if (key == null)
                {
                    // Reached only when the first key is absent. OpenSubKey returns null rather
                    // than throwing for a missing key, so a null here is passed on to the caller.
                    key = Registry.LocalMachine.OpenSubKey(GetHKLMPath(), true);
                }
                return key;
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return null;
        }
        /// <summary>
        /// Opens the per-user key from GetHKCUPath with write access. OpenSubKey returns null when
        /// the key does not exist, and the caller owns and must dispose any key returned.
        /// </summary>
        public RegistryKey GetHKCUAppRegistryKey()
        {
            try
            {
                return Registry.CurrentUser.OpenSubKey(GetHKCUPath(), true);
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return null;
        }
        /// <summary>
        /// Shortcut base name. VelrarenAntiTrack, MIDALINAntiTrack and EvviriaPrivacyProtector
        /// return an empty string, so callers must handle that case.
        /// </summary>
        public string GetShortcutAppName()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                        return "EllaLio";
                    case Products.talneniaPrivacyGuardian:
                        return "PrivacyGuardian";
                    case Products.VelrarenAntiTrack:
                        return "";
                    case Products.MIDALINAntiTrack:
                        return "";
                    case Products.EvviriaPrivacyProtector:
                        return "";
                    case Products.PrivaVik:
                        return "PrivaVik";
                    default:
                        return "EllaLio";
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Analytics tracking identifier. Only EllaLio and VelrarenAntiTrack return a non-empty
        /// value; every other edition, unknown values included, returns an empty string.
        /// </summary>
        public string GetTrackingID()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                        return "<GA_TRACKING_ID>";
                    case Products.talneniaPrivacyGuardian:
                        return "";
                    case Products.VelrarenAntiTrack:
                        return "<GA_TRACKING_ID_2>";
                    case Products.MIDALINAntiTrack:
                        return "";
                    case Products.EvviriaPrivacyProtector:
                        return "";
                    case Products.PrivaVik:
                        return "";
                    default:
                        return string.Empty;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Protocol version as text. Each edition gets 1 or 0, and unknown editions get 0. The
        /// catch path returns an empty string rather than either value, so callers that parse the
        /// result must handle empty text.
        /// </summary>
        public string GetProtocolVersion()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                        return "1";
                    case Products.talneniaPrivacyGuardian:
                        return "0";
                    case Products.VelrarenAntiTrack:
                        return "1";
                    case Products.MIDALINAntiTrack:
                        return "1";
                    case Products.EvviriaPrivacyProtector:
                        return "0";
                    case Products.PrivaVik:
                        return "1";
                    default:
                        return "0";
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Age limit, in months, for deleting old data. MIDALINAntiTrack keeps 12 months. Unknown
        /// editions return 0.
        /// </summary>
        public int GetMonthCountToDeleteOldData()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                        return 3;
                    case Products.talneniaPrivacyGuardian:
                        return 3;
                    case Products.VelrarenAntiTrack:
                        return 3;
                    case Products.MIDALINAntiTrack:
                        return 12;
                    case Products.EvviriaPrivacyProtector:
                        return 3;
                    case Products.PrivaVik:
                        return 3;
                    default:
                        return 0;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
            return 0;
        }
        /// <summary>
        /// Languages offered for the edition, in the order they are added. EllaLio,
        /// EvviriaPrivacyProtector and PrivaVik get the same ten. talneniaPrivacyGuardian gets ten
        /// with ChineseTraditional in place of Polish. VelrarenAntiTrack and MIDALINAntiTrack get
        /// twenty-one.
        /// </summary>
        public List<Language> GetLanguages()
        {
            // The list is created before the try block, so the caller never receives null. An
            // unknown edition matches no case and gets an empty list.
            List<Language> list = new List<Language>();
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                    case Products.EvviriaPrivacyProtector:
                        list.Add(Language.German);
                        list.Add(Language.English);
                        list.Add(Language.Spanish);
                        list.Add(Language.French);
                        list.Add(Language.Italian);
                        list.Add(Language.Japanese);
                        list.Add(Language.Dutch);
                        list.Add(Language.Polish);
                        list.Add(Language.Russian);
                        list.Add(Language.Chinese);
                        break;
                    case Products.VelrarenAntiTrack:
                    case Products.MIDALINAntiTrack:
                        list.Add(Language.ChineseTraditional);
                        list.Add(Language.Czech);
                        list.Add(Language.Danish);
                        list.Add(Language.German);
                        list.Add(Language.English);
                        list.Add(Language.Finnish);
                        list.Add(Language.Spanish);
                        list.Add(Language.French);
                        list.Add(Language.Hungarian);
                        list.Add(Language.Italian);
                        list.Add(Language.Japanese);
                        list.Add(Language.Korean);
                        list.Add(Language.Dutch);
                        list.Add(Language.Norwegian);
                        list.Add(Language.Polish);
                        list.Add(Language.Portuguese);
                        list.Add(Language.Russian);
                        list.Add(Language.Slovak);
                        list.Add(Language.Swedish);
                        list.Add(Language.Turkish);
                        list.Add(Language.Chinese);
                        break;
                    case Products.talneniaPrivacyGuardian:
                        list.Add(Language.German);
                        list.Add(Language.English);
                        list.Add(Language.Spanish);
                        list.Add(Language.French);
                        list.Add(Language.Italian);
                        list.Add(Language.Japanese);
                        list.Add(Language.Dutch);
                        list.Add(Language.Russian);
                        list.Add(Language.Chinese);
                        list.Add(Language.ChineseTraditional);
                        break;
                    case Products.PrivaVik:
                        list.Add(Language.German);
                        list.Add(Language.English);
                        list.Add(Language.Spanish);
                        list.Add(Language.French);
                        list.Add(Language.Italian);
                        list.Add(Language.Japanese);
                        list.Add(Language.Dutch);
                        list.Add(Language.Polish);
                        list.Add(Language.Russian);
                        list.Add(Language.Chinese);
                        break;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
            return list;
        }
        /// <summary>
        /// Name of the filter component for the edition. The switch has no default, so an unknown
        /// edition leaves it without returning and gets the empty string below instead of the
        /// EllaLio name.
        /// </summary>
        public string GetNetFilterAppName()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                        return "EllaLioPrivacyFilter";
                    case Products.talneniaPrivacyGuardian:
                        return "PrivacyGuardianFilter";
                    case Products.VelrarenAntiTrack:
                        return "VelrarenAntiTrackPremiumFilter";
                    case Products.MIDALINAntiTrack:
                        return "MIDALINAntiTrackFilter";
                    case Products.EvviriaPrivacyProtector:
                        return "EvviriaPrivacyFilter";
                    case Products.PrivaVik:
                        return "PrivaVikPrivacyFilter";
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
            // Also the result when the try block throws.
            return string.Empty;
        }
        /// <summary>
        /// Full path to the filter executable. talneniaPrivacyGuardian builds it from the per-user
        /// install location plus a fixed relative path. The other editions read the complete path
        /// from a named HKLM value. EvviriaPrivacyProtector has no case of its own and falls into
        /// the EllaLio branch.
        /// </summary>
        public string GetFilterPath()
        {
            try
            {
                switch (Product)
                {
                    case Products.talneniaPrivacyGuardian:
                        // If PrivacyCore.Instance or its RegistryHelper is null, the
                        // null-conditional chain skips the rest of the member access, and the
                        // concatenation then yields only the relative \NetFilter part.
                        return PrivacyCore.Instance?.RegistryHelper?.GetHKCUKeyValue("InstallLocation").String() + "\\NetFilter\\PrivacyGuardianFilter.exe";
                    case Products.VelrarenAntiTrack:
                        return PrivacyCore.Instance?.RegistryHelper?.GetHKLMKeyValue("VelrarenAntiTrackPremiumFilter").String();
                    case Products.MIDALINAntiTrack:
                        return PrivacyCore.Instance?.RegistryHelper?.GetHKLMKeyValue("MIDALINAntiTrackFilter").String();
                    case Products.PrivaVik:
                        return PrivacyCore.Instance?.RegistryHelper?.GetHKLMKeyValue("PrivaVikFilter").String();
                    case Products.EllaLio:
                    default:
                        return PrivacyCore.Instance?.RegistryHelper?.GetHKLMKeyValue("EllaLioFilter").String();
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Culture code for a Language. Most results are two-letter ISO codes, but English returns
        /// en-us and Norwegian returns nb. Both Chinese variants share zh, so zh cannot be mapped
        /// back to one of them. Unmapped values also return en-us.
        /// </summary>
        public string GetTwoLetterLanguageCode(Language language)
        {
            try
            {
                switch (language)
                {
                    case Language.German:
                        return "de";
                    case Language.English:
                        return "en-us";
                    case Language.Spanish:
                        return "es";
                    case Language.French:
                        return "fr";
                    case Language.Italian:
                        return "it";
                    case Language.Japanese:
                        return "ja";
                    case Language.Dutch:
                        return "nl";
                    case Language.Russian:
                        return "ru";
                    case Language.ChineseTraditional:
                    case Language.Chinese:
                        return "zh";
                    case Language.Czech:
                        return "cs";
                    case Language.Danish:
                        return "da";
                    case Language.Finnish:
                        return "fi";
                    case Language.Hungarian:
                        return "hu";
                    case Language.Korean:
                        return "ko";
                    case Language.Norwegian:
                        return "nb";
                    case Language.Polish:
                        return "pl";
                    case Language.Portuguese:
                        return "pt";
                    case Language.Slovak:
                        return "sk";
                    case Language.Swedish:
                        return "sv";
                    case Language.Turkish:
                        return "tr";
                    default:
                        return "en-us";
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
            return "en-us";
        }

        /// <summary>
        /// Scores the scheduler strings: 168 scores 5, falling to 0 for 1. Any other text,
        /// including null and an empty string, takes the default and scores 6, above every listed
        /// value. Matching is exact, so 24 with a surrounding space also scores 6. The catch
        /// returns 0, the same score as 1.
        /// </summary>
        public int GetCookieSchedulerScore(string scheduler)
        {
            try
            {
                switch (scheduler)
                {
                    case "168":
                        return 5;
                    case "24":
                        return 4;
                    case "12":
                        return 3;
                    case "6":
                        return 2;
                    case "3":
                        return 1;
                    case "1":
                        return 0;
                    default:
                        return 6;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return 0;
        }
        /// <summary>
        /// Editions talneniaPrivacyGuardian, MIDALINAntiTrack and EvviriaPrivacyProtector return
        /// false, while the remaining editions and any unknown value return true. The catch returns
        /// false, the opposite of the unknown-edition default.
        /// </summary>
        public bool IsToInstallVCPlus()
        {
            try
            {
                switch (Product)
                {
                    case Products.talneniaPrivacyGuardian:
                    case Products.MIDALINAntiTrack:
                    case Products.EvviriaPrivacyProtector:
                        return false;
                    case Products.EllaLio:
                    case Products.VelrarenAntiTrack:
                    case Products.PrivaVik:
                    default:
                        return true;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
            return false;
        }
        /// <summary>
        /// True only for VelrarenAntiTrack, MIDALINAntiTrack and EvviriaPrivacyProtector. PrivaVik
        /// has no case of its own and, like unknown editions, gets false from the default.
        /// </summary>
        public bool IsExtensionRequiredForObfuscation()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                    case Products.talneniaPrivacyGuardian:
                        return false;
                    case Products.VelrarenAntiTrack:
                    case Products.MIDALINAntiTrack:
                    case Products.EvviriaPrivacyProtector:
                        return true;
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return false;
        }

        /// <summary>
        /// Install folder with surrounding double quotes removed. talneniaPrivacyGuardian reads it
        /// from HKCU; all other editions read it from HKLM.
        /// </summary>
        public string GetAppPath()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                    case Products.VelrarenAntiTrack:
                    case Products.EvviriaPrivacyProtector:
                    case Products.PrivaVik:
                    default:
                        // Both branches read InstallLocation and trim double quotes from each end.
                        // If PrivacyCore.Instance or RegistryHelper is null the whole chain
                        // short-circuits, so this method can return null and not only an empty
                        // string.
                        return PrivacyCore.Instance?.RegistryHelper?.GetHKLMKeyValue("InstallLocation").String().Trim(new char[] { '"' });
                    case Products.talneniaPrivacyGuardian:
                        return PrivacyCore.Instance?.RegistryHelper?.GetHKCUKeyValue("InstallLocation").String().Trim(new char[] { '"' });
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Application name sent with analytics. VelrarenAntiTrack uses a spaced form that differs
        /// from GetAppName.
        /// </summary>
        public string GetGA_AppName()
        {
            try
            {
                switch (Product)
                {
                    case Products.EllaLio:
                        return "EllaLio";
                    case Products.talneniaPrivacyGuardian:
                        return "PrivacyGuardian";
                    case Products.VelrarenAntiTrack:
                        return "Velraren AntiTrack Premium";
                    case Products.MIDALINAntiTrack:
                        return "MIDALINAntiTrack";
                    case Products.EvviriaPrivacyProtector:
                        return "EvviriaPrivacyProtector";
                    case Products.PrivaVik:
                        return "PrivaVik";
                    default:
                        return "EllaLio";
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// The date a stored value holds when it is written as a date; null for epoch numbers,
        /// empty values and other text.
        /// </summary>
        public static DateTime? ValidateValueToDateFormat(string value)
        {
            // Text that parses as a number is rejected before any date parsing, so a stored epoch
            // value such as 1500000000 returns null. Number parsing here uses the current culture.
            if (string.IsNullOrWhiteSpace(value) || double.TryParse(value, out double number))
            {
                return null;
            }
            // The cultures of Extensions.ToLocalDateTime, in its order.
            foreach (var culture in new[] { CultureInfo.CurrentUICulture, CultureInfo.CurrentCulture, CultureInfo.InvariantCulture, CultureInfo.CreateSpecificCulture("nl-NL") })
            {
                // Cultures are tried in order and the first successful parse wins, so for a value
                // whose day and month could be read either way the current UI culture decides.
                // nl-NL is consulted only when the three earlier cultures all fail, and text that
                // no culture accepts returns null.
                if (DateTime.TryParse(value, culture, DateTimeStyles.None, out DateTime date))
                {
                    return date;
                }
            }
            return null;
        }
        #endregion
    }
}
