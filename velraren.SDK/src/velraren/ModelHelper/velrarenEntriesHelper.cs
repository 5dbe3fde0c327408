using dravoVik.ModelHelper;
using dravoVik.Models;
using PrivacyCore.Helper;
using AvatarConst = PrivacyCore.Models.Constants.AvatarConst;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using velraren.SDK.Helper;
using velraren.SDK.Model;

namespace velraren.ModelHelper
{
    #region DB

    /// <summary>
    /// Data access for the TrackOFFEntries table. Rows with an empty ParentURL and an empty
    /// ChildURL are fingerprint-protection runs. Rows with a non-empty ParentURL are tracking
    /// entries. Every method reassigns the shared conn field, so one instance should not run two of
    /// these methods at the same time.
    /// </summary>
    public class velrarenEntriesHelper
    {
        private SqlCeConnection conn;
        /// <summary>
        /// Read on every access, so each new connection picks up the current value from Helper.
        /// </summary>
        public string connectionString => velraren.SDK.Helper.Helper.GetConnectionString();

        /// <summary>
        /// Returns true only when a row was written. Any exception is logged and reported as false.
        /// </summary>
        public bool Insert(DateTime trackOffEntryDate, string parentUrl, string childUrl)
        {
            try
            {
                conn = new SqlCeConnection(connectionString);
                ConnectionOpen();
                var cmd = conn.CreateCommand();
                cmd.CommandText = "INSERT INTO TrackOFFEntries ([TrackOFFEntryDate],[ParentURL],[ChildURL]) VALUES (@trackOffEntryDate ,@parentUrl,@childUrl)";
                cmd.Parameters.AddWithValue("@trackOffEntryDate", trackOffEntryDate);
                cmd.Parameters.AddWithValue("@parentUrl", parentUrl);
                cmd.Parameters.AddWithValue("@childUrl", childUrl);
                var iRowsAffected = cmd.ExecuteNonQuery();
                cmd.Dispose();
                ConnectionClose();
                if (iRowsAffected > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ef)
            {
                Helper.WriteLogEntries(ef, "velrarenEntriesHelper => Insert");
                return false;
            }
        }

        /// <summary>
        /// Clears both tracking entries and protection runs. Returns false on an empty table as
        /// well as on error.
        /// </summary>
        public bool Delete()
        {
            try
            {
                conn = new SqlCeConnection(connectionString);
                ConnectionOpen();
                var cmd = conn.CreateCommand();
                cmd.CommandText = "DELETE FROM TrackOFFEntries";
                var iRowsAffected = cmd.ExecuteNonQuery();
                cmd.Dispose();
                ConnectionClose();
                if (iRowsAffected > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ef)
            {
                Helper.WriteLogEntries(ef, "velrarenEntriesHelper => Delete");
                return false;
            }
        }

        /// <summary>
        /// Deletes tracking entries with id up to and including trackID. Protection runs are never
        /// touched because an empty ParentURL is excluded.
        /// </summary>
        public bool DeleteTrackOffEntries(int trackID)
        {
            int iRowsAffected = 0;
            try
            {
                conn = new SqlCeConnection(connectionString);
                ConnectionOpen();
                SqlCeCommand cmd = conn.CreateCommand();
                // The "!= ''" test alone already drops NULL rows, since comparing NULL gives
                // unknown. The IS NOT NULL check states that rule outright.
                cmd.CommandText = "Delete FROM TrackOFFEntries where id <= @ID AND [ParentURL] != '' AND [ParentURL] IS NOT NULL";
                cmd.Parameters.AddWithValue("@ID", trackID);
                iRowsAffected = cmd.ExecuteNonQuery();
                cmd.Dispose();
                return iRowsAffected > 0;
            }
            catch (Exception ef)
            {
                Helper.WriteLogEntries(ef, "velrarenEntriesHelper => DeleteTrackOffEntries");
                return false;
            }
            finally
            {
                ConnectionClose();
            }
        }

        /// <summary>
        /// Mirror of DeleteTrackOffEntries for rows whose ParentURL is empty. The ChildURL value is
        /// not checked here, unlike DeleteDG.
        /// </summary>
        public bool DeleteFingerPrintEntries(int trackID)
        {
            int iRowsAffected = 0;
            try
            {
                conn = new SqlCeConnection(connectionString);
                ConnectionOpen();
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = "Delete FROM TrackOFFEntries where id <= @ID AND [ParentURL] = ''";
                cmd.Parameters.AddWithValue("@ID", trackID);
                iRowsAffected = cmd.ExecuteNonQuery();
                cmd.Dispose();
                return iRowsAffected > 0;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenEntriesHelper => DeleteFingerPrintEntries");
                return false;
            }
            finally
            {
                ConnectionClose();
            }
        }

        /// <summary>
        /// Removes every protection run, meaning rows where both URLs are empty.
        /// </summary>
        public bool DeleteDG()
        {
            try
            {
                conn = new SqlCeConnection(connectionString);
                ConnectionOpen();
                var cmd = conn.CreateCommand();
                cmd.CommandText = "DELETE FROM TrackOFFEntries where ParentUrl='' and ChildUrl=''";
                var iRowsAffected = cmd.ExecuteNonQuery();
                cmd.Dispose();
                ConnectionClose();
                if (iRowsAffected > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ef)
            {
                Helper.WriteLogEntries(ef, "velrarenEntriesHelper => DeleteDG");
                return false;
            }
        }

        /// <summary>
        /// Removes every tracking entry. Rows with a NULL ParentUrl fail the "&lt;&gt;" test and
        /// are kept.
        /// </summary>
        public bool DeleteTracking()
        {
            try
            {
                conn = new SqlCeConnection(connectionString);
                ConnectionOpen();
                var cmd = conn.CreateCommand();
                cmd.CommandText = "DELETE FROM TrackOFFEntries where ParentUrl<>''";
                var iRowsAffected = cmd.ExecuteNonQuery();
                cmd.Dispose();
                ConnectionClose();
                if (iRowsAffected > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ef)
            {
                Helper.WriteLogEntries(ef, "velrarenEntriesHelper => DeleteTracking");
                return false;
            }
        }

        /// <summary>
        /// Builds one text report, newest first. The first entry has no "***" prefix and every
        /// later entry starts with "***", so "***" works as a separator. Returns "" on an empty
        /// table or on error.
        /// </summary>
        public string Select()
        {
            string entries = string.Empty;
            try
            {
                conn = new SqlCeConnection(connectionString);
                var cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT * FROM TrackOFFEntries order by TrackOFFEntryDate desc";
                ConnectionOpen();
                var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Columns are read by position: 1 is the date, 2 the parent URL, 3 the child
                    // URL. This depends on the table's column order. When there is no child URL,
                    // the entry shows a single source line instead of Parent and Child lines.
                    if (string.IsNullOrEmpty(Convert.ToString(reader[3])))
                    {
                        if (!string.IsNullOrEmpty(entries))
                        {
                            entries = entries + "***Potential Tracking Attempt" + Environment.NewLine + Convert.ToString(reader[1]) + Environment.NewLine +
                                "Source: " + Environment.NewLine + "\t" + Convert.ToString(reader[2])
                              + "\n";
                        }
                        else
                        {
                            entries = "Potential Tracking Attempt" + Environment.NewLine + Convert.ToString(reader[1]) + Environment.NewLine +
                                "Source: " + Environment.NewLine + "\t" + Convert.ToString(reader[2])
                              + "\n";
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(entries))
                        {
                            entries = entries + "***Potential Tracking Attempt" + Environment.NewLine + Convert.ToString(reader[1]) + Environment.NewLine +
                                "Source: " + Environment.NewLine + "\t Parent: " + Convert.ToString(reader[2])
                                + Environment.NewLine + "\t Child: " + Convert.ToString(reader[3])
                              + "\n";
                        }
                        else
                        {
                            entries = "Potential Tracking Attempt" + Environment.NewLine + Convert.ToString(reader[1]) + Environment.NewLine +
                                "Source: " + Environment.NewLine + "\t Parent: " + Convert.ToString(reader[2])
                                 + Environment.NewLine + "\t Child: " + Convert.ToString(reader[3])
                              + "\n";
                        }
                    }
                }
                return entries;
            }
            catch (Exception ef)
            {
                Helper.WriteLogEntries(ef, "velrarenEntriesHelper => Select");
                return "";
            }
            finally
            {
                ConnectionClose();
            }
        }

        /// <summary>
        /// Counts tracking entries only. Returns 0 both when there are none and on error.
        /// </summary>
        public int GetTrackingCount()
        {
            try
            {
                conn = new SqlCeConnection(connectionString);
                var cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT count(*) as totalcount FROM TrackOFFEntries where ParentUrl!=''";
                ConnectionOpen();
                SqlCeDataReader rdr = cmd.ExecuteReader();
                int trackingCount = 0;

                if (rdr.Read())
                {
                    trackingCount = Convert.ToInt32(rdr["totalcount"]);
                }

                return trackingCount;

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenEntriesHelper => GetTrackingCount");
                return 0;
            }
            finally
            {
                ConnectionClose();
            }
        }

        /// <summary>
        /// True when at least one of the newest recordsToCheckForLast tracking entries has
        /// IsBlocked = 1. The inner TOP picks the window first, and the outer filter then looks
        /// inside it. For example, with N = 3 and the three newest entries unblocked, the result is
        /// false even if older entries were blocked.
        /// </summary>
        public bool CheckIfTrackingBlockedForLastNRecords(int recordsToCheckForLast)
        {
            try
            {
                conn = new SqlCeConnection(connectionString);
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT * FROM (SELECT TOP (@recordsToCheckForLast) * FROM [TrackOFFEntries] WHERE [ParentURL] IS NOT NULL AND [ParentURL] != '' ORDER BY [TrackOFFEntryDate] DESC) AS T WHERE [IsBlocked] = 1";
                cmd.Parameters.AddWithValue("@recordsToCheckForLast", recordsToCheckForLast);
                ConnectionOpen();
                SqlCeDataReader rdr = cmd.ExecuteReader();
                if (rdr.Read())
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenEntriesHelper => CheckIfTrackingBlockedForLastNRecords");
                return false;
            }
            finally
            {
                ConnectionClose();
            }
        }

        /// <summary>
        /// Trims a URL to its first 50 characters plus "...", so the result is at most 53
        /// characters. Null, empty or whitespace input gives an empty string.
        /// </summary>
        public string ShortenThisURL(string url)
        {
            string shortenedUrl = string.Empty;
            try
            {
                if (!string.IsNullOrWhiteSpace(url))
                {
                    shortenedUrl = url.Length > 50 ? url.Substring(0, 50) + "..." : url;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenEntriesHelper => ShortenThisURL");
            }
            return shortenedUrl;
        }

        /// <summary>
        /// One display row per table row, newest first. Returns null on error, not an empty list,
        /// so callers must check for null.
        /// </summary>
        public List<AllActivityList> GetAllActivityList()
        {
            List<AllActivityList> lstAllActivityList = new List<AllActivityList>();
            try
            {
                conn = new SqlCeConnection(connectionString);
                var cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT * FROM TrackOFFEntries order by TrackOFFEntryDate desc";
                ConnectionOpen();
                var reader = cmd.ExecuteReader();
                AllActivityList report = new AllActivityList();
                while (reader.Read())
                {
                    report = new AllActivityList();
                    var childURL = Convert.ToString(reader["ChildUrl"]);
                    //Fingerprint
                    if (string.IsNullOrEmpty(Convert.ToString(reader["ChildUrl"])) || Convert.ToString(reader["ChildUrl"]) == "")
                    {
                        report.TrackedDate = reader["TrackOFFEntryDate"].ToLocalDateTime();
                        report.TrackedDateLong = Convert.ToString(reader["TrackOFFEntryDateLong"]);
                        report.SourceUrl = Convert.ToString(reader["ParentUrl"]);
                        report.SourceShortUrl = ShortenThisURL(report.SourceUrl);
                        report.IsParentvisible = false;
                        // IsFG and Istracking are always opposite. Only a row with both URLs empty
                        // counts as a protection run.
                        if (string.IsNullOrEmpty(Convert.ToString(reader["ParentUrl"])) || Convert.ToString(reader["ParentUrl"]) == "")
                        {
                            report.Istracking = false;
                            report.IsFG = true;
                        }
                        else
                        {
                            report.Istracking = true;
                            report.IsFG = false;
                        }
                    }
                    else
                    {
                        report.TrackedDate = reader["TrackOFFEntryDate"].ToLocalDateTime();
                        report.TrackedDateLong = Convert.ToString(reader["TrackOFFEntryDateLong"]);
                        report.SourceUrl = Convert.ToString(reader["ParentUrl"]);
                        report.SourceShortUrl = ShortenThisURL(report.SourceUrl);
                        report.ChildUrl = Convert.ToString(reader["ChildUrl"]);
                        // The label comes from the language dictionary under the "TrackingScript"
                        // key, so that key must exist or the lookup will throw.
                        report.ChildString = Convert.ToString(Constants.Dictionary.LanguageDictionary["TrackingScript"]);
                        report.ChildShortUrl = ShortenThisURL(report.ChildUrl);
                        report.IsParentvisible = false;
                        report.IsFG = false;
                        report.Istracking = true;
                    }
                    lstAllActivityList.Add(report);
                }
                return lstAllActivityList;
            }
            catch (Exception ef)
            {
                Helper.WriteLogEntries(ef, "velrarenEntriesHelper => GetAllActivityList");
                return null;
            }
            finally
            {
                ConnectionClose();
            }
        }

        /// <summary>
        /// Dates of protection runs, newest first, converted with the current culture's formatting.
        /// On error it returns whatever was read before the failure.
        /// </summary>
        public List<string> GetFGList()
        {
            List<string> FGList = new List<string>();
            try
            {
                conn = new SqlCeConnection(connectionString);
                var cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT TrackOFFEntryDate FROM TrackOFFEntries where ParentUrl='' and ChildUrl=''  order by TrackOFFEntryDate desc";
                ConnectionOpen();
                var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    string trackingDate = Convert.ToString(reader[0]);
                    FGList.Add(trackingDate);
                }
                return FGList;
            }
            catch (Exception ef)
            {
                Helper.WriteLogEntries(ef, "velrarenEntriesHelper => GetFGList");

                return FGList;
            }
            finally
            {
                ConnectionClose();
            }
        }

        /// <summary>
        /// Opens only a closed connection. Failures are logged and swallowed, so the next command
        /// fails and the caller's catch handles it.
        /// </summary>
        public void ConnectionOpen()
        {
            try
            {
                if (conn != null && conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenEntriesHelper => ConnectionOpen");
            }
        }

        /// <summary>
        /// Closing an already closed or null connection is a no-op, which lets finally blocks call
        /// this unconditionally.
        /// </summary>
        public void ConnectionClose()
        {
            try
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenEntriesHelper => ConnectionClose");
            }
        }

        /// <summary>
        /// Prunes FoundJS first, then deletes log rows older than seven days from the database's
        /// current time. DeleteFoundJS replaces and closes conn, so it must finish before the new
        /// connection is made. The return value reflects only the TrackOFFEntries delete; a FoundJS
        /// error is logged and ignored.
        /// </summary>
        public bool DeleteEntriesOfPrevWeek()
        {
            try
            {
                DeleteFoundJS();
                conn = new SqlCeConnection(connectionString);
                ConnectionOpen();
                var cmd = conn.CreateCommand();
                cmd.CommandText = "DELETE FROM TrackOFFEntries WHERE TrackOFFEntryDate < DATEADD(day, -7, GETDATE())";
                var numRows = cmd.ExecuteNonQuery();
                cmd.Dispose();
                ConnectionClose();
                if (numRows > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenEntriesHelper => DeleteEntriesOfPrevWeek");
                return false;
            }
        }

        /// <summary>
        /// Keeps the 1000 highest FoundJS ids and deletes the rest. Fewer than 1000 rows means
        /// nothing is deleted and the method returns false.
        /// </summary>
        public bool DeleteFoundJS()
        {
            try
            {
                conn = new SqlCeConnection(connectionString);
                ConnectionOpen();
                var cmd = conn.CreateCommand();
                cmd.CommandText = "DELETE FROM FoundJS WHERE id not in (select top 1000 id from FoundJS order by ID desc)";
                var numRows = cmd.ExecuteNonQuery();
                cmd.Dispose();
                ConnectionClose();
                if (numRows > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenEntriesHelper => DeleteFoundJS");
                return false;
            }
        }

        /// <summary>
        /// Top five host names by count of tracking entries from the first of the current month at
        /// 00:00 up to now. On the 17th, for example, the window starts on the 1st. Ties at fifth
        /// place are cut by the engine's ordering. On error it returns the rows read so far.
        /// </summary>
        public List<TopTrackingWebsites> GetTopFiveTrackingWebsites()
        {
            var lstTrackingWebsites = new List<TopTrackingWebsites>();
            try
            {
                conn = new SqlCeConnection(connectionString);
                var cmd = conn.CreateCommand();
                string preQuery = @"SELECT TOP 5 F.[Site] AS [ParentURL],COUNT(F.[Site]) AS [TotalTrack] FROM ( SELECT CASE WHEN (CHARINDEX('/',T.[ParentURL])) > 0 THEN SUBSTRING(T.[ParentURL],1,(CHARINDEX('/',T.[ParentURL])-1)) WHEN (CHARINDEX('?',T.[ParentURL])) > 0 THEN SUBSTRING(T.[ParentURL],1,(CHARINDEX('?',T.[ParentURL])-1)) ELSE SUBSTRING(T.[ParentURL],1,LEN(T.[ParentURL])) END AS [Site] FROM(SELECT REPLACE(REPLACE(REPLACE(LOWER([ParentURL]),'https://',''),'http://',''),'www.','') AS [ParentURL] FROM TrackOFFEntries WHERE [ParentURL] != '' AND [ParentURL] IS NOT NULL AND [TrackOFFEntryDate] <= GETDATE()  AND[TrackOFFEntryDate] >= DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) AS T ) AS F GROUP BY F.[Site] ORDER BY [TotalTrack] DESC";
                cmd.CommandText = preQuery;
                ConnectionOpen();
                var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    lstTrackingWebsites.Add(new TopTrackingWebsites() { SiteName = Convert.ToString(reader[0]), TrackingCount = Convert.ToInt32(reader[1]) });
                }
                return lstTrackingWebsites;
            }
            catch (Exception ef)
            {
                Helper.WriteLogEntries(ef, "velrarenEntriesHelper => GetTopFiveTrackingWebsites");
                return lstTrackingWebsites;
            }
            finally
            {
                ConnectionClose();
            }
        }

        /// <summary>
        /// Like GetAllActivityList but carries each row's ID and sets no tracking or protection
        /// flags. It also returns null on error.
        /// </summary>
        public List<velrarenList> GetAllActivityDetailsList()
        {
            List<velrarenList> lstAllActivityList = new List<velrarenList>();
            try
            {
                conn = new SqlCeConnection(connectionString);
                var cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT * FROM TrackOFFEntries order by TrackOFFEntryDate desc";
                ConnectionOpen();
                var reader = cmd.ExecuteReader();
                velrarenList report = new velrarenList();
                while (reader.Read())
                {
                    report = new velrarenList();

                    // Fingerprint Activity
                    if (string.IsNullOrEmpty(Convert.ToString(reader["ChildUrl"])) || Convert.ToString(reader["ChildUrl"]) == "")
                    {
                        report.TrackedDate = reader["TrackOFFEntryDate"].ToLocalDateTime();
                        report.TrackedDateLong = Convert.ToString(reader["TrackOFFEntryDateLong"]);
                        report.SourceUrl = Convert.ToString(reader["ParentUrl"]);
                        report.Id = Convert.ToInt32(reader["ID"]);
                        report.SourceShortUrl = ShortenThisURL(report.SourceUrl);
                        report.IsParentvisible = false;
                    }
                    else
                    {
                        report.Id = Convert.ToInt32(reader["ID"]);
                        report.TrackedDate = reader["TrackOFFEntryDate"].ToLocalDateTime();
                        report.TrackedDateLong = Convert.ToString(reader["TrackOFFEntryDateLong"]);
                        report.SourceUrl = Convert.ToString(reader["ParentUrl"]);
                        report.SourceShortUrl = ShortenThisURL(report.SourceUrl);
                        report.ChildUrl = Convert.ToString(reader["ChildUrl"]);
                        report.ChildShortUrl = ShortenThisURL(report.ChildUrl);
                        report.ChildString = Convert.ToString(Constants.Dictionary.LanguageDictionary["TrackingScript"]);
                        report.IsParentvisible = false;
                    }
                    lstAllActivityList.Add(report);
                }
                return lstAllActivityList;
            }
            catch (Exception ef)
            {
                Helper.WriteLogEntries(ef, "velrarenEntriesHelper => GetAllActivityDetailsList");
                return null;
            }
            finally
            {
                ConnectionClose();
            }
        }

        /// <summary>
        /// Highest tracking-entry id above the given id. MAX over no rows yields NULL, which
        /// converts to "" and fails TryParse, so the result is 0 in that case as well as on error.
        /// </summary>
        public int GetLastTrackingActivityID(int id)
        {
            try
            {
                int lastTrackerId = 0;
                // The data adapter opens and closes its own connection during Fill. The
                // ConnectionClose in finally acts on the shared field, not on this local
                // connection.
                using (DataSet dataSet = new DataSet())
                {
                    using (SqlCeDataAdapter dataAdapter = new SqlCeDataAdapter())
                    {
                        using (SqlCeConnection sqlConnection = new SqlCeConnection(connectionString))
                        {
                            var cmd = sqlConnection.CreateCommand();
                            cmd.CommandText = "SELECT MAX(id) FROM TrackOFFEntries where id > @id and parentURL != ''";
                            cmd.Parameters.AddWithValue("@id", id);

                            dataAdapter.SelectCommand = cmd;
                            dataAdapter.Fill(dataSet, "TrackOFFEntries");

                            DataTable dataTable = dataSet.Tables["TrackOFFEntries"];
                            if (dataTable?.Rows.Count > 0)
                            {
                                int.TryParse(Convert.ToString(dataTable?.Rows[0][0]), out lastTrackerId);
                            }
                            dataAdapter.Dispose();
                        }
                    }
                }

                return lastTrackerId;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenEntriesHelper => GetLastTrackingActivityID");
                return 0;
            }
            finally
            {
                ConnectionClose();
            }
        }

        /// <summary>
        /// Number of tracking entries newer than the given id. Pair it with
        /// GetLastTrackingActivityID to get the new-entry count and the next id to resume from.
        /// </summary>
        public int GetLatestTrackingActivityCount(int id)
        {
            try
            {
                int totalCount = 0;
                using (DataSet dataSet = new DataSet())
                {
                    using (SqlCeDataAdapter dataAdapter = new SqlCeDataAdapter())
                    {
                        using (SqlCeConnection sqlConnection = new SqlCeConnection(connectionString))
                        {
                            var cmd = sqlConnection.CreateCommand();
                            cmd.CommandText = "SELECT Count(*) FROM TrackOFFEntries where id > @id and parentURL != ''";
                            cmd.Parameters.AddWithValue("@id", id);

                            dataAdapter.SelectCommand = cmd;
                            dataAdapter.Fill(dataSet, "TrackOFFEntries");

                            DataTable dataTable = dataSet.Tables["TrackOFFEntries"];
                            if (dataTable?.Rows.Count > 0)
                            {
                                totalCount = Convert.ToInt32(dataTable?.Rows[0][0]);
                            }
                            dataAdapter.Dispose();
                        }
                    }
                }
                return totalCount;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenEntriesHelper => GetLatestTrackingActivityCount");
                return 0;
            }
            finally
            {
                ConnectionClose();
            }
        }

        /// <summary>
        /// Records the tracker count only on the latest protection run, and only while its
        /// TrackersLost is still -1. That means -1 marks a run not yet counted, and a run is never
        /// overwritten once set. Returns true when nothing needed updating, and false only on a
        /// failed update or error.
        /// </summary>
        public bool UpdateLastTrackerCount(int trackersLost)
        {
            try
            {
                var lastObfuscation = GetLastNObfuscationHistory(1);
                if(lastObfuscation != null && lastObfuscation.Count == 1)
                {
                    var lastObfuscationId = lastObfuscation.FirstOrDefault().Id;
                    var lastRunTrackersLost = lastObfuscation.FirstOrDefault().TrackersLost;
                    // An Id of 0 can only come from a row whose ID column reads 0. Such a row is
                    // treated as having no run to update.
                    if (lastObfuscationId != 0 && lastRunTrackersLost == -1)
                    {
                        using (SqlCeConnection conn = new SqlCeConnection(connectionString))
                        {
                            conn.Open();

                            SqlCeCommand cmd = conn.CreateCommand();
                            cmd.CommandText = "UPDATE TrackOFFEntries SET TrackersLost = @trackersLost WHERE [ID] = @id";
                            cmd.Parameters.AddWithValue("@trackersLost", trackersLost);
                            cmd.Parameters.AddWithValue("@id", lastObfuscationId);

                            int numRows = cmd.ExecuteNonQuery();
                            cmd.Dispose();
                            conn.Close();

                            if (numRows > 0)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "AEH - UpdateLastTrackerCount");
                return false;
            }
        }

        /// <summary>
        /// The newest n protection runs. A NULL AvatarId or TrackersLost makes Convert throw, so
        /// the whole call logs the error and returns an empty list instead of partial results.
        /// </summary>
        public List<ObfuscationData> GetLastNObfuscationHistory(int n)
        {
            var historyList = new List<ObfuscationData>();
            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(connectionString))
                {
                    conn.Open();

                    SqlCeCommand cmd = conn.CreateCommand();
                    string preQuery = "SELECT TOP (@count) ID, TrackOFFEntryDate, AvatarId, AvatarName,TrackersLost FROM TrackOFFEntries where ParentUrl = '' and ChildUrl = '' order by TrackOFFEntryDate desc";
                    cmd.CommandText = preQuery;
                    cmd.Parameters.AddWithValue("@count", n);

                    SqlCeDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        historyList.Add(new ObfuscationData()
                        {
                            Id = Convert.ToInt32(rdr[0]),
                            ObfuscatedDateTime = Convert.ToDateTime(rdr[1]),
                            AvatarId = Convert.ToInt32(rdr[2]),
                            AvatarName = Convert.ToString(rdr[3]),
                            TrackersLost = Convert.ToInt32(rdr[4])
                        });
                    }
                    conn.Close();

                    return historyList;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "AEH - GetObfuscationHistory");
                return new List<ObfuscationData>();
            }
        }

        /// <summary>
        /// Writes a fingerprint-change row (empty ParentURL and ChildURL) with a random avatar that none
        /// of the last AvatarConst.LastNCheck runs used, and TrackersLost -1 until UpdateLastTrackerCount
        /// counts it.
        /// </summary>
        public bool InsertObfuscationRecord(DateTime trackOffEntryDate, string parentUrl, string childUrl, out int avatarId, out string avatarName, string browserFor)
        {
            avatarId = 0;
            avatarName = string.Empty;
            try
            {
                var random = new Random();
                var lastIds = GetLastNObfuscationHistory(AvatarConst.LastNCheck).Select(o => o.AvatarId).ToList();
                var freeIds = Enumerable.Range(AvatarConst.MinAvatarId, AvatarConst.MaxAvatarId - AvatarConst.MinAvatarId + 1).Except(lastIds).ToList();
                avatarId = freeIds.Count > 0 ? freeIds[random.Next(freeIds.Count)] : random.Next(AvatarConst.MinAvatarId, AvatarConst.MaxAvatarId + 1);
                avatarName = AvatarConst.AvatarAdjective[random.Next(AvatarConst.AvatarAdjective.Length)] + " " + AvatarConst.AvatarNoun[random.Next(AvatarConst.AvatarNoun.Length)];
                using (SqlCeConnection conn = new SqlCeConnection(connectionString))
                {
                    conn.Open();
                    SqlCeCommand cmd = conn.CreateCommand();
                    cmd.CommandText = "INSERT INTO TrackOFFEntries ([TrackOFFEntryDate],[ParentURL],[ChildURL],[BrowserFor],[AvatarId],[AvatarName],[TrackersLost]) VALUES (@trackOffEntryDate,@parentUrl,@childUrl,@browserFor,@avatarId,@avatarName,-1)";
                    cmd.Parameters.AddWithValue("@trackOffEntryDate", trackOffEntryDate);
                    cmd.Parameters.AddWithValue("@parentUrl", parentUrl);
                    cmd.Parameters.AddWithValue("@childUrl", childUrl);
                    cmd.Parameters.AddWithValue("@browserFor", browserFor);
                    cmd.Parameters.AddWithValue("@avatarId", avatarId);
                    cmd.Parameters.AddWithValue("@avatarName", avatarName);
                    int numRows = cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    conn.Close();
                    return numRows > 0;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenEntriesHelper => InsertObfuscationRecord");
                return false;
            }
        }

        public bool UpdateTrackOffEntries(int id, int avatarId)
        {
            return UpdateTrackOffEntry(id, "AvatarId", avatarId);
        }

        public bool UpdateTrackOffEntriesForAvatarName(int id, string avatarName)
        {
            return UpdateTrackOffEntry(id, "AvatarName", avatarName);
        }

        private bool UpdateTrackOffEntry(int id, string column, object value)
        {
            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(connectionString))
                {
                    conn.Open();
                    SqlCeCommand cmd = conn.CreateCommand();
                    cmd.CommandText = "UPDATE TrackOFFEntries SET [" + column + "] = @value WHERE [ID] = @id";
                    cmd.Parameters.AddWithValue("@value", value);
                    cmd.Parameters.AddWithValue("@id", id);
                    int numRows = cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    conn.Close();
                    return numRows > 0;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenEntriesHelper => UpdateTrackOffEntry");
                return false;
            }
        }

        /// <summary>
        /// Fingerprint changes newer than now plus minutesBefore (a negative offset), newest first; null on error.
        /// </summary>
        public List<ObfuscationDetails> GetObfuscationHistory(int minutesBefore)
        {
            try
            {
                var historyList = new List<ObfuscationDetails>();
                using (SqlCeConnection conn = new SqlCeConnection(connectionString))
                {
                    conn.Open();
                    SqlCeCommand cmd = conn.CreateCommand();
                    cmd.CommandText = "SELECT ID, TrackOFFEntryDate, AvatarId, AvatarName, TrackersLost FROM TrackOFFEntries WHERE ParentUrl = '' AND ChildUrl = '' AND TrackOFFEntryDate > @from ORDER BY TrackOFFEntryDate DESC";
                    cmd.Parameters.AddWithValue("@from", DateTime.Now.AddMinutes(minutesBefore));
                    SqlCeDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        historyList.Add(new ObfuscationDetails()
                        {
                            Id = Convert.ToInt32(rdr[0]),
                            ObfuscatedDateTime = Convert.ToDateTime(rdr[1]),
                            AvatarId = Convert.ToInt32(rdr[2]),
                            AvatarName = Convert.ToString(rdr[3]),
                            TrackersLost = Convert.ToString(rdr[4])
                        });
                    }
                    conn.Close();
                }
                return historyList;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenEntriesHelper => GetObfuscationHistory");
                return null;
            }
        }

        /// <summary>
        /// Tracking entries newer than now plus minutesBefore (a negative offset), newest first; null on error.
        /// </summary>
        public List<TrackingDetails> GetPotentialTrackingAttempts(int minutesBefore)
        {
            try
            {
                var trackingList = new List<TrackingDetails>();
                using (SqlCeConnection conn = new SqlCeConnection(connectionString))
                {
                    conn.Open();
                    SqlCeCommand cmd = conn.CreateCommand();
                    cmd.CommandText = "SELECT TrackOFFEntryDate, ParentURL, ChildURL, IsBlocked FROM TrackOFFEntries WHERE ParentURL != '' AND TrackOFFEntryDate > @from ORDER BY TrackOFFEntryDate DESC";
                    cmd.Parameters.AddWithValue("@from", DateTime.Now.AddMinutes(minutesBefore));
                    SqlCeDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        trackingList.Add(new TrackingDetails()
                        {
                            TrackingDateTime = Convert.ToDateTime(rdr[0]),
                            TrackingSource = Convert.ToString(rdr[1]),
                            TrackingChildSource = Convert.ToString(rdr[2]),
                            IsBlocked = rdr[3] != DBNull.Value && Convert.ToBoolean(rdr[3])
                        });
                    }
                    conn.Close();
                }
                return trackingList;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenEntriesHelper => GetPotentialTrackingAttempts");
                return null;
            }
        }

        /// <summary>
        /// Deletes the "PotentialTracking" or "FingerprintChange" rows older than now plus minutesBefore
        /// (a negative offset); false for another type or on error.
        /// </summary>
        public bool DeleteHistoryRecords(int minutesBefore, string type, out int recordsDeleted)
        {
            recordsDeleted = 0;
            string rowFilter;
            switch (type?.ToLower()?.Trim())
            {
                case "potentialtracking":
                    rowFilter = "ParentURL != ''";
                    break;
                case "fingerprintchange":
                    rowFilter = "ParentURL = '' AND ChildURL = ''";
                    break;
                default:
                    return false;
            }
            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(connectionString))
                {
                    conn.Open();
                    SqlCeCommand cmd = conn.CreateCommand();
                    cmd.CommandText = "DELETE FROM TrackOFFEntries WHERE " + rowFilter + " AND TrackOFFEntryDate < @expire";
                    cmd.Parameters.AddWithValue("@expire", DateTime.Now.AddMinutes(minutesBefore));
                    recordsDeleted = cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    conn.Close();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenEntriesHelper => DeleteHistoryRecords");
                return false;
            }
        }
    }

