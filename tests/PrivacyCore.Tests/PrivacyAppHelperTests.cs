/*
 * Drives the helper program's operations in process. Start builds a fresh fixture and sets the
 * program's static product, operation, parameters and clock. Each test then seeds state, calls one
 * helper and checks the database, registry or log it leaves. Because those settings are static,
 * each test goes through Start before calling any helper.
 */
using System;
using System.IO;
using Microsoft.Win32;
using PrivacyAppHelper;
using PrivacyAppHelper.Helper;
using PrivacyCore.Helper;
using Xunit;
using static PrivacyCore.Models.Constants;

namespace PrivacyCoreTests
{
    public class PrivacyAppHelperTests
    {
        private static CoreFixture Start(Products product, string operation, params string[] param)
        {
            var f = new CoreFixture();
            Program.AppName = product;
            Program.Operation = operation;
            // The params array is copied into a new list, so Program._param holds its own copy.
            Program._param = new System.Collections.Generic.List<string>(param);
            // A fixed local clock makes date-derived values repeatable; the week-reset check below
            // compares against this same value.
            Program.currentDateTime = new DateTime(2021, 5, 4, 12, 0, 0, DateTimeKind.Local);
            return f;
        }

        [Fact]
        public void SeedingFillsConfigAndUserAgentRowsUnderTheReadersNames()
        {
            using (var f = Start(Products.EllaLio, "ensuredbentries"))
            {
                // These values are set before seeding so the test can show that seeding keeps
                // existing settings; two of them are read back unchanged after the call.
                f.Core.ConfigHelper.UpdateValueByKey(ConfigKey.IsSaveMySetting, "true");
                f.Core.ConfigHelper.UpdateValueByKey(ConfigKey.InstallDate, "2020-01-01 00:00:00");
                f.Core.ConfigHelper.UpdateValueByKey(ConfigKey.ActivatedLastUpdatedOn, "1500000000");

                EnsureDBEntriesHelper.Create_and_Update_DBEntries(Products.EllaLio);

                Assert.Equal("true", f.Core.ConfigHelper.GetValue(ConfigKey.IsSaveMySetting));
                Assert.Equal("1500000000", f.Core.ConfigHelper.GetValue(ConfigKey.ActivatedLastUpdatedOn));
                // Keys that were never set come back with the defaults seeding writes, such as the
                // attempt interval, the callout flag and the JSON for the tracking details.
                Assert.Equal("EveryOneAttempt", f.Core.ConfigHelper.GetValue(ConfigKey.TrackingAttemptInterval));
                Assert.Equal("false", f.Core.ConfigHelper.GetValue(ConfigKey.ResellerCalloutSuccess));
                Assert.Equal("{\"AvatarID\":0,\"AvatarName\":null}", f.Core.ConfigHelper.GetValue(ConfigKey.TrackignDetailsChrome));
                Assert.Equal(Program.currentDateTime.LocalToEpochNoNull().ToString(), f.Core.ConfigHelper.GetValue(ConfigKey.TrackingAttemptsCleared_Week));
                // Seeding must leave exactly five user-agent rows across the listed browser
                // values.
                Assert.Equal(5, f.Scalar("SELECT COUNT(*) FROM UA_Intercept WHERE BrowserFor IN ('ALL','GoogleChrome','MozillaFirefox','InternetExplorer','Opera')"));
                Assert.True(f.Core.ConfigHelper.IsValidField("EmailMonitoring", "EpochAtTime"));
            }
        }

        [Fact]
        public void DatesAreConvertedToEpochSeconds()
        {
            using (var f = Start(Products.EllaLio, "convertdatetoepoch"))
            {
                var date = new DateTime(2020, 3, 1, 10, 0, 0, DateTimeKind.Local);
                // The expected value is the same local time in epoch seconds, as an integer
                // string, for every converted place.
                string epoch = date.LocalToEpochNoNull().ToInt().ToString();
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(CoreFixture.HKCU))
                    key.SetValue(HKCURegistryKey.EllaLioInstalledDate, "2020-03-01 10:00:00");
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(CoreFixture.HKLM))
                    key.SetValue(HKLMRegistryKey.InstallDate, "2020-03-01 10:00:00");
                f.Core.ConfigHelper.UpdateValueByKey(ConfigKey.CookiesLastCleared, "2020-03-01 10:00:00");
                // One row holds a date string and the other already holds a number, so the test
                // can check that only the text date is rewritten and the number is left as it was.
                f.Execute("INSERT INTO EllaLioEntries (EllaLioEntryDate, ParentURL, ChildURL) VALUES ('2020-03-01 10:00:00', 'http://a.example.com', 'http://t.example.net/t.js'), (1500000000, '', '')");

                DateConverterHelper.ConvertDateToEpochFormat(Products.EllaLio);

                // The per-user date is written to a separate ...Epoch value, and the machine key
                // gets InstallDate + "Epoch".
                Assert.Equal(epoch, f.HKCUValue(HKCURegistryKey.EllaLioInstalledDateEpoch));
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(CoreFixture.HKLM))
                    Assert.Equal(epoch, key.GetValue(HKLMRegistryKey.InstallDate + "Epoch"));
                Assert.Equal(epoch, f.Core.ConfigHelper.GetValue(ConfigKey.CookiesLastCleared));
                Assert.Equal(int.Parse(epoch), f.Scalar("SELECT EllaLioEntryDate FROM EllaLioEntries WHERE ParentURL <> ''"));
                Assert.Equal(1500000000, f.Scalar("SELECT EllaLioEntryDate FROM EllaLioEntries WHERE ParentURL = ''"));
            }
        }

        [Fact]
        public void DriverOperationsRunTheProductsScripts()
        {
            // Two parameters are passed, but only the script under ChromeExtension is created; the
            // log must show that script run and nothing for OperaExtension.
            using (var f = Start(Products.EllaLio, "installdriver", "--param=ChromeNativeBat", "operanativebat"))
            {
                string support = Path.Combine(f.Env.LocalAppData, "EllaLio", "Support");
                Directory.CreateDirectory(Path.Combine(support, "ChromeExtension"));
                File.WriteAllText(Path.Combine(support, "ChromeExtension", "install_host.bat"), "exit 0");

                // The constructor itself carries out Program.Operation, so each new DriverHelper
                // is one run.
                new DriverHelper();
                // Switching the static operation before the second construction gives an uninstall
                // run, whose log must not mention uninstall_host.
                Program.Operation = "uninstalldriver";
                new DriverHelper();

                // Flushing makes NLog write pending entries before the log file is read.
                NLog.LogManager.Flush();
                string log = File.ReadAllText(Path.Combine(f.Env.LocalAppData, "EllaLio", "Log", "PrivacyCore.log"));
                Assert.Contains("RunFile cmd.exe /c \"" + f.Env.LocalAppData + "\\EllaLio\\Support\\ChromeExtension\\install_host.bat\"", log);
                Assert.DoesNotContain("OperaExtension", log);
                Assert.DoesNotContain("uninstall_host", log);
            }
        }
    }
}
