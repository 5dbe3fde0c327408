using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

// The tests change process-wide environment variables, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Shared
{
    /// <summary>
    /// Gives a test its own HOME, LOCALAPPDATA, APPDATA (in every spelling), USERPROFILE and TEMP below a new temporary
    /// folder, builds a fresh database from database/schema.sql on request, and on Dispose restores
    /// the variables and deletes the folder and the registry keys the test named.
    /// </summary>
    public sealed class TestEnvironment : IDisposable
    {
        private static readonly string[] Variables = { "HOME", "USERPROFILE", "LOCALAPPDATA", "APPDATA", "TEMP", "TMP", "XDG_DATA_HOME", "XDG_CONFIG_HOME",
            // the spellings the code also reads: Windows ignores the case of a variable's name, Linux does not
            "localappdata", "LocalAppData", "appdata", "Appdata" };
        private readonly string[] saved = new string[Variables.Length];
        private readonly string[] registryKeys;

        static TestEnvironment()
        {
            // The test host runs with its own HOME (tests/Directory.Build.props), below which Mono
            // keeps both registry hives: each run starts from an empty home and registry.
            string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (home.EndsWith(".home") && Directory.Exists(home))
                Directory.Delete(home, true);
            Directory.CreateDirectory(home);
        }

        /// <param name="registryKeys">HKCU\... or HKLM\... keys the test writes; deleted on Dispose.</param>
        public TestEnvironment(params string[] registryKeys)
        {
            this.registryKeys = registryKeys;
            Root = Path.Combine(Path.GetTempPath(), "client-test-" + Guid.NewGuid().ToString("N"));
            Home = Path.Combine(Root, "home");
            LocalAppData = Path.Combine(Home, "AppData", "Local");
            AppData = Path.Combine(Home, "AppData", "Roaming");
            Temp = Path.Combine(LocalAppData, "Temp");
            foreach (string folder in new[] { LocalAppData, AppData, Temp })
                Directory.CreateDirectory(folder);
            string[] values = { Home, Home, LocalAppData, AppData, Temp, Temp, LocalAppData, AppData, LocalAppData, LocalAppData, AppData, AppData };
            for (int i = 0; i < Variables.Length; i++)
            {
                saved[i] = Environment.GetEnvironmentVariable(Variables[i]);
                Environment.SetEnvironmentVariable(Variables[i], values[i]);
            }
            DeleteRegistryKeys();
        }

        public string Root { get; }
        public string Home { get; }
        public string LocalAppData { get; }
        public string AppData { get; }
        public string Temp { get; }

        /// <summary>Creates LOCALAPPDATA\folder\Data\fileName from the schema file and returns its path.</summary>
        public string CreateDatabase(string folder, string fileName = "MyTestSQLCompactDB.sdf")
        {
            string data = Path.Combine(LocalAppData, folder, "Data");
            Directory.CreateDirectory(data);
            string path = Path.Combine(data, fileName);
            var start = new ProcessStartInfo("sqlite3", "\"" + path + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true
            };
            using (Process sqlite = Process.Start(start))
            {
                sqlite.StandardInput.Write(File.ReadAllText(FindSchema()));
                sqlite.StandardInput.Close();
                sqlite.WaitForExit();
                if (sqlite.ExitCode != 0)
                    throw new InvalidOperationException("sqlite3 failed to create " + path);
            }
            return path;
        }

        private static string FindSchema()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string schema = Path.Combine(dir.FullName, "database", "schema.sql");
                if (File.Exists(schema))
                    return schema;
            }
            throw new FileNotFoundException("database/schema.sql not found above the test folder");
        }

        private void DeleteRegistryKeys()
        {
            foreach (string name in registryKeys)
            {
                RegistryKey root = name.StartsWith("HKLM\\", StringComparison.OrdinalIgnoreCase) ? Registry.LocalMachine : Registry.CurrentUser;
                root.DeleteSubKeyTree(name.Substring(name.IndexOf('\\') + 1), false);
            }
        }

        public void Dispose()
        {
            DeleteRegistryKeys();
            for (int i = 0; i < Variables.Length; i++)
                Environment.SetEnvironmentVariable(Variables[i], saved[i]);
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
