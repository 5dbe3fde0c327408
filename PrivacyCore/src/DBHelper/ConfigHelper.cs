/*
 * Reads and writes string key/value pairs in the Config table of a SQL Server Compact database,
 * using a connection string taken once, at construction, from the shared PrivacyCore instance.
 * Each database method opens its own connection per call. Each one catches any exception, logs it
 * and returns a neutral result (an empty string, an empty dictionary or false) instead of
 * throwing. UpdateValueByKey acts as an upsert by falling back to InsertKeyValue.
 * ResetTrackingAttempt, UpdateToExpiredSetting and UpdateEpochData are built on it: the first
 * zeroes counters whose period has rolled over, the second writes fixed values, and the third
 * reconciles install, activation and license values between the registry and the database. The
 * remaining methods add a column, or create one of two known tables with a primary key, when it is
 * missing.
 */
using PrivacyCore.Helper;
using static PrivacyCore.Models.Constants;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace PrivacyCore.DBHelper
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("11693B99-1094-468D-863B-140C6BE18A2C"), ComVisible(true)]
    public class ConfigHelper
    {
        #region Variables
        private readonly Generic Generic;
        /// <summary>
        /// Read only in the constructor and never refreshed, so if the shared instance or its
        /// CommonHelper is null at that moment, it stays null for the object's whole lifetime.
        /// </summary>
        private readonly string cString;
        #endregion

        #region Constructor
        /// <summary>
        /// The connection string is captured here, so the shared instance's CommonHelper must be
        /// ready before a ConfigHelper is built.
        /// </summary>
        public ConfigHelper(Generic generic)
        {
            Generic = generic;
            cString = PrivacyCore.Instance?.CommonHelper?.GetDBConnectionString();
        }
        #endregion

        #region Below methods are for operation with the Config database
        /// <summary>
        /// Returns the Value of the first row whose Key equals key. It returns an empty string when
        /// no row matches, when the stored value is NULL or when any error occurs, so callers
        /// cannot tell a missing key from an empty value. A null key is sent as an empty string.
        /// </summary>
        public string GetValue(string key)
		{
			string returnValue = string.Empty;
			try
			{
                using (SqlCeConnection connection = new SqlCeConnection(cString))
                {
                    connection.Open();
					SqlCeCommand command = connection.CreateCommand();
					command.CommandText = "SELECT [Key], [Value] FROM CONFIG WHERE [Key] = @key";
					command.Parameters.AddWithValue("@key", key ?? string.Empty);
					SqlCeDataReader dataReader = command.ExecuteReader();
					// Only one row is read; the break stops after the first match even if several
					// rows share the key.
					while (dataReader.Read())
					{
						returnValue = Convert.ToString(dataReader["Value"]);
						break;
					}
					command.Dispose();
					connection.Close();
                }
			}
			catch (Exception exception)
			{
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(exception);
            }
			return returnValue;
		}

        public Dictionary<string, string> GetValues(string[] keys)
        {
            Dictionary<string, string> returnValue = new Dictionary<string, string>();
            try
            {
               if (keys != null && keys.Length > 0)
                {
                    // Removing repeats keeps the parameter list short and stops the same row from
                    // being matched through two parameters.
                    var distinctKey = keys.Distinct().ToArray();
                    if (distinctKey != null)
                    {
                        string keyNames = string.Join(",", distinctKey.Select((a, index) => "@key" + index));
                        using (SqlCeConnection connection = new SqlCeConnection(cString))
                        {
                            connection.Open();
                            SqlCeCommand command = connection.CreateCommand();
                            command.CommandText = "SELECT [Key], [Value] FROM CONFIG WHERE [Key] IN (" + keyNames + ")";
                            for (int index = 0; index < distinctKey.Length; index++)
                            {
                                command.Parameters.AddWithValue("@key" + index, distinctKey[index] ?? string.Empty);
                            }
                            SqlCeDataReader dataReader = command.ExecuteReader();
                            while (dataReader.Read())
                            {
                                // Dictionary.Add throws on a key already present. If two rows
                                // share a Key, the exception is caught and logged, and the method
                                // returns only the pairs read before it.
                                returnValue.Add(Convert.ToString(dataReader["Key"]), Convert.ToString(dataReader["Value"]));
                            }
                            command.Dispose();
                            connection.Close();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(exception);
            }
            return returnValue;
        }

        /// <summary>
        /// Adds a new row and returns true when at least one row was written. Any exception is
        /// logged and gives false.
        /// </summary>
        public bool InsertKeyValue(string key, string value)
        {
            try
            {
                int rowsAffected = 0;
                using (SqlCeConnection connection = new SqlCeConnection(cString))
                {
                    connection.Open();
                    SqlCeCommand command = connection.CreateCommand();
                    command.CommandText = "INSERT INTO Config ([Key], [Value]) VALUES (@key, @value)";
                    command.Parameters.AddWithValue("@key", key);
                    command.Parameters.AddWithValue("@value", value);
                    rowsAffected = command.ExecuteNonQuery();
                    command.Dispose();
                    connection.Close();
                }
                return rowsAffected > 0;
            }
            catch (Exception exception)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(exception);
                return false;
            }
        }

        /// <summary>
        /// Updates every row with this key. When none matched, it inserts a new row through
        /// InsertKeyValue, which opens its own connection after this one is closed. Returns false
        /// when the update throws or the insert reports failure.
        /// </summary>
        public bool UpdateValueByKey(string key, string value)
        {
            try
            {
                int rowsAffected = 0;
                using (SqlCeConnection connection = new SqlCeConnection(cString))
                {
                    connection.Open();
                    SqlCeCommand command = connection.CreateCommand();
                    command.CommandText = "UPDATE Config SET [Value] = @value where [Key] = @key";
                    command.Parameters.AddWithValue("@key", key);
                    command.Parameters.AddWithValue("@value", value);
                    rowsAffected = command.ExecuteNonQuery();
                    command.Dispose();
                    connection.Close();

                    // Zero rows affected means no row had this key, so the upsert falls through to
                    // an insert.
                    if(rowsAffected > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return InsertKeyValue(key, value); //upsert
                    }                   
                }
            }
            catch (Exception exception)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(exception);
                return false;
            }
        }

        /// <summary>
        /// Compares each stored last-cleared epoch (week, month, year and day) with the current
        /// local time. For each period that has rolled over, it zeroes that period's counters and
        /// stores the current time as the new cleared time. Each period is checked on its own, so
        /// one call can reset several. Reads and writes go through the shared instance's
        /// ConfigHelper rather than this object.
        /// </summary>
        public void ResetTrackingAttempt()
        {
            try
            {
                DateTime currDateTime = DateTime.Now;
                DateTime clearedDate = PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.TrackingAttemptsCleared_Week).EpochToLocalNoNull();
                int currentYear = currDateTime.Year;
                int lastClearedYear = clearedDate.Year;

                // A later year always resets. Within the same year, a higher culture-based week
                // number resets; for example, cleared in week 10 and now in week 11 resets, while
                // the same week keeps the counters.
                if (lastClearedYear < currentYear || GetWeekNumber(currDateTime) > GetWeekNumber(clearedDate))
                {
                    PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.TrackingAttemptsBlocked_Week, "0");
                    PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.CookieClearedByWeek, "0");
                    // The new cleared time is stored as an integer epoch and is read back on the
                    // next call through EpochToLocalNoNull.
                    PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.TrackingAttemptsCleared_Week, $"{currDateTime.LocalToEpochNoNull().ToInt()}");
                }

                clearedDate = PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.TrackingAttemptsCleared_Month).EpochToLocalNoNull();
                int currMonth = currDateTime.Month;
                int lastClearedMonth = clearedDate.Month;
                lastClearedYear = clearedDate.Year;
                // Resets when the year or the month has advanced; for example, cleared in March
                // and now April resets. The same month of the same year keeps the counter.
                if (lastClearedYear < currentYear || lastClearedMonth < currMonth)
                {
                    PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.TrackingAttemptsBlocked_Month, "0");
                    PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.TrackingAttemptsCleared_Month, $"{currDateTime.LocalToEpochNoNull().ToInt()}");
                    PrivacyCore.Instance.TrackingHelper.UpdateLastSixMonthsData(0);
                }

                clearedDate = PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.TrackingAttemptsCleared_Year).EpochToLocalNoNull();
                lastClearedYear = clearedDate.Year;
                // The yearly counter resets only when the stored year is earlier than the current
                // one.
                if (lastClearedYear < currentYear)
                {
                    PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.TrackingAttemptsBlocked_Year, "0");
                    PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.TrackingAttemptsCleared_Year, $"{currDateTime.LocalToEpochNoNull().ToInt()}");
                }

                clearedDate = PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.TrackingAttemptsCleared_Today).EpochToLocalNoNull(); ;
                // Subtracts calendar dates only, so a clear at 23:59 yesterday and a check at
                // 00:01 today count as one day apart.
                TimeSpan t = (currDateTime.Date - clearedDate.Date);
                if (t.TotalDays >= 1)
                {
                    // Exactly one day apart: today's blocked count is copied into yesterday's
                    // before today's is zeroed. A gap of two or more days sets yesterday to 0,
                    // because the stored today count belongs to an older day.
                    if(t.TotalDays == 1)
                    {
                        PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.TrackingAttemptsBlocked_Yesterday, (PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.TrackingAttemptsBlocked_Today)).String());
                    }
                    else
                    {
                        PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.TrackingAttemptsBlocked_Yesterday, "0");
                    }

                    // Must run after the copy above; zeroing first would make yesterday's value
                    // always 0.
                    PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.TrackingAttemptsBlocked_Today, "0");
                    PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.CookieClearedToday, "0");
                    PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.TrackingAttemptsCleared_Today, $"{currDateTime.LocalToEpochNoNull().ToInt()}");
                    PrivacyCore.Instance.TrackingHelper.UpdateLastSixDaysData(0);
                }
            }
            catch (Exception exception)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(exception);
            }
        }

        /// <summary>
        /// Gives the week of the year using the current culture's calendar, week rule and first day
        /// of week, so the same date can give different numbers under different cultures. Returns 1
        /// if the lookup throws.
        /// </summary>
        private int GetWeekNumber(DateTime date)
        {
           try
           {
                CultureInfo ci = CultureInfo.CurrentCulture;
                return ci.Calendar.GetWeekOfYear(date, ci.DateTimeFormat.CalendarWeekRule, ci.DateTimeFormat.FirstDayOfWeek);
           }
           catch (Exception exception)
           {
                PrivacyCore.Instance.LogHelper.Logger.Error(exception);
                return 1;
           }           
        }

        /// <summary>
        /// Queries INFORMATION_SCHEMA.COLUMNS for this table and column name, sent as 128-character
        /// nvarchar parameters. It returns true when a row comes back; ExecuteScalar gives null
        /// when nothing matches. An error returns false, the same as a missing column.
        /// </summary>
        public bool IsValidField(string tableName, string columnName)
        {
            try
            {
                string query = "SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @tableName AND COLUMN_NAME = @columnName";
                using (SqlCeConnection connection = new SqlCeConnection(cString))
                {
                    connection.Open();

                    SqlCeCommand command = connection.CreateCommand();
                    command.CommandText = query;

                    SqlCeParameter tblNameParam = new SqlCeParameter("@tableName", SqlDbType.NVarChar, 128) { Value = tableName };
                    command.Parameters.Add(tblNameParam);

                    SqlCeParameter columnParam = new SqlCeParameter("@columnName", SqlDbType.NVarChar, 128) { Value = columnName }; ;
                    command.Parameters.Add(columnParam);

                    var isExists = command.ExecuteScalar();
                    command.Dispose();

                    connection.Close();
                    return isExists != null;
                }
            }
            catch (Exception exception)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(exception, "IsValidField");
                return false;
            }
        }

        /// <summary>
        /// Builds the statement by concatenation. For example, table Config, column Flag, type BIT,
        /// isNullable false and default 0 give ALTER TABLE [Config] ADD [Flag] BIT NOT NULL DEFAULT
        /// 0. columnType and defaultValue go into the SQL as written, so a text default must carry
        /// its own quotes. Returns true whether the column was added or was already there, and
        /// false only when an exception occurred.
        /// </summary>
        public bool CreateFieldIfNotExists(string tableName, string columnName, string columnType, bool isNullable, string defaultValue)
        {
            try
            {
                //Build query string.
                string query = "ALTER TABLE [" + tableName + "] ADD [" + columnName + "] " + columnType;
                string queryNull = isNullable ? query + " NULL" : query + " NOT NULL";
                string queryFinal = string.IsNullOrEmpty(defaultValue) ? queryNull : (queryNull + " DEFAULT " + defaultValue);

                // The check runs before the ALTER, so repeat calls do not try to add the column
                // twice. If IsValidField itself fails, it reports the column as missing and the
                // ALTER is attempted.
                if (!IsValidField(tableName, columnName))
                {
                    using (SqlCeConnection connection = new SqlCeConnection(cString))
                    {
                        connection.Open();

                        SqlCeCommand command = new SqlCeCommand(queryFinal, connection);
                        command.ExecuteNonQuery();
                        command.Dispose();

                        connection.Close();
                    }
                    return true;
                }
                return true;
            }
            catch (Exception exception)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(exception, "CreateFieldIfNotExists");
                return false;
            }
        }

        /// <summary>
        /// Writes fixed values through the upsert. Five GlobalFGChanges flags become "false", five
        /// CookieClearInterval keys become "0", and VpnNetworkState becomes "0"; any key not yet
        /// present is inserted. UpdateValueByKey catches its own errors, so one failed key does not
        /// stop the others.
        /// </summary>
        public void UpdateToExpiredSetting()
        {
            try
            {
                UpdateValueByKey(ConfigKey.GlobalFGChangesCH, "false");
                UpdateValueByKey(ConfigKey.GlobalFGChangesFF, "false");
                UpdateValueByKey(ConfigKey.GlobalFGChangesOPERA, "false");
                UpdateValueByKey(ConfigKey.GlobalFGChangesEDGE, "false");
                UpdateValueByKey(ConfigKey.GlobalFGChangesIE, "false");

                UpdateValueByKey(ConfigKey.CookieClearIntervalCH, "0");
                UpdateValueByKey(ConfigKey.CookieClearIntervalFF, "0");
                UpdateValueByKey(ConfigKey.CookieClearIntervalOpera, "0");
                UpdateValueByKey(ConfigKey.CookieClearIntervalIE, "0");
                UpdateValueByKey(ConfigKey.CookieClearIntervalEdge, "0");

                UpdateValueByKey(ConfigKey.VpnNetworkState, "0");

            }
            catch (Exception exception)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(exception);
            }
        }

        /// <summary>
        /// Keeps values that live both in the current-user registry and in the Config table in
        /// agreement. These are the install epoch, the next-IPM epoch, the activation key, and the
        /// license activate and disabled epochs. Each value group has its own precedence between
        /// the two copies.
        /// </summary>
        public void UpdateEpochData()
        {
            try
            {
                string epochAtRegistry = PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("epochAtInstall").String();
                string epochForNextIPMRegistry = PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("epochForNextIPM").String();
                string epochAtConfig = PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.InstallDate).String();
                
                // When both copies are usable, the smaller epoch is written to both places. For
                // example, registry 1700000500 and config 1700000000 both end up as 1700000000.
                if (!epochAtRegistry.NullOrWhitespace() && epochAtRegistry != "0" && !epochAtConfig.NullOrWhitespace() && epochAtConfig != "0")
                {
                    List<int> listEpoch = new List<int>();
                    listEpoch.Add(epochAtRegistry.ToInt());
                    listEpoch.Add(epochAtConfig.ToInt());

                    PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue("epochAtInstall", listEpoch.Min().String() ?? "");
                    PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.InstallDate, listEpoch.Min().String() ?? "");
                }
                else if (!epochAtConfig.NullOrWhitespace() && epochAtConfig != "0")
                {
                    // Only the database copy is usable, so it is written to the registry.
                    PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue("epochAtInstall", epochAtConfig.ToInt().String() ?? "");
                }
                else if (!epochAtRegistry.NullOrWhitespace() && epochAtRegistry != "0")
                {
                    // Only the registry copy is usable, so it is written to the database.
                    PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.InstallDate, epochAtRegistry ?? "");
                }
                else
                {
                    // When neither copy is usable, the current time is used as the install time,
                    // and the next IPM is set for 300 seconds later.
                    PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue("epochAtInstall", DateTime.Now.LocalToEpochNoNull().ToInt().String() ?? "");
                    PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue("epochForNextIPM", $"{(DateTime.Now.LocalToEpochNoNull().ToInt() + 300)}");
                    PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.InstallDate, DateTime.UtcNow.LocalToEpochNoNull().ToInt().String() ?? "");
                }

                // Uses the next-IPM value read at the start and reschedules when it is missing,
                // "0" or already past. Convert.ToInt32 throws on non-numeric text; that jumps to
                // the catch, and the activation and license values below are then not reconciled.
                if (epochForNextIPMRegistry.NullOrWhitespace() || epochForNextIPMRegistry == "0" || Convert.ToInt32(epochForNextIPMRegistry) < DateTime.Now.LocalToEpochNoNull().ToInt())
                {
                    int timer = 0;
                    // IpmLaunchTimer is used only when it parses as an integer from 180 to 600
                    // seconds; otherwise 300 is used. For example, 900 falls back to 300, giving a
                    // next epoch of now + 300.
                    if (int.TryParse(Convert.ToString(PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("IpmLaunchTimer")), out int ipmTimer) && ipmTimer >= 180 && ipmTimer <= 600)
                    {
                        timer = ipmTimer;
                    }
                    else
                    {
                        timer = 300;
                    }
                    PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue("epochForNextIPM", $"{(DateTime.Now.LocalToEpochNoNull().ToInt() + timer)}");
                }
                                
                // The registry wins here. When both copies are set, or only the registry is, the
                // database gets the registry value; only when the registry is blank is the
                // database value copied back. In the fallback branches a value of "0" counts as
                // set.
                string activationKeyAtReg = PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(ConfigKey.ActivationKey).String();
                string activationKeyAtConfig = PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.ActivationKey);
                if (!activationKeyAtReg.NullOrWhitespace() && activationKeyAtReg != "0" && !activationKeyAtConfig.NullOrWhitespace() && activationKeyAtConfig != "0")
                {
                    PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.ActivationKey, activationKeyAtReg ?? "");
                }
                else if (!activationKeyAtReg.NullOrWhitespace())
                {
                    PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.ActivationKey, activationKeyAtReg ?? "");
                }
                else if (!activationKeyAtConfig.NullOrWhitespace())
                {
                    PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue(ConfigKey.ActivationKey, activationKeyAtConfig ?? "");
                }
                // Same precedence as the activation key. The copy from the database to the
                // registry is skipped when the database holds "0".
                string epochAtLicenseActivateAtReg = PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(ConfigKey.epochAtLicenseActivate).String();
                string epochAtLicenseActivateAtConfig = PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.epochAtLicenseActivate).String();
                if (!epochAtLicenseActivateAtReg.NullOrWhitespace() && epochAtLicenseActivateAtReg != "0" && !epochAtLicenseActivateAtConfig.NullOrWhitespace() && epochAtLicenseActivateAtConfig != "0")
                {
                    PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.epochAtLicenseActivate, epochAtLicenseActivateAtReg ?? "");
                }
                else if (!epochAtLicenseActivateAtReg.NullOrWhitespace())
                {
                    PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.epochAtLicenseActivate, epochAtLicenseActivateAtReg ?? "");
                }
                else if (!epochAtLicenseActivateAtConfig.NullOrWhitespace() && epochAtLicenseActivateAtConfig != "0")
                {
                    PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue(ConfigKey.epochAtLicenseActivate, epochAtLicenseActivateAtConfig ?? "");
                }

                // Same precedence again. Here a database value of "0" is still copied to a blank
                // registry entry.
                string epochAtLicenseDisabledAtReg = PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(ConfigKey.epochAtLicenseDisabled).String();
                string epochAtLicenseDisabledAtConfig = PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.epochAtLicenseDisabled).String();
                if (!epochAtLicenseDisabledAtReg.NullOrWhitespace() && epochAtLicenseDisabledAtReg != "0" && !epochAtLicenseDisabledAtConfig.NullOrWhitespace() && epochAtLicenseDisabledAtConfig != "0")
                {
                    PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.epochAtLicenseDisabled, epochAtLicenseDisabledAtReg ?? "");
                }
                else if (!epochAtLicenseDisabledAtReg.NullOrWhitespace())
                {
                    PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.epochAtLicenseDisabled, epochAtLicenseDisabledAtReg ?? "");
                }
                else if (!epochAtLicenseDisabledAtConfig.NullOrWhitespace())
                {
                    PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue(ConfigKey.epochAtLicenseDisabled, epochAtLicenseDisabledAtConfig ?? "");
                }

            }
            catch (Exception exception)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(exception, "UpdateEpochData");
            }
        }

        /// <summary>
        /// True only when the name is non-blank and INFORMATION_SCHEMA.TABLES lists no table of
        /// that name. A blank name or any error returns false, which CreateTableIfNotExists reads
        /// as an existing table and so skips creation.
        /// </summary>
        private bool IsTableMissing(string tblName)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(tblName))
                {
                    using (SqlCeConnection connection = new SqlCeConnection(cString))
                    {
                        connection.Open();
                        var command = connection.CreateCommand();
                        command.CommandText = "SELECT Count(*) FROM INFORMATION_SCHEMA.Tables WHERE TABLE_NAME = @tableName";
                        command.Parameters.AddWithValue("@tableName", tblName);
                        int countRow = Convert.ToInt32(command.ExecuteScalar());
                        connection.Close();

                        return countRow == 0;
                    }
                }
                return false;
            }
            catch (Exception exception)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(exception, "DWSEntriesHelper - CheckTableExists");
                return false;
            }
        }

        /// <summary>
        /// Adds a named primary key on one column, with the names placed inside square brackets in
        /// the SQL text. Errors are logged and not reported to the caller.
        /// </summary>
        private void AlterTableForConstraints(string tblName, string constraintName, string colName)
        {
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(cString))
                {
                    connection.Open();
                    SqlCeCommand command = connection.CreateCommand();
                    command.CommandText = "ALTER TABLE [" + tblName + "] ADD CONSTRAINT [" + constraintName + "] PRIMARY KEY ([" + colName + "]);";
                    command.ExecuteNonQuery();
                    connection.Close();
                }
            }
            catch (Exception exception)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(exception, "DWSEntriesHelper - AlterTableForConstraints");
            }
        }

        /// <summary>
        /// Creates one of two known tables, ScanEmailReports or EmailMonitoring, each with an
        /// identity ID column, then makes ID its primary key in a separate statement. Any other
        /// name does nothing. The key is added only right after a CREATE has run, so an existing
        /// table without a key is left unchanged.
        /// </summary>
        public void CreateTableIfNotExists(string tblName) // alter table for primary key
        {
            try
            {
                string strQuery = string.Empty,
                    strKeyConstraint = string.Empty,
                    strkeyColumn = string.Empty;
                if (!String.IsNullOrWhiteSpace(tblName))
                {
                    switch (tblName)
                    {
                        case "ScanEmailReports":
                            // IsTableMissing returns true when no table of this name exists, so
                            // the CREATE text is built only for a missing table. An empty string
                            // here skips both the CREATE and the primary key step.
                            strQuery = IsTableMissing(tblName) ? "CREATE TABLE ScanEmailReports( [ID] INT NOT NULL IDENTITY (1,1), [EmailId] NVARCHAR(50) NOT NULL," +
                                            "[BreachCount] INT NOT NULL DEFAULT 0,[EpochAtScan] INT NOT NULL DEFAULT 0)" : string.Empty;
                            strKeyConstraint = "PK_ScanEmailReports";
                            strkeyColumn = "ID";//set primarykey colum name
                            break;
                        case "EmailMonitoring":
                            // Same pattern as the case above; Status is the only column here that
                            // allows NULL.
                            strQuery = IsTableMissing(tblName) ? "CREATE TABLE EmailMonitoring( [ID] INT NOT NULL IDENTITY (1,1), [EmailId] NVARCHAR(50) NOT NULL, [Status] NVARCHAR(50)," +
                                            "[EpochAtTime] INT NOT NULL DEFAULT 0)" : string.Empty;
                            strKeyConstraint = "PK_EmailMonitoring";
                            strkeyColumn = "ID";//set primarykey colum name
                            break;
                        default: break;
                    }

                    if (!String.IsNullOrWhiteSpace(strQuery))
                    {
                        using (SqlCeConnection connection = new SqlCeConnection(cString))
                        {
                            connection.Open();
                            SqlCeCommand command = connection.CreateCommand();
                            command.CommandText = strQuery;
                            command.ExecuteNonQuery();
                            connection.Close();
                        }
                        
                        if(!String.IsNullOrWhiteSpace(strKeyConstraint) && !String.IsNullOrWhiteSpace(strkeyColumn))
                        {
                            AlterTableForConstraints(tblName, strKeyConstraint, strkeyColumn);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(exception, "CreateTableIfNotExists");
            }
        }
        #endregion
    }
}
