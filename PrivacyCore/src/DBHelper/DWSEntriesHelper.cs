/*
 * Stores and reads back two kinds of email records in a local SQL Server Compact database: scan
 * results with a breach count, and monitoring status entries. Each method opens its own connection
 * from the connection string captured at construction, runs one parameterised command and closes
 * it again. The calls therefore share no open state and can be made in any order. Failures are
 * logged and turned into false or an empty list rather than thrown.
 */
#region

using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Runtime.InteropServices;
using PrivacyCore.Helper;
using PrivacyCore.Models;

#endregion

namespace PrivacyCore.DBHelper
{
    /// <summary>
    /// ComVisible with AutoDual exposes the public methods to COM callers through a dual interface,
    /// and the fixed Guid keeps the class identity the same from build to build.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("01940B68-6A62-4364-AD93-ABC2819F1602")]
    public class DWSEntriesHelper
    {
        private readonly Generic Generic;
        private readonly string cString;

        public DWSEntriesHelper(Generic generic)
        {
            Generic = generic;
            // The connection string is read once here, so this object never sees later changes to
            // it; it is null when either Instance or CommonHelper is null.
            cString = PrivacyCore.Instance?.CommonHelper?.GetDBConnectionString();
        }

        /// <summary>
        /// Adds one ScanEmailReports row and returns true only when the insert reports at least one
        /// affected row; any exception, including a failed open, is logged and yields false.
        /// </summary>
        public bool InsertScannedEmail(string _emailId, int _breachCount, double _scannedOn, string dwsResult)
        {
            try
            {
                using (var connection = new SqlCeConnection(cString))
                {
                    connection.Open();
                    var sqlCommand = connection.CreateCommand();
                    sqlCommand.CommandText =
                        "INSERT INTO ScanEmailReports ([EmailId],[BreachCount],[EpochAtScan]) VALUES (@emailId ,@breachCount,@scannedOn)";
                    sqlCommand.Parameters.AddWithValue("@emailId", _emailId);
                    sqlCommand.Parameters.AddWithValue("@breachCount", _breachCount);
                    // The value is stored unchanged, and GetScanEmailReports compares this column
                    // against a computed epoch value, so both sides must use the same unit.
                    sqlCommand.Parameters.AddWithValue("@scannedOn", _scannedOn);
                    int results = sqlCommand.ExecuteNonQuery();
                    sqlCommand.Dispose();
                    connection.Close();
                    return results > 0;
                }
            }
            catch (System.Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex, "DWSEntriesHelper - InsertScannedEmail");
                return false;
            }
        }

        /// <summary>
        /// minutesBefore is added to the current time, so a look-back window needs a negative
        /// value. For example, -60 selects rows newer than one hour ago. The rows store epoch
        /// seconds, so that time goes in as epoch seconds too.
        /// </summary>
        public List<ScanEmailReports> GetScanEmailReports(int minutesBefore)
        {
            List<ScanEmailReports> retValue = new List<ScanEmailReports>();
            try
            {
                using (var connection = new SqlCeConnection(cString))
                {
                    connection.Open();
                    var selectCommand = connection.CreateCommand();
                    string t =
                        "SELECT * FROM ScanEmailReports where  EpochAtScan > @from order by EpochAtScan desc";
                    selectCommand.CommandText = t;
                    selectCommand.Parameters.AddWithValue("@from", DateTime.Now.AddMinutes(minutesBefore).LocalToEpochNoNull());
                    var dataReader = selectCommand.ExecuteReader();
                    while (dataReader.Read())
                    {
                        // A NULL column converts to an empty string, and any text that isn't a
                        // whole number leaves TryParse at 0, so such rows are still returned with
                        // a zero count or time instead of being skipped.
                        int.TryParse(Convert.ToString(dataReader["BreachCount"]), out int breachCount);
                        int.TryParse(Convert.ToString(dataReader["EpochAtScan"]), out int scannedOn);
                        retValue.Add(new ScanEmailReports()
                        {
                            EmailId = Convert.ToString(dataReader["EmailId"]),
                            BreachCount = breachCount,
                            ScannedOn = scannedOn
                        });
                    }

                    connection.Close();
                    return retValue;
                }
            }
            catch (System.Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex, "DWSEntriesHelper - GetPotentialTrackingAttempts");
                // On any error the rows gathered so far are dropped and an empty list is returned,
                // so a caller can't tell a failure from an empty window.
                return new List<ScanEmailReports>();
            }
        }

        /// <summary>
        /// Adds one status entry per call and returns true when the insert affects a row; no check
        /// for an existing entry for the same email is made here.
        /// </summary>
        public bool InsertEmailMonitoring(string _emailId, string _status, double _epochTime)
        {
            try
            {
                using (var connection = new SqlCeConnection(cString))
                {
                    connection.Open();
                    var sqlCommand = connection.CreateCommand();
                    sqlCommand.CommandText =
                        "INSERT INTO EmailMonitoring ([EmailId],[Status],[EpochAtTime]) VALUES (@emailId ,@status,@epochTime)";
                    sqlCommand.Parameters.AddWithValue("@emailId", _emailId);
                    sqlCommand.Parameters.AddWithValue("@status", _status);
                    sqlCommand.Parameters.AddWithValue("@epochTime", _epochTime);
                    int results = sqlCommand.ExecuteNonQuery();
                    sqlCommand.Dispose();
                    connection.Close();
                    return results > 0;
                }
            }
            catch (System.Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex, "DWSEntriesHelper - InsertEmailMonitoring");
                return false;
            }
        }

        /// <summary>
        /// Uses the same window rule as GetScanEmailReports: minutesBefore is added to the current
        /// local time, so -1440 returns entries from the last day, newest first.
        /// </summary>
        public List<EmailMonitoringReports> GetEmailMonitoredReports(int minutesBefore)
        {
            List<EmailMonitoringReports> retValue = new List<EmailMonitoringReports>();
            try
            {
                using (var connection = new SqlCeConnection(cString))
                {
                    connection.Open();
                    var selectCommand = connection.CreateCommand();
                    string t =
                        "SELECT * FROM EmailMonitoring where  EpochAtTime > @from order by EpochAtTime desc";
                    selectCommand.CommandText = t;
                    selectCommand.Parameters.AddWithValue("@from", DateTime.Now.AddMinutes(minutesBefore).LocalToEpochNoNull());
                    var dataReader = selectCommand.ExecuteReader();
                    while (dataReader.Read())
                    {
                        // As with the scan reports, an EpochAtTime that doesn't parse as an int
                        // comes back as 0 rather than dropping the row.
                        int.TryParse(Convert.ToString(dataReader["EpochAtTime"]), out int epochTime);
                        retValue.Add(new EmailMonitoringReports()
                        {
                            EmailId = Convert.ToString(dataReader["EmailId"]),
                            Status = Convert.ToString(dataReader["Status"]),
                            EpochAtTime = epochTime
                        });
                    }

                    connection.Close();
                    return retValue;
                }
            }
            catch (System.Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex, "DWSEntriesHelper - GetPotentialTrackingAttempts");
                // Errors give an empty list, the same result as a window with no entries.
                return new List<EmailMonitoringReports>();
            }
        }
    }
}
