using System;
using System.Linq;
using AntiTrackNativeHelper.Model;
using System.IO;
using System.Diagnostics;

namespace AntiTrackNativeHelper.Helper
{
    /// <summary>
    /// Works out the per-edition file names, registry paths, data folders and allowed licence tiers
    /// from the chosen product. Any product not listed falls back to the VelrarenAntiTrack values.
    /// </summary>
    public class GenericHelper : PrivacyCore.Helper.IProductPaths
    {
        public Product tProduct;

        public GenericHelper(Product _product)
        {
            tProduct = _product;
        }

        #region Blank checkers

        /// <summary>
        /// Checks whether Product is Running
        /// </summary>
        /// <returns>True if MainAppName is running; False otherwise</returns>
        public bool IsApplicationRunning()
        {
            try
            {
                // Process names have no extension, so ".exe" is stripped from the main app name
                // before the lookup.
                var processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(GetMainAppName()));
                return (processes?.Any() ?? false);
            }
            catch (Exception ex)
            {
                // A failed process query is reported as not running.
                return false;
            }
        }

        #endregion

        #region Path Getters

        /// <summary>
        /// Gets main app name for respective product.
        /// </summary>
        /// <returns>MainApp (.exe) name for product</returns>
        public string GetMainAppName()
        {
            switch (tProduct)
            {
                case Product.MIDALINAntiTrack:
                    return "MIDALINAntiTrack.exe";
                case Product.EllaLio:
                    return "EllaLioApplication.exe";
                case Product.VelrarenAntiTrack:
                default:
                    return "VelrarenAntiTrackPremium.exe";
            }
        }
        
