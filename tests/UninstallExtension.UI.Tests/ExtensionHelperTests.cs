/*
 * Builds, before every test, a profile tree for each of three browsers that holds the target
 * extension beside one to keep, plus the registry keys the helpers read. The tests then check that
 * ExtensionHelper finds the extension and that each removal takes out only the target. Chrome gets
 * two profiles with Preferences, Secure Preferences and MAC entries in the registry; Firefox gets
 * two profiles named in profiles.ini; Opera gets one tree. xUnit creates a new instance for each
 * test, so every test starts from the full tree and Dispose removes it.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Tests.Shared;
using Xunit;

namespace UninstallExtension.UI.Tests
{
    /// <summary>
    /// Each test gets a Chrome (two profiles), Firefox (two profiles, profiles.ini) and Opera tree holding the
    /// extension beside another one, as the program closes the browser and removes the extension.
    /// </summary>
    public class ExtensionHelperTests : IDisposable
    {
        /// <summary>
        /// A 32-letter id, used as a folder name, a JSON key and a registry value name.
        /// </summary>
        private const string Id = "abcdefghijklmnopabcdefghijklmnop";
        private const string Xpi = "ext@example.org.xpi";
        /// <summary>
        /// Ends in a backslash so a profile name can be appended directly.
        /// </summary>
        private const string Macs = @"SOFTWARE\Google\Chrome\PreferenceMACs\";
        private const string FirefoxKey = @"SOFTWARE\Classes\FirefoxHTML-308046B0AF4A39CB";
        private static readonly string[] ChromeProfiles = { "Default", "Profile 1" };
        private static readonly string[] FirefoxProfiles = { "abc.default", "def.other" };

        /// <summary>
        /// Declared before chrome, so the environment's variables are already set when that
        /// initializer reads the user-profile folder; the three keys are deleted both on creation
        /// and on Dispose.
        /// </summary>
        private readonly TestEnvironment env = new TestEnvironment(@"HKCU\SOFTWARE\Google", @"HKCU\SOFTWARE\Classes\OperaStable", @"HKLM\" + FirefoxKey);
        /// <summary>
        /// This tree is built from the user-profile folder rather than from env.Root, so Dispose
        /// deletes it separately.
        /// </summary>
        private readonly string chrome = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "AppData", "Local", "Google", "Chrome", "User Data");
        private readonly string firefox;
        private readonly string opera;

        public ExtensionHelperTests()
        {
            // Each preferences file names both the target and "other" under settings, toolbar and
            // protection MACs, so a removal has to edit the JSON rather than delete the file.
            string preferences = "{\"extensions\":{\"settings\":{\"" + Id + "\":{},\"other\":{}},\"toolbar\":[\"" + Id + "\",\"other\"]},"
                + "\"protection\":{\"macs\":{\"extensions\":{\"settings\":{\"" + Id + "\":\"mac\",\"other\":\"mac\"}}}}}";
            Directory.CreateDirectory(chrome);
            // Local State lists both profiles in its info cache.
            File.WriteAllText(Path.Combine(chrome, "Local State"), "{\"profile\":{\"info_cache\":{\"Default\":{},\"Profile 1\":{}}}}");
            foreach (string profile in ChromeProfiles)
            {
                Directory.CreateDirectory(Path.Combine(chrome, profile, "Extensions", Id, "1.0"));
                Directory.CreateDirectory(Path.Combine(chrome, profile, "Extensions", "other", "1.0"));
                Directory.CreateDirectory(Path.Combine(chrome, profile, "Local Extension Settings", Id));
                File.WriteAllText(Path.Combine(chrome, profile, "Preferences"), preferences);
                File.WriteAllText(Path.Combine(chrome, profile, "Secure Preferences"), preferences);
            }
            // MAC keys also exist for "System Profile", which has no folder; removal must clear
            // those as well.
            foreach (string profile in new[] { "Default", "Profile 1", "System Profile" })
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Macs + profile + @"\extensions.settings"))
                {
                    key.SetValue(Id, "mac");
                    key.SetValue("other", "mac");
                }
            }
            File.WriteAllText(Path.Combine(env.Root, "chrome.exe"), "");
            // CHROME_PATH names an empty file inside env.Root, so the file goes away with the
            // root.
            Environment.SetEnvironmentVariable("CHROME_PATH", Path.Combine(env.Root, "chrome.exe"));

            firefox = Path.Combine(env.AppData, "Mozilla", "firefox");
            Directory.CreateDirectory(firefox);
            // Profile1 comes before the default Profile0, and the install section names only the
            // default; removal must still reach both profiles.
            File.WriteAllText(Path.Combine(firefox, "profiles.ini"), "[General]\nStartWithLastProfile=1\n\n[Profile1]\nName=other\nIsRelative=1\nPath=Profiles/def.other\n\n"
                + "[Profile0]\nName=default\nIsRelative=1\nPath=Profiles/abc.default\nDefault=1\n\n[Install308046B0AF4A39CB]\nDefault=Profiles/abc.default\n");
            foreach (string profile in FirefoxProfiles)
            {
                string extensions = Path.Combine(firefox, "Profiles", profile, "extensions");
                Directory.CreateDirectory(extensions);
                File.WriteAllText(Path.Combine(extensions, Xpi), "");
                File.WriteAllText(Path.Combine(extensions, "keep@example.org.xpi"), "");
                // extensions.json lists both add-ons, the kept one first, so removal must drop a
                // single entry from the array.
                File.WriteAllText(Path.Combine(firefox, "Profiles", profile, "extensions.json"), "{\"addons\":[{\"id\":\"keep@example.org\"},{\"id\":\"ext@example.org\"}]}");
            }
            Registry.LocalMachine.CreateSubKey(FirefoxKey).Close();

            Environment.SetEnvironmentVariable("appdata", env.AppData);
            opera = Path.Combine(env.AppData, "Opera Software", "Opera Stable");
            Directory.CreateDirectory(Path.Combine(opera, "Extensions", Id, "1.0"));
            Directory.CreateDirectory(Path.Combine(opera, "Local Extension Settings", Id));
            File.WriteAllText(Path.Combine(opera, "Preferences"), "{\"extensions\":{\"settings\":{\"" + Id + "\":{},\"other\":{}}}}");
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Classes\OperaStable").Close();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("CHROME_PATH", null);
            // Clearing these before env.Dispose lets the environment then restore the appdata
            // value it saved.
            Environment.SetEnvironmentVariable("appdata", null);
            Directory.Delete(chrome, true);
            env.Dispose();
        }

        [Fact]
        public void DetectsTheExtensionInEachBrowser()
        {
            Assert.True(ExtensionHelper.IsChromeExtensionInstalled(Id));
            Assert.True(ExtensionHelper.IsFirefoxExtensionInstalled(Xpi));
            Assert.True(ExtensionHelper.IsOperaExtensionInstalled(Id));
        }

        [Fact]
        public void ChromeRemovalClearsFoldersPreferencesAndMacsOfEveryProfile()
        {
            // The browser is shut down first, as the program does before removing an extension.
            ExtensionHelper.ShutdownBrowserProcess("chrome.exe");
            Assert.True(ExtensionHelper.ChromeRemoveExtension(Id));

            Assert.False(ExtensionHelper.IsChromeExtensionInstalled(Id));
            foreach (string profile in ChromeProfiles)
            {
                Assert.False(Directory.Exists(Path.Combine(chrome, profile, "Local Extension Settings", Id)));
                // The other extension's folder must survive.
                Assert.True(Directory.Exists(Path.Combine(chrome, profile, "Extensions", "other")));
                foreach (string file in new[] { "Preferences", "Secure Preferences" })
                {
                    string text = File.ReadAllText(Path.Combine(chrome, profile, file));
                    Assert.DoesNotContain(Id, text);
                    Assert.Contains("other", text);
                }
            }
            foreach (string profile in new[] { "Default", "Profile 1", "System Profile" })
                Assert.Equal(new[] { "other" }, Registry.CurrentUser.OpenSubKey(Macs + profile + @"\extensions.settings").GetValueNames());
        }

        [Fact]
        public void OperaRemovalClearsFoldersAndPreferences()
        {
            ExtensionHelper.ShutdownBrowserProcess("opera.exe");
            Assert.True(ExtensionHelper.OperaRemoveExtension(Id));

            Assert.False(ExtensionHelper.IsOperaExtensionInstalled(Id));
            Assert.False(Directory.Exists(Path.Combine(opera, "Local Extension Settings", Id)));
            string text = File.ReadAllText(Path.Combine(opera, "Preferences"));
            Assert.DoesNotContain(Id, text);
            Assert.Contains("other", text);
        }

        [Fact]
        public void MissingExtensionFoldersAreSkipped()
        {
            // Removing Default's Extensions folder still leaves Profile 1's copy, so detection
            // finds the extension there.
            Directory.Delete(Path.Combine(chrome, "Default", "Extensions"), true);
            Directory.Delete(Path.Combine(opera, "Local Extension Settings", Id), true);

            Assert.True(ExtensionHelper.IsChromeExtensionInstalled(Id));
            // Removal succeeds even though the settings folder is already gone, and it still
            // cleans Preferences.
            Assert.True(ExtensionHelper.OperaRemoveExtension(Id));
            Assert.DoesNotContain(Id, File.ReadAllText(Path.Combine(opera, "Preferences")));
        }

        [Fact]
        public void FirefoxRemovalClearsTheXpiAndAddonEntryOfEveryProfile()
        {
            ExtensionHelper.ShutdownBrowserProcess("firefox.exe");
            Assert.True(ExtensionHelper.FirefoxRemoveExtension(Xpi));

            Assert.False(ExtensionHelper.IsFirefoxExtensionInstalled(Xpi));
            foreach (string profile in FirefoxProfiles)
            {
                Assert.False(File.Exists(Path.Combine(firefox, "Profiles", profile, "extensions", Xpi)));
                // The kept xpi and its add-on entry must stay.
                Assert.True(File.Exists(Path.Combine(firefox, "Profiles", profile, "extensions", "keep@example.org.xpi")));
                string text = File.ReadAllText(Path.Combine(firefox, "Profiles", profile, "extensions.json"));
                Assert.DoesNotContain("ext@example.org", text);
                Assert.Contains("keep@example.org", text);
            }
        }
    }
}
