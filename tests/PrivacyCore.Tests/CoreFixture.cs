/*
 * Sets up one isolated run for the core library: a TestEnvironment that owns the two uninstall
 * registry keys, a database built in its local app data folder, and a PrivacyCore for the product.
 * It then offers SQL and registry reads against that state. The database is created before the
 * core is constructed, so the core finds it already in place. Dispose hands cleanup to the
 * environment, which deletes the folder and both keys.
 */
using System;
using System.Data.SqlServerCe;
using Microsoft.Win32;
using PrivacyCore.Models.Enum;
using Tests.Shared;

namespace PrivacyCoreTests
{
    /// <summary>A fresh environment, database and PrivacyCore for one product.</summary>
    public sealed class CoreFixture : IDisposable
    {
        public const string HKCU = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\ElvedorVersion";
        /// <summary>The uninstall key of a 64-bit install, the one the code reads first.</summary>
        public const string HKLM = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\EllaLio";

        public TestEnvironment Env { get; }
        public PrivacyCore.PrivacyCore Core { get; }

        public CoreFixture()
        {
            Env = new TestEnvironment(@"HKCU\" + HKCU, @"HKLM\" + HKLM);
            Env.CreateDatabase("EllaLio");
            Core = new PrivacyCore.PrivacyCore(Products.EllaLio);
        }

        public object Scalar(string sql)
        {
            // Each call opens its own connection from the core's connection string, so no
            // connection outlives the call.
            using (var connection = new SqlCeConnection(Core.CommonHelper.GetDBConnectionString()))
            {
                connection.Open();
                return new SqlCeCommand(sql, connection).ExecuteScalar();
            }
        }

        public void Execute(string sql)
        {
            using (var connection = new SqlCeConnection(Core.CommonHelper.GetDBConnectionString()))
            {
                connection.Open();
                new SqlCeCommand(sql, connection).ExecuteNonQuery();
            }
        }

        public object HKCUValue(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(HKCU))
                return key?.GetValue(name);
        }

        public void Dispose() => Env.Dispose();
    }
}