        /// <summary>
        /// Gets HKCU Registry path for respective product.
        /// </summary>
        /// <returns>HKCU Registry path for product</returns>
        public string GetHKCUPath()
        {
            // All three editions share the Uninstall key path under HKCU and differ only in the
            // final key name.
            try
            {
                switch (tProduct)
                {
                    case Product.EllaLio: return @"Software\Microsoft\Windows\CurrentVersion\Uninstall\TimenVersion";
                    case Product.MIDALINAntiTrack: return @"Software\Microsoft\Windows\CurrentVersion\Uninstall\MIDALINTimenVersion";
                    case Product.VelrarenAntiTrack:
                    default:
                        return @"Software\Microsoft\Windows\CurrentVersion\Uninstall\APTimenVersion";
                }
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets HKLM Wow64 Node Registry path for respective product.
        /// </summary>
        /// <returns>HKLM Wow64(Wow6432Node) Registry path for product</returns>
        public string GetHKLMWow64Path()
        {
            // Key used for a 32-bit install on 64-bit Windows; GetHKLMPath gives the same key
            // outside WOW6432Node.
            try
            {
                switch (tProduct)
                {
                    case Product.EllaLio: return @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\EllaLio";
                    case Product.MIDALINAntiTrack: return @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\MIDALINAntiTrack";
                    case Product.VelrarenAntiTrack:
                    default:
                        return @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\VelrarenAntiTrackPremium";
                }
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets HKLM Registry path for respective product.
        /// </summary>
        /// <returns>HKLM Registry path for product</returns>
        public string GetHKLMPath()
        {
            try
            {
                switch (tProduct)
                {
                    case Product.EllaLio: return @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\EllaLio";
                    case Product.MIDALINAntiTrack: return @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\MIDALINAntiTrack";
                    case Product.VelrarenAntiTrack:
                    default:
                        return @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\VelrarenAntiTrackPremium";
                }
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Gets folder path for respective product.
        /// </summary>
        /// <returns>LocalApp path for product</returns>
        public string GetLocalAppDataPath()
        {
            try
            {
                string tProdName = string.Empty;
                switch (tProduct)
                {
                    case Product.EllaLio:
                        tProdName = "EllaLio";
                        break;
                    case Product.MIDALINAntiTrack:
                        tProdName = "MIDALINAntiTrack";
                        break;
                    case Product.VelrarenAntiTrack:
                    default:
                        tProdName = "VelrarenAntiTrackPremium";
                        break;
                }

                // LOCALAPPDATA is preferred. Without it, the parent of TEMP is used, which is the
                // local app data folder when TEMP has the usual layout.
                if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("LOCALAPPDATA")))
                {
                    return Environment.GetEnvironmentVariable("LOCALAPPDATA") + "\\" + tProdName;
                }
                else
                {
                    // If TEMP is unset too, GetParent throws and the catch returns an empty
                    // string, so every path built on this one becomes relative.
                    return Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName + "\\" + tProdName;
                }
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the DB Path for respective product
        /// </summary>
        /// <returns>DB path for Product</returns>
        public string GetDBPath()
        {
            switch (tProduct)
            {
                default:
                    // All editions share one database file name inside their own Data folder.
                    return this.GetLocalAppDataPath() + @"\Data\MyTestSQLCompactDB.sdf";
            }
        }

        /// <summary>
        /// Gets Application files folder path for respective products - DefaultCookieWhitelist.txt/CookieWhitelist.txt
        /// </summary>
        /// <returns>Files path for product</returns>
        public string GetApplicationFolder()
        {
            // Folder that holds the cookie whitelist files.
            try
            {
                switch (tProduct)
                {
                    case Product.EllaLio:
                        return this.GetLocalAppDataPath() + @"\TrackOFFFiles";
                    case Product.MIDALINAntiTrack:
                        return this.GetLocalAppDataPath() + @"\AVGAntiTrackFiles";
                    case Product.VelrarenAntiTrack:
                    default:
                        return this.GetLocalAppDataPath() + @"\VelrarenAntiTrackPremiumFiles";
                }
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets Cookie Whitelist file path (based on product)
        /// </summary>
        /// <returns>Cookie Whitelist file path for product</returns>
        public string GetCookieWhitelistPath()
        {
            // EllaLio always uses the V5 whitelist. VelrarenAntiTrack uses V5 only if that file
            // exists and otherwise falls back to CookieWhitelist.txt. Other editions always use
            // CookieWhitelist.txt.
            if(tProduct == Product.EllaLio)
            {
                return this.GetApplicationFolder() + @"\CookieWhitelistV5.txt";
            }
            else if (tProduct == Product.VelrarenAntiTrack)
            {
                if (File.Exists(this.GetApplicationFolder() + @"\CookieWhitelistV5.txt"))
                {
                    return this.GetApplicationFolder() + @"\CookieWhitelistV5.txt";
                }
                else
                {
                    return this.GetApplicationFolder() + @"\CookieWhitelist.txt";
                }
            }
            else
            {
                return this.GetApplicationFolder() + @"\CookieWhitelist.txt";
            }
        }

        /// <summary>
        /// Gets Default Cookie Whitelist file path
        /// </summary>
        /// <returns>Default Cookie Whitelist file path</returns>
        public string GetDefaultCookieWhitelistPath()
        {
            return this.GetApplicationFolder() + @"\DefaultCookieWhitelist.txt";
        }

        #endregion

        #region License Specific APIs

        /// <summary>
        /// Gets the allowed license for product
        /// </summary>
        /// <returns>Set of allowed licences</returns>
        public string[] GetAllowedLicense()
        {
            // Returns the lower-case tier names a licence must match. EllaLio allows elite and
            // plus as well as basic and freeunlimited; every other product allows only basic and
            // freeunlimited.
            try
            {
                switch (tProduct)
                {
                    case Product.EllaLio:
                        return "elite|basic|plus|freeunlimited".Split('|');
                    case Product.VelrarenAntiTrack:
                    case Product.MIDALINAntiTrack:
                    default:
                        return "basic|freeunlimited".Split('|');
                }
            }
            catch (Exception ex)
            {
                return new string[] { };
            }
        }

        #endregion

    }
}
