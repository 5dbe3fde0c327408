using Microsoft.Win32;
using PrivacyCore.Helper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using static PrivacyCore.Models.Constants;

namespace PrivacyAppHelper.Helper
{
    /// <summary>
    /// Moves stored dates to epoch seconds, and holds the credentials entered for running
    /// installers.
    /// </summary>
    public static class Generic
    {
        public static string UserName { get; set; }
        public static string Password { get; set; }

        /// <summary>
        /// Each named HKLM value that holds a date is written again as epoch seconds under its name
        /// followed by "Epoch"; the date value stays for the programs that read it. The key is
        /// opened writable, in GetHKLMAppRegistryKey's order (WOW6432Node first).
        /// </summary>
        public static void SetNewHKLMRegistryKeyToEpoch(ArrayList keyNames)
        {
            var helper = PrivacyCore.PrivacyCore.Instance.CommonHelper;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(helper.GetHKLMWow64Path(), true) ?? Registry.LocalMachine.OpenSubKey(helper.GetHKLMPath(), true))
            {
                SetNewRegistryKeyToEpoch(key, keyNames);
            }
        }

        public static void SetNewHKCURegistryKeyToEpoch(ArrayList keyNames)
        {
            using (RegistryKey key = PrivacyCore.PrivacyCore.Instance.CommonHelper.GetHKCUAppRegistryKey())
            {
                SetNewRegistryKeyToEpoch(key, keyNames);
            }
        }

        private static void SetNewRegistryKeyToEpoch(RegistryKey key, ArrayList keyNames)
        {
            foreach (string keyName in keyNames)
            {
                DateTime? date = PrivacyCore.Helper.Generic.ValidateValueToDateFormat(key?.GetValue(keyName).String());
                if (date.HasValue)
                {
                    key.SetValue(keyName + "Epoch", date.Value.LocalToEpochNoNull().ToInt().String());
                }
            }
        }

        /// <summary>
        /// Each named Config value that holds a date is replaced by its epoch seconds.
        /// </summary>
        public static void UpdateConfigKeyValueToEpoch(ArrayList keyNames)
        {
            foreach (string keyName in keyNames)
            {
                DateTime? date = PrivacyCore.Helper.Generic.ValidateValueToDateFormat(PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue(keyName));
                if (date.HasValue)
                {
                    PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(keyName, date.Value.LocalToEpochNoNull().ToInt().String());
                }
            }
        }

        /// <summary>
        /// Each tracking entry whose column holds a date gets its epoch seconds there instead.
        /// </summary>
        public static void UpdateTrackingEntriesKeyValueToEpoch(string columnName)
        {
            using (SqlCeConnection connection = new SqlCeConnection(PrivacyCore.PrivacyCore.Instance.CommonHelper.GetDBConnectionString()))
            {
                connection.Open();
                var dates = new Dictionary<int, DateTime>();
                SqlCeCommand command = connection.CreateCommand();
                command.CommandText = "SELECT [ID], CAST([" + columnName + "] AS NVARCHAR(64)) FROM " + DBTables.EllaLioEntries;
                using (SqlCeDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        DateTime? date = PrivacyCore.Helper.Generic.ValidateValueToDateFormat(reader[1].String());
                        if (date.HasValue)
                        {
                            dates.Add(Convert.ToInt32(reader[0]), date.Value);
                        }
                    }
                }
                command.CommandText = "UPDATE " + DBTables.EllaLioEntries + " SET [" + columnName + "] = @epoch WHERE [ID] = @id";
                foreach (var entry in dates)
                {
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@epoch", entry.Value.LocalToEpochNoNull().ToInt());
                    command.Parameters.AddWithValue("@id", entry.Key);
                    command.ExecuteNonQuery();
                }
                command.Dispose();
                connection.Close();
            }
        }
    }
}