    /// <summary>
    /// Display row for the detailed activity list. ParentUrl, ParentString and ParentShortUrl are
    /// not filled by this class's queries.
    /// </summary>
    public class velrarenList
    {
        public DateTime TrackedDate { get; set; }
        public string TrackedDateLong { get; set; }

        public string SourceUrl { get; set; }

        public string ParentUrl { get; set; }

        public string ChildUrl { get; set; }

        public string ParentString { get; set; }

        public string ChildString { get; set; }

        public string SourceShortUrl { get; set; }

        public string ParentShortUrl { get; set; }

        public string ChildShortUrl { get; set; }
        public bool IsParentvisible { get; set; }
        public int Id { get; set; }
    }

    /// <summary>
    /// Display row for the activity list. The Istracking and IsFG flags tell tracking entries and
    /// protection runs apart.
    /// </summary>
    public class AllActivityList
    {
        public DateTime TrackedDate { get; set; }
        public string TrackedDateLong { get; set; }

        public string SourceUrl { get; set; }

        public string ParentUrl { get; set; }

        public string ChildUrl { get; set; }

        public string ParentString { get; set; }

        public string ChildString { get; set; }
        public bool Istracking { get; set; }
        public bool IsFG { get; set; }
        public string SourceShortUrl { get; set; }

        public string ParentShortUrl { get; set; }

        public string ChildShortUrl { get; set; }
        public bool IsParentvisible { get; set; }
    }

    #endregion
}
