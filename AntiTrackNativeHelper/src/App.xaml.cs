/*
 * Matches the command-line arguments the app starts with against known extension ids to pick a
 * browser and a product, then builds the shared helpers for that product. Application_Startup
 * walks the arguments and stops at the first one that holds an id from the Chrome, Firefox or
 * Opera list. GetProduct then maps that same argument to a product through a second set of lists.
 * The results sit in static fields, so other code reads them through App, and any exception during
 * startup is swallowed, leaving the fields null.
 */
using AntiTrackNativeHelper.Helper;
using AntiTrackNativeHelper.Model;
using PrivacyCore.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace AntiTrackNativeHelper
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set only when at least one argument was passed; otherwise stays null.
        /// </summary>
        public static String[] Args;
        /// <summary>
        /// Both tBrowser and tProduct must be set before the helpers are created; if either stays
        /// null, every helper below stays null too.
        /// </summary>
        public static Browser? tBrowser = null;
        public static Product? tProduct = null;
        public static GenericHelper genericHelper = null;
        public static DBHelper dbHelper = null;
        public static WhitelistHelper whitelistHelper = null;
        public static RegistryHelper registryHelper = null;
        /// <summary>
        /// Browser lists are tested in the order Chrome, Firefox, Opera; their ids don't overlap,
        /// so the order matters only for an argument holding ids of two browsers.
        /// </summary>
        public List<string> ChromeExtensions = new List<string>
        {
            "mpfenjafnlicmamjnpoohobgpmldkpoj", "dnnagoobacgijjdijgknpgafgnhgpoll", "ppdidpcihajhihmghhhkfnpklgdehold", "gncnfnokfcpgpflfikmgpncmleckjllf", "aobilcjebeekolghdlabdbonmogmdnem",
            "gomekmidlodglbbmalcneegieacbdmki"
        };
        public List<string> FirefoxExtensions = new List<string>
        {
            "jid1-fdetncw8zr5f0q@jetpack", "antitrack@velraren.com", "antitrack@midalin.com"
        };
        public List<string> OperaExtensions = new List<string>
        {
            "kaanppiafjbmnijobkjfhnheofocdpip", "hobcllbcilkbkljbglenajdgjcbogccc", "lfbjkcemhhlgkmijfibgpenbmggnffnh"
        };

        /// <summary>
        /// The product lists regroup the same ids by product, and each browser-list id appears in
        /// exactly one of them.
        /// </summary>
        public List<string> EllaLioExtensions = new List<string>
        {
            "mpfenjafnlicmamjnpoohobgpmldkpoj", "dnnagoobacgijjdijgknpgafgnhgpoll", "jid1-fdetncw8zr5f0q@jetpack", "kaanppiafjbmnijobkjfhnheofocdpip"
        };
        public List<string> VelrarenExtensions = new List<string>
        {
            "ppdidpcihajhihmghhhkfnpklgdehold", "antitrack@velraren.com", "hobcllbcilkbkljbglenajdgjcbogccc", "aobilcjebeekolghdlabdbonmogmdnem"
        };
        public List<string> MIDALINExtensions = new List<string>
        {
            "gncnfnokfcpgpflfikmgpncmleckjllf", "antitrack@midalin.com", "lfbjkcemhhlgkmijfibgpenbmggnffnh"
        };
        public List<string> AOSExtensions = new List<string>
        {
            "gomekmidlodglbbmalcneegieacbdmki"
        };

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                // An empty argument list skips matching entirely, so no helper is created.
                if (e != null && e.Args?.Any() == true)
                {
                    Args = e.Args;
                    var temp = string.Empty;
                    foreach (var arg in Args)
                    {
                        temp = arg?.ToLower()?.Trim();
                        if (ChromeExtensions.Contains(arg) || ChromeExtensions.Any(g => temp.Contains(g)))
                        {
                            tBrowser = Browser.GoogleChrome;
                            // For that example, GetProduct finds the id inside the argument
                            // through MIDALINExtensions and returns MIDALINAntiTrack.
                            tProduct = GetProduct(arg?.ToLower()?.Trim());
                            break;
                        }
                        else if (FirefoxExtensions.Contains(arg) || FirefoxExtensions.Any(g => temp.Contains(g)))
                        {
                            tBrowser = Browser.MozillaFirefox;
                            tProduct = GetProduct(arg?.ToLower()?.Trim());
                            break;
                        }
                        else if (OperaExtensions.Contains(arg) || OperaExtensions.Any(g => temp.Contains(g)))
                        {
                            tBrowser = Browser.Opera;
                            tProduct = GetProduct(arg?.ToLower()?.Trim());
                            break;
                        }
                    }
                }
                if (tProduct.HasValue && tBrowser.HasValue)
                {
                    // The other three helpers are all built on this one GenericHelper instance, so
                    // it must be created first.
                    genericHelper = new GenericHelper(tProduct.Value);
                    registryHelper = new RegistryHelper(genericHelper);
                    dbHelper = new DBHelper(genericHelper);
                    whitelistHelper = new WhitelistHelper(genericHelper);
                }
            }
            catch (Exception ex)
            { }        
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
        }

        /// <summary>
        /// The first matching list wins, in the order EllaLio, Velraren, MIDALIN, AOS; any
        /// failure, such as a null id, yields null.
        /// </summary>
        private Product? GetProduct(string id)
        {
            try
            {
                // Each list is tested first for equality and then for each id being a substring of
                // id. Since the argument arrives lowercased and trimmed and all listed ids are
                // lowercase, case differences in the argument don't matter.
                if (EllaLioExtensions.Any(a => a == id) || EllaLioExtensions.Any(g => id.Contains(g)))
                    return Product.EllaLio;
                else if (VelrarenExtensions.Any(a => a == id) || VelrarenExtensions.Any(g => id.Contains(g)))
                    return Product.VelrarenAntiTrack;
                else if (MIDALINExtensions.Any(a => a == id) || MIDALINExtensions.Any(g => id.Contains(g)))
                    return Product.MIDALINAntiTrack;
                else if (AOSExtensions.Any(a => a == id) || AOSExtensions.Any(g => id.Contains(g)))
                    return Product.VelrarenOnlineSecurity;
                else
                    return null;
            }
            catch (Exception ex) { }
            // Reached only after an exception, since every branch of the try returns.
            return null;
        }
    }
}
