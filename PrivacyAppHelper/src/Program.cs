/*
 * Parses the command line into a product, an operation and the remaining arguments, and keeps them
 * in static fields. It then constructs PrivacyCore for the mapped core product and dispatches the
 * operation. The exit code is 0 once an operation has been dispatched. It is 1 for fewer than two
 * arguments, an unknown product name or an unknown operation. installdriver and uninstalldriver
 * share one branch that constructs DriverHelper, so only Operation tells them apart.
 */
using PrivacyAppHelper.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrivacyAppHelper
{
    /// <summary>
    /// PrivacyAppHelper.exe &lt;product&gt; &lt;operation&gt; [--param=&lt;item&gt; ...]
    /// Operations: ensuredbentries (seed or upgrade the database), ensuredwsentries (the dark-web
    /// scan tables), convertdatetoepoch (stored dates to epoch seconds), installdriver and
    /// uninstalldriver (items netfilter, vpndriver, chromenativebat, operanativebat,
    /// firefoxnativebat, extensionnativebat; none given means the product's usual set).
    /// </summary>
    public static class Program
    {
        public static Products? AppName;
        public static List<string> _param = new List<string>();
        public static string Operation;
        public static DateTime currentDateTime = DateTime.Now;

        public static int Main(string[] args)
        {
            // Product names match case-insensitively, so "velraren" selects Velraren;
            // Enum.TryParse also accepts a numeric string such as "1".
            if (args.Length < 2 || !Enum.TryParse(args[0], true, out Products product))
            {
                Console.Error.WriteLine("Usage: PrivacyAppHelper.exe <" + string.Join("|", Enum.GetNames(typeof(Products))) + "> <ensuredbentries|ensuredwsentries|convertdatetoepoch|installdriver|uninstalldriver> [--param=<item> ...]");
                return 1;
            }
            AppName = product;
            // Lowered so that "EnsureDBEntries" matches its case label; the error message below
            // still shows args[1] as typed.
            Operation = args[1].ToLower();
            // Everything after the operation, such as --param=netfilter, is kept exactly as given,
            // prefix included.
            _param = args.Skip(2).ToList();
            // Created only after the arguments pass the usage check, so a usage error returns
            // before any core setup.
            new PrivacyCore.PrivacyCore(ToCoreProduct(product));
            switch (Operation)
            {
                case "ensuredbentries": EnsureDBEntriesHelper.Create_and_Update_DBEntries(product); break;
                case "ensuredwsentries": EnsureDBEntriesHelper.EnsureDWSEntries(); break;
                case "convertdatetoepoch": DateConverterHelper.ConvertDateToEpochFormat(product); break;
                case "installdriver":
                case "uninstalldriver": new DriverHelper(); break;
                default:
                    Console.Error.WriteLine("Unknown operation: " + args[1]);
                    return 1;
            }
            return 0;
        }

        /// <summary>
        /// The PrivacyCore product whose names, paths and database a product name stands for.
        /// </summary>
        public static PrivacyCore.Models.Enum.Products ToCoreProduct(Products product)
        {
            // Each secure-browser variant maps to its base product's core product. EllaLio, and
            // any number outside the enum that TryParse let through, fall to EllaLio.
            switch (product)
            {
                case Products.Velraren:
                case Products.VelrarenSecureBrowser:
                    return PrivacyCore.Models.Enum.Products.VelrarenAntiTrack;
                case Products.MIDALIN:
                case Products.MIDALINSecureBrowser:
                    return PrivacyCore.Models.Enum.Products.MIDALINAntiTrack;
                case Products.PrivacyGuardian:
                    return PrivacyCore.Models.Enum.Products.talneniaPrivacyGuardian;
                case Products.EvviriaSecureBrowser:
                    return PrivacyCore.Models.Enum.Products.EvviriaPrivacyProtector;
                case Products.EllaLio:
                default:
                    return PrivacyCore.Models.Enum.Products.EllaLio;
            }
        }
    }
}
