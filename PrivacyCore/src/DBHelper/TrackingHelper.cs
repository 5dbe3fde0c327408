/*
 * Stores tracker sightings and avatar (fingerprint-change) rows in one SQL Server Compact table,
 * reads them back as model lists, and keeps running counters and seven-slot graph data about them
 * in config and registry values. Tracking rows and avatar rows are told apart only by their URLs:
 * tracking rows have a non-empty parent URL, and avatar rows have empty parent and child URLs.
 * InsertTrack is the main write path. It filters whitelisted URLs, skips pairs already seen
 * through TrackingExist, inserts the row, then bumps the counters and calls
 * UpdateLastSixMonthsData and UpdateLastSixDaysData. Every other method opens and closes its own
 * connection from the cached connection string and converts stored epoch-second dates back to
 * local time.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Runtime.InteropServices;
using PrivacyCore.Helper;

namespace PrivacyCore.DBHelper
{
    /// <summary>
    /// Exposed to COM with an automatically generated dual interface, so COM clients can call the
    /// public methods as well as .NET code.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("D9B9565C-6A92-42A7-A799-AC29469A7772")]
    public class TrackingHelper
    {
        Helper.Generic Generic;
        /// <summary>
        /// Connection string read once in the constructor. Each method creates, opens and disposes
        /// its own connection with it, so no connection or transaction is shared between calls.
        /// </summary>
        string cString;

        /// <summary>
        /// Substrings checked against both URLs in InsertTrack. A pair that matches any entry is
        /// never stored, and no counters are bumped for it.
        /// </summary>
        private string[] DefaultDomainWhitelist { get; set; }

        /// <summary>
        /// Reads the connection string and the default whitelist once. Later changes to either are
        /// not seen by this object. When the core instance or its CommonHelper is missing, cString
        /// is null, and each method's own try catches and logs the failure when it builds or opens
        /// a connection.
        /// </summary>
        public TrackingHelper(Helper.Generic generic)
        {
            Generic = generic;
            cString = PrivacyCore.Instance?.CommonHelper?.GetDBConnectionString();
            DefaultDomainWhitelist = PrivacyCore.Instance.WhitelistHelper.GetDefaultCookieWhitelist();
        }

        /// <summary>
        /// Returns true when the pair is skipped (whitelisted or already seen) or when the insert
        /// adds a row. It returns false when the insert adds no row or anything throws. Counters
        /// and graphs are bumped after every executed insert, whatever its row count. An exception
        /// part-way through the counter updates returns false even though the row is already
        /// stored, and any counters written before it stay written.
        /// </summary>
        public bool InsertTrack(int epochdatetime, string sourceUrl, string childUrl, string category, string browserFor, int score)
        {
            try
            {
                // isScanScript exempts the scan page's own tracker script from the whitelist test
                // below, so that script is recorded even when its domain is on the default
                // whitelist.
                bool isDefaultUrl = false;
                bool isScanScript = false;

                //Check if URL's are the scan page's own tracker script
                if (sourceUrl?.Contains("scan.privacy-check.example") ?? false)
                {
                    if (childUrl?.Contains("scan.privacy-check.example/js/tracker.js") ?? false)
                    {
                        isDefaultUrl = false;
                        isScanScript = true;
                    }
                }

                //Check if URL's comes Default whitelist
                if (!isScanScript && DefaultDomainWhitelist.Any(a => (sourceUrl?.Contains(a) ?? false) || (childUrl?.Contains(a) ?? false)))
                {
                    // A match is a plain substring test against either URL. A whitelist entry
                    // therefore also matches a URL that only contains it in its path or query, not
                    // just in its host.
                    isDefaultUrl = true;
                }

                // Whitelisted and already-seen pairs skip the insert and all counter updates and
                // end in return true. If TrackingExist itself fails it returns false, so a read
                // error lets the row be inserted.
                if (!isDefaultUrl && !TrackingExist(epochdatetime, sourceUrl, childUrl))
                {
                    using (SqlCeConnection conn = new SqlCeConnection(cString))
                    {


                        conn.Open();
                        // isBlocked is true when any one of the five per-browser settings reads
                        // "true" after lower-casing and trimming. A missing config helper or no
                        // matching values gives false. The flag is stored in the row and decides
                        // which registry counter is bumped further down.
                        var isBlocked = PrivacyCore.Instance?.ConfigHelper?.GetValues(new string[] { Models.Constants.ConfigKey.GlobalFGChangesCH, Models.Constants.ConfigKey.GlobalFGChangesFF, Models.Constants.ConfigKey.GlobalFGChangesEDGE, Models.Constants.ConfigKey.GlobalFGChangesIE, Models.Constants.ConfigKey.GlobalFGChangesOPERA })?.Any(a => a.Value?.ToLower()?.Trim() == "true") ?? false;
                        var cmd = conn.CreateCommand();
                        cmd.CommandText = @"INSERT INTO EllaLioEntries ([EllaLioEntryDate],[ParentURL],[ChildURL],[EllaLioEntryDateLong], [TrackingScore], [IsBlocked], [Category], [BrowserFor]) VALUES (@ellaLioEntryDate ,@parentUrl,@childUrl,@EllaLioEntryDateLong, @TrackingScore, @isBlocked, @category, @browserFor)";

                        // The row carries two times. EllaLioEntryDate is the caller's epoch
                        // seconds, which every query filters and sorts on. EllaLioEntryDateLong is
                        // the local wall-clock time at insert.
                        cmd.Parameters.AddWithValue("@ellaLioEntryDate", epochdatetime);
                        cmd.Parameters.AddWithValue("@parentUrl", sourceUrl);
                        cmd.Parameters.AddWithValue("@childUrl", childUrl);
                        cmd.Parameters.AddWithValue("@EllaLioEntryDateLong", DateTime.Now);
                        // The score is written as text. Most readers parse it back with TryParse
                        // and fall back to 0, but GetTrackingFilterData converts it directly.
                        cmd.Parameters.AddWithValue("@TrackingScore", Convert.ToString(score));
                        cmd.Parameters.AddWithValue("@isBlocked", isBlocked);
                        cmd.Parameters.AddWithValue("@category", category);
                        cmd.Parameters.AddWithValue("@browserFor", browserFor);
                        int result = cmd.ExecuteNonQuery();
                        cmd.Dispose();




                        // configValues is null when the core instance or its config helper is
                        // missing. The ContainsKey calls below then throw, and the method returns
                        // false with the row already inserted.
                        var configValues = PrivacyCore.Instance?.ConfigHelper?.GetValues(new string[] {
                       Models.Constants.ConfigKey.TrackingAttemptsBlocked_Total,
                        Models.Constants.ConfigKey.TrackingAttemptsBlocked_Year,
                        Models.Constants.ConfigKey.TrackingAttemptsBlocked_Month,
                        Models.Constants.ConfigKey.TrackingAttemptsBlocked_Week,
                        Models.Constants.ConfigKey.TrackingAttemptsBlocked_Today,
                        Models.Constants.ConfigKey.TrackingAttemptsBlocked_CurrentID});
                        int value;
                        // Each counter follows the same pattern. A stored integer is incremented,
                        // and a missing or unparsable value restarts the counter at 1. For
                        // example, a stored "41" becomes "42" and a stored "abc" becomes "1". All
                        // values were read in one batch above, before any of them is written.
                        if (configValues.ContainsKey(Models.Constants.ConfigKey.TrackingAttemptsBlocked_Total) && int.TryParse(configValues[Models.Constants.ConfigKey.TrackingAttemptsBlocked_Total], out value))
                            PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(Models.Constants.ConfigKey.TrackingAttemptsBlocked_Total, string.Format("{0}", value + 1));
                        else
                            PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(Models.Constants.ConfigKey.TrackingAttemptsBlocked_Total, "1");

                        int yearValue = 0;
                        if (configValues.ContainsKey(Models.Constants.ConfigKey.TrackingAttemptsBlocked_Year) && int.TryParse(configValues[Models.Constants.ConfigKey.TrackingAttemptsBlocked_Year], out yearValue))
                            PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(Models.Constants.ConfigKey.TrackingAttemptsBlocked_Year, string.Format("{0}", yearValue + 1));
                        else
                            PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(Models.Constants.ConfigKey.TrackingAttemptsBlocked_Year, "1");

                        int monthValue = 0;
                        if (configValues.ContainsKey(Models.Constants.ConfigKey.TrackingAttemptsBlocked_Month) && int.TryParse(configValues[Models.Constants.ConfigKey.TrackingAttemptsBlocked_Month], out monthValue))
                        {
                            PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(Models.Constants.ConfigKey.TrackingAttemptsBlocked_Month, string.Format("{0}", monthValue + 1));
                            // The new monthly total is passed to the six-month graph with
                            // updateThisMonth set. That call only overwrites the current month's
                            // slot and does not shift the older months.
                            this.UpdateLastSixMonthsData(monthValue + 1, true);
                        }
                        else
                        {
                            PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(Models.Constants.ConfigKey.TrackingAttemptsBlocked_Month, "1");
                            this.UpdateLastSixMonthsData(1, true);
                        }

                        int weekValue = 0;
                        if (configValues.ContainsKey(Models.Constants.ConfigKey.TrackingAttemptsBlocked_Week) && int.TryParse(configValues[Models.Constants.ConfigKey.TrackingAttemptsBlocked_Week], out weekValue))
                            PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(Models.Constants.ConfigKey.TrackingAttemptsBlocked_Week, string.Format("{0}", weekValue + 1));
                        else
                            PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(Models.Constants.ConfigKey.TrackingAttemptsBlocked_Week, "1");

                        int todayValue = 0;
                        if (configValues.ContainsKey(Models.Constants.ConfigKey.TrackingAttemptsBlocked_Today) && int.TryParse(configValues[Models.Constants.ConfigKey.TrackingAttemptsBlocked_Today], out todayValue))
                        {
                            PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(Models.Constants.ConfigKey.TrackingAttemptsBlocked_Today, string.Format("{0}", todayValue + 1));
                            // The new daily total goes to the seven-day graph with updateThisDay
                            // set. Only today's slot is overwritten, and earlier days stay as
                            // stored.
                            this.UpdateLastSixDaysData(todayValue + 1, true);
                        }
                        else
                        {
                            PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(Models.Constants.ConfigKey.TrackingAttemptsBlocked_Today, "1");
                            this.UpdateLastSixDaysData(1, true);
                        }

                        int currentValue = 0;
                        // The CurrentID counter is only ever incremented for the MIDALINAntiTrack
                        // product. It is never seeded with "1" for that product, so the counter
                        // stays absent until something else creates it.
                        if (configValues.ContainsKey(Models.Constants.ConfigKey.TrackingAttemptsBlocked_CurrentID) && int.TryParse(configValues[Models.Constants.ConfigKey.TrackingAttemptsBlocked_CurrentID], out currentValue))
                            PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(Models.Constants.ConfigKey.TrackingAttemptsBlocked_CurrentID, string.Format("{0}", currentValue + 1));
                        else if (PrivacyCore.Instance.Product != Models.Enum.Products.MIDALINAntiTrack)
                            PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(Models.Constants.ConfigKey.TrackingAttemptsBlocked_CurrentID, "1");




                        //adding to regsitry for advance usage
                        if (PrivacyCore.Instance.Product == Models.Enum.Products.EllaLio)
                        {
                            // The registry counters are split by the blocked flag: a blocked
                            // insert bumps one key and a detected-only insert bumps the other. The
                            // product decides which key pair is used. Products outside these two
                            // branches get no registry update, and a missing or unparsable
                            // registry value restarts its counter at 1.
                            if (isBlocked)
                            {
                                if (int.TryParse(PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("TrackingAttemptsBlocked").String(), out int blockedCount))
                                {
                                    PrivacyCore.Instance?.RegistryHelper?.SaveHKCUKeyValue("TrackingAttemptsBlocked", string.Format("{0}", blockedCount + 1));
                                }
                                else
                                {
                                    PrivacyCore.Instance?.RegistryHelper?.SaveHKCUKeyValue("TrackingAttemptsBlocked", "1");
                                }
                            }
                            else
                            {
                                if (int.TryParse(PrivacyCore.Instance?.RegistryHelper?.GetHKCUKeyValue("TrackingAttemptsDetected").String(), out int detectedCount))
                                {
                                    PrivacyCore.Instance?.RegistryHelper?.SaveHKCUKeyValue("TrackingAttemptsDetected", string.Format("{0}", detectedCount + 1));
                                }
                                else
                                {
                                    PrivacyCore.Instance?.RegistryHelper?.SaveHKCUKeyValue("TrackingAttemptsDetected", "1");
                                }
                            }
                        }
                        else if (PrivacyCore.Instance.Product == Models.Enum.Products.VelrarenAntiTrack || PrivacyCore.Instance.Product == Models.Enum.Products.MIDALINAntiTrack)
                        {
                            if (isBlocked)
                            {
                                if (int.TryParse(PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("p_atta").String(), out int p_atta))
                                {
                                    PrivacyCore.Instance?.RegistryHelper?.SaveHKCUKeyValue("p_atta", string.Format("{0}", p_atta + 1));
                                }
                                else
                                {
                                    PrivacyCore.Instance?.RegistryHelper?.SaveHKCUKeyValue("p_atta", "1");
                                }
                            }
                            else
                            {
                                if (int.TryParse(PrivacyCore.Instance?.RegistryHelper?.GetHKCUKeyValue("p_attd").String(), out int p_attd))
                                {
                                    PrivacyCore.Instance?.RegistryHelper?.SaveHKCUKeyValue("p_attd", string.Format("{0}", p_attd + 1));
                                }
                                else
                                {
                                    PrivacyCore.Instance?.RegistryHelper?.SaveHKCUKeyValue("p_attd", "1");
                                }
                            }
                        }

                        // True only when the insert added a row. The counter and registry updates
                        // above have no effect on this result.
                        return result > 0;
                    }
                }
                // Reached for whitelisted or already-recorded pairs, which count as success even
                // though nothing was written.
                return true;
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return false;
            }
        }

        //for updating done by extenstion
        public bool UpdateLastTrackerCount(int trackersLost)
        {
            try
            {
                var lastObfuscationHistory = GetLastNObfuscationHistory(1);
                if (lastObfuscationHistory != null && lastObfuscationHistory.Count == 1)
                {
                    // Both values come from the single row of a list already checked to hold
                    // exactly one entry, so FirstOrDefault cannot return null here.
                    var lastItemId = lastObfuscationHistory.FirstOrDefault().Id;
                    var lastItemTrackerLost = lastObfuscationHistory.FirstOrDefault().TrackersLost;
                    if (lastItemId != 0 && lastItemTrackerLost == -1)
                    {
                        using (SqlCeConnection conn = new SqlCeConnection(cString))
                        {
                            conn.Open();

                            var cmd = conn.CreateCommand();
                            cmd.CommandText = @"UPDATE [EllaLioEntries] SET [TrackersLost] = @trackersLost WHERE [ID] = @id";

                            cmd.Parameters.AddWithValue("@trackersLost", trackersLost);
                            cmd.Parameters.AddWithValue("@id", lastItemId);
                            int result = cmd.ExecuteNonQuery();
                            cmd.Dispose();
                            conn.Close();

                            if (result > 0)
                                return true;
                            else
                                return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// The avatar id and name are set before the try block, so the out values are filled even
        /// when the insert fails. If the id lookup throws inside the try, avatarId stays 1.
        /// </summary>
        public bool InsertObfuscationRecord(out int avatarId, out string avatarName, string browserFor = "Automatic")
        {
            Random random = new Random();
            avatarId = 1;
            // The name joins one random adjective and one random noun with a space. It is chosen
            // separately from the avatar id, so the same id can appear with different names across
            // rows.
            avatarName = Models.Constants.AvatarConst.AvatarAdjective[random.Next(Models.Constants.AvatarConst.AvatarAdjective.Length)] + " " + Models.Constants.AvatarConst.AvatarNoun[random.Next(Models.Constants.AvatarConst.AvatarNoun.Length)];
            // Empty parent and child URLs are what mark this row as an avatar row for the readers,
            // which filter on ParentUrl = '' and ChildUrl = ''.
            string parentURL = "";
            string childURL = "";

            try
            {
                avatarId = GetRandomAvatarId();
                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    conn.Open();

                    var cmd = conn.CreateCommand();
                    cmd.CommandText = @"INSERT INTO EllaLioEntries ([EllaLioEntryDate],[ParentURL],[ChildURL],[BrowserFor],[AvatarId],[AvatarName]) VALUES (@ellaLioEntryDate ,@parentUrl,@childUrl,@browserFor,@avatarId,@avatarName)";

                    // The entry date is the current local time converted to epoch seconds and
                    // narrowed to Int32, the same form InsertTrack takes from its caller and the
                    // form the readers decode.
                    cmd.Parameters.AddWithValue("@ellaLioEntryDate", Convert.ToInt32(Helper.Extensions.LocalToEpoch(DateTime.Now)));
                    cmd.Parameters.AddWithValue("@parentUrl", parentURL);
                    cmd.Parameters.AddWithValue("@childUrl", childURL);
                    cmd.Parameters.AddWithValue("@browserFor", browserFor);
                    cmd.Parameters.AddWithValue("@avatarId", avatarId);
                    cmd.Parameters.AddWithValue("@avatarName", avatarName);
                    int result = cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    conn.Close();

                    return result > 0;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Records a fingerprint change at a local time given by the caller and, after a successful
        /// insert, bumps the p_atfpc registry counter. The readers treat the row as an avatar row
        /// only if both URLs passed in are empty; otherwise it shows up among the tracking rows. A
        /// failure in the registry step is caught and returns false, even though the row is already
        /// inserted.
        /// </summary>
        public bool InsertObfuscationRecord(DateTime trackingEntryDate, string parentUrl, string childUrl, string browserFor = "Automatic")
        {
            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    conn.Open();

                    var cmd = conn.CreateCommand();
                    cmd.CommandText = @"INSERT INTO EllaLioEntries ([EllaLioEntryDate],[ParentURL],[ChildURL],[BrowserFor]) VALUES (@ellaLioEntryDate,@parentUrl,@childUrl,@browserFor)";

                    cmd.Parameters.AddWithValue("@ellaLioEntryDate", Convert.ToInt32(Helper.Extensions.LocalToEpoch(trackingEntryDate)));
                    cmd.Parameters.AddWithValue("@parentUrl", parentUrl);
                    cmd.Parameters.AddWithValue("@childUrl", childUrl);
                    cmd.Parameters.AddWithValue("@browserFor", browserFor);
                    int result = cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    conn.Close();

                    if (result > 0)
                    {
                        int fingerprintChangeCount;
                        // TryParse leaves 0 when the value is missing or unparsable, so the
                        // increment below writes "1". A stored "7" becomes "8".
                        int.TryParse(PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("p_atfpc").String(), out fingerprintChangeCount);
                        fingerprintChangeCount++;
                        PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue("p_atfpc", string.Format("{0}", fingerprintChangeCount));
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Reports whether the same parent and child URL pair is already stored with an earlier
        /// time. Both URLs go through LIKE, so any % or _ inside them acts as a wildcard and can
        /// match other stored URLs. A row counts only when its stored time is strictly less than
        /// epochtrackingTime. With a stored 1000, a call with 1005 returns true and a call with
        /// 1000 returns false. Null URLs are matched as empty strings, and errors return false.
        /// </summary>
        public bool TrackingExist(double epochtrackingTime, string sourceUrl, string childUrl)
        {
            try
            {
                bool tExist = false;
                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    conn.Open();
                    double _epochcommandTime;
                    var cmd = conn.CreateCommand();
                    cmd.CommandText = "SELECT * FROM EllaLioEntries where [ParentURL] like @parentUrl and [ChildURL] like @childUrl";
                    cmd.Parameters.AddWithValue("@parentUrl", sourceUrl ?? string.Empty);
                    cmd.Parameters.AddWithValue("@childUrl", childUrl ?? string.Empty);
                    SqlCeDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // Column index 1 is read as the entry time. This depends on
                        // EllaLioEntryDate being the second column returned by SELECT *.
                        _epochcommandTime = Convert.ToDouble(reader[1]);

                        if (epochtrackingTime > _epochcommandTime)
                        {
                            tExist = true;
                        }
                    }
                    cmd.Dispose();
                    conn.Close();

                    return tExist;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns tracking rows newer than now minus minutesBefore. Every tracking row is read and
        /// the filter is applied in memory. At 10:00 with minutesBefore 30 the cutoff is 9:30, so a
        /// 9:45 row is kept and a 9:30 row is not. Values below 1 return null, as does any failure,
        /// while no matches give an empty list.
        /// </summary>
        public List<Models.Helpers.Trackings> GetTrackersMinutesBefore(int minutesBefore)
        {
            List<Models.Helpers.Trackings> resultTrackers = new List<Models.Helpers.Trackings>();
            try
            {
                if (minutesBefore < 1) return null;

                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    conn.Open();
                    DateTime epochFetchedDate, timeMinusSubtracted = DateTime.Now.AddMinutes(minutesBefore * -1);

                    var cmd = conn.CreateCommand();
                    cmd.CommandText = "SELECT * FROM EllaLioEntries where ParentUrl != '' order by EllaLioEntryDate desc";
                    SqlCeDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        int scoreOut = 0;
                        var scoreString = Convert.ToString(reader["TrackingScore"]);
                        int.TryParse(scoreString, out scoreOut);

                        var category = Convert.ToString(reader["Category"]);

                        // For the three listed products the stored value is decoded as epoch
                        // seconds. For any other product it goes through Convert.ToDateTime.
                        epochFetchedDate = PrivacyCore.Instance.Product == Models.Enum.Products.EllaLio || PrivacyCore.Instance.Product == Models.Enum.Products.VelrarenAntiTrack || PrivacyCore.Instance.Product == Models.Enum.Products.MIDALINAntiTrack ? reader["EllaLioEntryDate"].EpochToLocalNoNull() : Convert.ToDateTime(reader["EllaLioEntryDate"]);

                        // Rows arrive newest first, but the loop still reads to the end and tests
                        // every row against the cutoff.
                        if (epochFetchedDate > timeMinusSubtracted)
                        {
                            resultTrackers?.Add(new Models.Helpers.Trackings
                            {
                                Id = Convert.ToInt32(reader["Id"]),
                                DateTime = epochFetchedDate,
                                Source = Convert.ToString(reader["ParentUrl"]),
                                Script = Convert.ToString(reader["ChildURL"]),
                                Blocked = Convert.ToBoolean(reader["IsBlocked"]),
                                Score = scoreOut,
                                Category = category
                            });
                        }
                    }

                    conn.Close();
                    return resultTrackers;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns up to count of the newest tracking rows by Id. The date is always decoded as
        /// epoch seconds, whatever the product. count is formatted straight into TOP. Errors return
        /// an empty list rather than null.
        /// </summary>
        public List<Models.Helpers.Trackings> GetNTrackers(int count)
        {
            List<Models.Helpers.Trackings> resultTrackers = new List<Models.Helpers.Trackings>();
            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    conn.Open();
                    var cmd = conn.CreateCommand();
                    cmd.CommandText = string.Format("SELECT TOP {0} * FROM EllaLioEntries where ParentUrl != '' order by ID desc", count);
                    SqlCeDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        int scoreOut = 0;
                        var scoreString = Convert.ToString(reader["TrackingScore"]);
                        int.TryParse(scoreString, out scoreOut);

                        var category = Convert.ToString(reader["Category"]);

                        resultTrackers.Add(new Models.Helpers.Trackings
                        {
                            Id = Convert.ToInt32(reader["Id"]),
                            DateTime = reader["EllaLioEntryDate"].EpochToLocalNoNull(),
                            Source = Convert.ToString(reader["ParentUrl"]),
                            Script = Convert.ToString(reader["ChildURL"]),
                            Blocked = Convert.ToBoolean(reader["IsBlocked"]),
                            Score = scoreOut,
                            Category = category
                        });
                    }

                    conn.Close();
                    return resultTrackers;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return new List<Models.Helpers.Trackings>();
            }
        }

        /// <summary>
        /// Counts tracking rows whose Id is greater than id, so passing the last Id seen returns
        /// only later activity. tracker receives the row with the highest Id, and isBlocked is true
        /// when any of those rows was blocked. With id 100 and new rows 101 and 102, where only 101
        /// is blocked, the result is 2, tracker is row 102 and isBlocked is true. On an error the
        /// count reached so far is returned, and tracker and isBlocked keep their defaults.
        /// </summary>
        public int GetLatestTrackingActivityCount(int id, out Models.Helpers.Trackings tracker, out bool isBlocked)
        {
            var result = 0;
            tracker = null;
            isBlocked = false;
            List<Models.Helpers.Trackings> resultTrackers = new List<Models.Helpers.Trackings>();
            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    conn.Open();
                    var cmd = conn.CreateCommand();
                    cmd.CommandText = string.Format("SELECT * FROM EllaLioEntries where id > {0} and ParentUrl != '' order by ID desc", id);
                    SqlCeDataReader reader = cmd.ExecuteReader();


                    while (reader.Read())
                    {
                        result++;

                        int scoreOut = 0;
                        var scoreString = Convert.ToString(reader["TrackingScore"]);
                        int.TryParse(scoreString, out scoreOut);

                        resultTrackers.Add(new Models.Helpers.Trackings
                        {
                            Id = Convert.ToInt32(reader["Id"]),
                            DateTime = reader["EllaLioEntryDate"].EpochToLocalNoNull(),
                            Source = Convert.ToString(reader["ParentUrl"]),
                            Script = Convert.ToString(reader["ChildURL"]),
                            Blocked = Convert.ToBoolean(reader["IsBlocked"]),
                            Score = scoreOut
                        });
                    }

                    // resultTrackers is created before the try and never reassigned, so it is
                    // never null here. The rows already arrive in descending Id order, so the
                    // re-sort picks the first row read.
                    tracker = resultTrackers != null ? resultTrackers.OrderByDescending(x => x.Id).FirstOrDefault() : null;
                    isBlocked = resultTrackers != null ? resultTrackers.Any(a => a.Blocked) : false;

                    conn.Close();
                    return result;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return result;
            }
        }

        /// <summary>
        /// Applies the same in-memory cutoff rule as the tracking version, but to avatar rows. The
        /// explicit column list fixes the positional reads below as Id, date, avatar id and name.
        /// Values below 1 and any error return null.
        /// </summary>
        public List<Models.Helpers.Obfuscations> GetObfuscationHistoryMinutesBefore(int minutesBefore)
        {
            List<Models.Helpers.Obfuscations> resultObfus = new List<Models.Helpers.Obfuscations>();
            try
            {
                if (minutesBefore < 1) return null;

                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    conn.Open();
                    DateTime epochFetchedDate, timeMinusSubtracted = DateTime.Now.AddMinutes(minutesBefore * -1);

                    var cmd = conn.CreateCommand();
                    string command = "SELECT ID, EllaLioEntryDate, AvatarId, AvatarName FROM EllaLioEntries where ParentUrl = '' and ChildUrl = '' order by EllaLioEntryDate desc";
                    cmd.CommandText = command;
                    SqlCeDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        epochFetchedDate = reader[1].EpochToLocalNoNull();

                        if (epochFetchedDate > timeMinusSubtracted)
                        {
                            resultObfus.Add(new Models.Helpers.Obfuscations
                            {
                                Id = Convert.ToInt32(reader[0]),
                                DateTime = epochFetchedDate,
                                AvatarId = Convert.ToInt32(reader[2]),
                                AvatarName = Convert.ToString(reader[3])
                            });
                        }
                    }

                    conn.Close();
                    return resultObfus;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the n newest avatar rows by Id, and unlike the minute-based reader it picks the
        /// date conversion by product. A null in any converted column, such as TrackersLost, makes
        /// Convert.ToInt32 throw, and the whole call then returns an empty list.
        /// </summary>
        public List<Models.Helpers.Obfuscations> GetLastNObfuscationHistory(int n)
        {
            List<Models.Helpers.Obfuscations> resultObfus = new List<Models.Helpers.Obfuscations>();
            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    conn.Open();

                    var cmd = conn.CreateCommand();
                    string command = string.Format("SELECT TOP {0} ID, EllaLioEntryDate, AvatarId, AvatarName, TrackersLost FROM EllaLioEntries where ParentUrl = '' and ChildUrl = '' order by ID desc", n);
                    cmd.CommandText = command;
                    SqlCeDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        resultObfus?.Add(new Models.Helpers.Obfuscations
                        {
                            Id = Convert.ToInt32(reader[0]),
                            DateTime = (PrivacyCore.Instance.Product == Models.Enum.Products.EllaLio || PrivacyCore.Instance.Product == Models.Enum.Products.VelrarenAntiTrack || PrivacyCore.Instance.Product == Models.Enum.Products.MIDALINAntiTrack) ? reader[1].EpochToLocalNoNull() : Convert.ToDateTime(reader[1]),
                            AvatarId = Convert.ToInt32(reader[2]),
                            AvatarName = Convert.ToString(reader[3]),
                            TrackersLost = Convert.ToInt32(reader[4])
                        });
                    }
                    conn.Close();
                    return resultObfus;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return new List<Models.Helpers.Obfuscations>();
            }
        }

        /// <summary>
        /// Deletes rows of one kind, chosen by type after trimming and lower-casing, whose entry
        /// time is earlier than now plus minutesBefore. A negative value looks back: -60 deletes
        /// rows older than one hour, and 0 deletes everything up to now. Any other type returns
        /// false without touching the table.
        /// </summary>
        public bool DeleteHistoryRecords(int minutesBefore, string type, out int RecordsDeleted)
        {
            RecordsDeleted = 0;
            try
            {
                var cmdText = string.Empty;
                switch (type?.ToLower()?.Trim())
                {
                    case "potentialtracking":
                        cmdText = "SELECT * FROM EllaLioEntries WHERE ParentUrl != ''";
                        break;
                    case "fingerprintchange":
                        cmdText = "SELECT * FROM EllaLioEntries WHERE ParentUrl = '' AND ChildUrl = '' ";
                        break;
                }

                if (string.IsNullOrEmpty(cmdText))
                    return false;

                var expireTime = DateTime.Now.AddMinutes(minutesBefore);

                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    var cmd = conn.CreateCommand();
                    cmd.CommandText = cmdText;
                    conn.Open();
                    SqlCeDataReader reader = cmd.ExecuteReader();


                    while (reader.Read())
                    {
                        // reader[1] relies on the entry date being the second column returned by
                        // SELECT *, the same layout TrackingExist depends on.
                        var entryTime = reader[1].EpochToLocalNoNull();
                        if (entryTime < expireTime)
                        {
                            // Deletes are issued one row at a time on a separate command while the
                            // reader is still open. RecordsDeleted is never incremented, so it
                            // stays 0.
                            cmdText = string.Format("DELETE EllaLioEntries WHERE ID={0}", Convert.ToInt32(reader[0]));
                            using (var deleteCmd = conn.CreateCommand())
                            {
                                deleteCmd.CommandText = cmdText;
                                deleteCmd.ExecuteNonQuery();
                            }
                        }
                    }

                    cmd.Dispose();
                    conn.Close();
                    return true;

                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Picks an avatar id in the inclusive range MinAvatarId to MaxAvatarId that the most
        /// recent LastNCheck avatar rows are not using. With no recent rows, or on any error, it
        /// returns a plain random id. Otherwise it keeps drawing until an id is unused or the draw
        /// count passes MaxRetry. Once the count has reached MaxRetry, it scans from 1 to
        /// MaxAvatarId for the first unused id. If every id in that scan is in use, the last random
        /// draw is returned even though it is recent.
        /// </summary>
        private int GetRandomAvatarId()
        {
            Random random = new Random();
            try
            {
                int avatarId = 0;
                List<Models.Helpers.Obfuscations> lastIds = GetLastNObfuscationHistory(Models.Constants.AvatarConst.LastNCheck);

                if (lastIds?.Count > 0)
                {
                    int limit = Models.Constants.AvatarConst.MaxRetry, currentLoop = 0;
                    bool isRecent;

                    do
                    {
                        // Random.Next excludes its upper bound, hence MaxAvatarId + 1 to make
                        // MaxAvatarId itself reachable.
                        avatarId = random.Next(Models.Constants.AvatarConst.MinAvatarId, Models.Constants.AvatarConst.MaxAvatarId + 1);
                        currentLoop++;

                        // The list already holds at most LastNCheck rows, so the ordering and Take
                        // keep every recent row and only membership matters.
                        isRecent = lastIds?.OrderBy(o => o?.DateTime).Take(Models.Constants.AvatarConst.LastNCheck)?.Any(o => o?.AvatarId == avatarId) ?? false;
                    }
                    while (isRecent == true && currentLoop <= limit);

                    // With MaxRetry of, say, 5, the loop can draw up to 6 times. This test is true
                    // after the 5th or 6th draw, so the scan runs then even if that draw found an
                    // unused id, and it may replace that id with the lowest unused one.
                    if (currentLoop >= limit)
                    {
                        for (int i = 1; i <= Models.Constants.AvatarConst.MaxAvatarId; i++)
                        {
                            var isRecentData = lastIds?.OrderBy(o => o?.DateTime)?.Take(Models.Constants.AvatarConst.LastNCheck)?.Any(a => a?.AvatarId == i) ?? false;

                            if (!isRecentData)
                            {
                                avatarId = i;
                                break;
                            }
                        }
                    }

                    return avatarId;
                }

                return random.Next(Models.Constants.AvatarConst.MinAvatarId, Models.Constants.AvatarConst.MaxAvatarId + 1);
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return random.Next(Models.Constants.AvatarConst.MinAvatarId, Models.Constants.AvatarConst.MaxAvatarId + 1);
            }
        }

        /// <summary>
        /// Sets one column on the rows whose key column equals key. Both column names are spliced
        /// into the SQL inside brackets with any ] doubled, while key and value are passed as
        /// parameters. Returns true when at least one row changed; errors return false.
        /// </summary>
        public bool UpdateValueByKey(string keycolumn, int key, string valuecolumn, string value)
        {
            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    conn.Open();

                    var cmd = conn.CreateCommand();
                    cmd.CommandText = @"UPDATE EllaLioEntries SET [" + valuecolumn?.Replace("]", "]]") + "] = @value where [" + keycolumn?.Replace("]", "]]") + "] = @key";
                    cmd.Parameters.AddWithValue("@key", key);
                    cmd.Parameters.AddWithValue("@value", value);
                    int result = cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    conn.Close();

                    return result > 0;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns a page of tracking rows, newest Id first, addressed by 1-based positions.
        /// fromindex 11 and toindex 20 give startIndex 10 and pageSize 10, so the 10 newest Ids are
        /// excluded and the next 10 are taken. A null toindex returns every row after the skipped
        /// ones. Zero for both returns an empty list, and toindex below fromindex returns null.
        /// Errors are logged and the rows read so far are returned.
        /// </summary>
        public List<Models.Helpers.Trackings> GetTrackers(int fromindex, int? toindex)
        {
            List<Models.Helpers.Trackings> trackingdata = new List<Models.Helpers.Trackings>();
            try
            {
                string cmdText = string.Empty;
                if ((fromindex == 0) && (toindex == 0))
                {

                }
                else
                {
                    // A fromindex of 0 is treated as 1, but the range check below still compares
                    // with the original value. For example, fromindex 0 with toindex 3 passes the
                    // check and yields pageSize 3.
                    var fromIndex = (fromindex == 0) ? 1 : fromindex;

                    if (toindex < fromindex)
                    {
                        return null;
                    }
                    else
                    {
                        // A non-zero fromindex with toindex 0 has already returned null above, so
                        // toIndex is 0 here only when toindex was null or both inputs were 0.
                        var toIndex = (toindex != null) ? toindex : 0;
                        var startIndex = fromIndex - 1;

                        if (toIndex == 0)
                        {
                            cmdText = string.Format("SELECT * FROM EllaLioEntries WHERE ParentUrl != '' AND ID not in (SELECT TOP {0} ID FROM EllaLioEntries WHERE ParentUrl != '' ORDER BY ID DESC) ORDER BY ID DESC", startIndex);
                        }
                        else
                        {
                            var pageSize = (toIndex - fromIndex) + 1;
                            cmdText = string.Format("SELECT TOP {0} * FROM EllaLioEntries WHERE ParentUrl != '' AND ID not in (SELECT TOP {1} ID FROM EllaLioEntries WHERE ParentUrl != '' ORDER BY ID DESC) ORDER BY ID DESC", pageSize, startIndex);
                        }



                    }

                }
                if (!string.IsNullOrEmpty(cmdText))
                {
                    using (SqlCeConnection conn = new SqlCeConnection(cString))
                    {
                        conn.Open();
                        var cmd = conn.CreateCommand();
                        cmd.CommandText = cmdText;
                        SqlCeDataReader reader = cmd.ExecuteReader();


                        while (reader.Read())
                        {
                            int scoreOut = 0;
                            var scoreString = Convert.ToString(reader["TrackingScore"]);
                            int.TryParse(scoreString, out scoreOut);
                            trackingdata.Add(new Models.Helpers.Trackings
                            {
                                Id = Convert.ToInt32(reader["Id"]),
                                DateTime = reader["EllaLioEntryDate"].EpochToLocalNoNull(),
                                Source = Convert.ToString(reader["ParentUrl"]),
                                Script = Convert.ToString(reader["ChildURL"]),
                                Blocked = Convert.ToBoolean(reader["IsBlocked"]),
                                Score = scoreOut,
                                Category = Convert.ToString(reader["Category"])
                            });
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper?.Logger?.Error(ex);
            }

            return trackingdata;
        }

        /// <summary>
        /// Returns tracking rows, newest Id first, with text fields, optionally limited to rows
        /// newer than network time minus withinminutes. Only one product decodes the stored date as
        /// epoch seconds for this filter; the others parse it with Convert.ToDateTime.
        /// EpochDateTime in the result is always the stored value as text. Errors return the rows
        /// read so far.
        /// </summary>
        public List<Models.Helpers.talneniaTrackings> GetTrackers(int? withinminutes)
        {
            List<Models.Helpers.talneniaTrackings> trackingdata = new List<Models.Helpers.talneniaTrackings>();

            DateTime trackingdateTime;
            // If CommonHelper is null, cutoffTime is null, and the time filter is skipped, so
            // every row is returned.
            DateTime? cutoffTime = (withinminutes != null) ? (PrivacyCore.Instance.CommonHelper?.GetNetworkTime().AddMinutes(withinminutes.Value * -1)) : null;
            bool addToList = true;

            try
            {

                using (SqlCeConnection conn1 = new SqlCeConnection(cString))
                {
                    conn1.Open();

                    var cmd1 = conn1.CreateCommand();
                    cmd1.CommandText = "SELECT * FROM EllaLioEntries where ParentUrl != '' order by ID DESC";
                    SqlCeDataReader reader1 = cmd1.ExecuteReader();

                    while (reader1.Read())
                    {
                        trackingdateTime = (PrivacyCore.Instance.Product == Models.Enum.Products.EllaLio) ? reader1["EllaLioEntryDate"].EpochToLocalNoNull() : Convert.ToDateTime(reader1["EllaLioEntryDate"]);

                        // Rows are ordered by Id, not by date, so the loop cannot stop at the
                        // first old row and tests each one.
                        if (cutoffTime != null)
                        {
                            if (trackingdateTime > cutoffTime)
                                addToList = true;
                            else
                                addToList = false;
                        }

                        if (addToList)
                        {
                            int scoreOut = 0;
                            var scoreString = Convert.ToString(reader1["TrackingScore"]);
                            int.TryParse(scoreString, out scoreOut);
                            trackingdata.Add(new Models.Helpers.talneniaTrackings
                            {
                                Id = Convert.ToInt32(reader1["Id"]),
                                EpochDateTime = reader1["EllaLioEntryDate"].String(),
                                Source = reader1["ParentUrl"].String(),
                                Script = reader1["ChildURL"].String(),
                                Blocked = Convert.ToBoolean(reader1["IsBlocked"]),
                                Score = scoreOut,
                                Category = reader1["Category"].String()
                            });
                        }

                    }
                    conn1.Close();
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper?.Logger.Error(ex);
            }

            return trackingdata;
        }

        /// <summary>
        /// Counts tracking rows per source domain and returns the top entries, highest count first,
        /// with ties ordered by name. A top of 0 or less returns null, as does any error outside
        /// the per-item handling. Sources are rewritten in place on the fetched models before
        /// counting. For example, sources b.c, b.c and d.e with top 1 give a single entry b.c with
        /// count 2.
        /// </summary>
        public List<Models.Helpers.TopTracker> GetTopTrackers(int top, int? withinminutes)
        {
            try
            {
                if (top <= 0)
                    return null;

                var trackers = GetTrackers(withinminutes);
                var sites = new List<string>();
                int count = 0;
                foreach (var item in trackers)
                {
                    try
                    {
                        var str = item?.Source;
                        // A scheme is prepended only when none is present, because Uri rejects a
                        // relative string. The lower-cased "http" test already covers https, and a
                        // null source throws here and falls into the catch below.
                        str = (!str.ToLower().Contains("http") && !(str.Contains("https"))) ? "http://" + str : str;
                        Uri uriResult = new Uri(str);
                        item.Source = Helper.GetDomain.GetDomainFromUrl(uriResult);
                    }
                    catch (Exception ex)
                    {
                        PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex);
                        item.Source = string.IsNullOrEmpty(item?.Source) ? string.Empty : item?.Source?.ToLower();
                        item.Source = (item?.Source)?.Replace("https://", "").Replace("http://", "").Replace("www.", "");
                        item.Source = (item?.Source?.IndexOf("/") > 0) ? item?.Source?.Substring(0, (item.Source.IndexOf("/"))) : item?.Source;
                        item.Source = (item?.Source?.IndexOf("?") > 0) ? item?.Source?.Substring(0, (item.Source.IndexOf("?"))) : item?.Source;
                        if (item?.Source?.Split('.')?.Length > 1)
                        {
                            count = item.Source.Split('.').Length;
                            var labels = item.Source.Split('.');
                            item.Source = labels[count - 2] + '.' + labels[count - 1];
                        }
                    }
                    sites.Add(item.Source);
                }

                return sites?.GroupBy(site => site)?.Select(group => new Models.Helpers.TopTracker { TrackingCount = group.Count(), SiteName = group.Key })?.OrderByDescending(t => t.TrackingCount)?.ThenBy(t => t.SiteName)?.Take(top)?.ToList();

            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper?.Logger?.Error(ex);
                return null;
            }
        }
        /// <summary>
        /// Applies the same 1-based paging as the tracking-row overload of GetTrackers, but to
        /// avatar rows, and the explicit column list fixes the positional reads. A null
        /// TrackersLost or any other null converted column throws, and the rows read before it are
        /// returned.
        /// </summary>
        public List<Models.Helpers.Obfuscations> GetTrackingID(int fromindex, int? toindex)
        {
            List<Models.Helpers.Obfuscations> trackingid = new List<Models.Helpers.Obfuscations>();
            try
            {
                string cmdText = string.Empty;
                if ((fromindex == 0) && (toindex == 0))
                {

                }
                else
                {
                    var fromIndex = (fromindex == 0) ? 1 : fromindex;
                    if (toindex < fromindex)
                    {
                        return null;
                    }
                    else
                    {
                        var toIndex = (toindex != null) ? toindex : 0;
                        var startIndex = fromIndex - 1;

                        if (toIndex == 0)
                        {
                            cmdText = string.Format("SELECT ID, EllaLioEntryDate, AvatarId, AvatarName, TrackersLost FROM EllaLioEntries WHERE ParentUrl = '' and ChildUrl = '' AND ID not in (SELECT TOP {0} ID FROM EllaLioEntries WHERE ParentUrl = '' and ChildUrl = '' ORDER BY ID DESC) ORDER BY ID DESC", startIndex);
                        }
                        else
                        {
                            var pageSize = (toIndex - fromIndex) + 1;
                            cmdText = string.Format("SELECT TOP {0} ID, EllaLioEntryDate, AvatarId, AvatarName, TrackersLost FROM EllaLioEntries WHERE ParentUrl = '' and ChildUrl = '' AND ID not in (SELECT TOP {1} ID FROM EllaLioEntries WHERE ParentUrl = '' and ChildUrl = '' ORDER BY ID DESC) ORDER BY ID DESC", pageSize, startIndex);
                        }

                    }
                }
                if (!string.IsNullOrEmpty(cmdText))
                {
                    using (SqlCeConnection conn = new SqlCeConnection(cString))
                    {
                        conn.Open();
                        var cmd = conn.CreateCommand();
                        cmd.CommandText = cmdText;
                        SqlCeDataReader reader = cmd.ExecuteReader();


                        while (reader.Read())
                        {
                            trackingid?.Add(new Models.Helpers.Obfuscations()
                            {
                                Id = Convert.ToInt32(reader[0]),
                                DateTime = reader[1].EpochToLocalNoNull(),
                                AvatarId = Convert.ToInt32(reader[2]),
                                AvatarName = Convert.ToString(reader[3]),
                                TrackersLost = Convert.ToInt32(reader[4])
                            });
                        }

                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper?.Logger.Error(ex);
            }

            return trackingid;
        }

        /// <summary>
        /// Returns avatar rows, newest Id first, optionally only those newer than network time
        /// minus withinminutes. Unlike the tracking overload, dates are always decoded as epoch
        /// seconds, and the cutoff is computed inside the try, so a failure there yields an empty
        /// list. A missing CommonHelper leaves the cutoff null and every row is returned.
        /// </summary>
        public List<Models.Helpers.Obfuscations> GetTrackingID(int? withinminutes)
        {
            List<Models.Helpers.Obfuscations> trackingid = new List<Models.Helpers.Obfuscations>();

            try
            {
                DateTime trackingdateTime;
                DateTime? cutoffTime = (withinminutes != null) ? (PrivacyCore.Instance.CommonHelper?.GetNetworkTime().AddMinutes(withinminutes.Value * -1)) : null;
                bool addToList = true;

                using (SqlCeConnection conn1 = new SqlCeConnection(cString))
                {
                    conn1.Open();
                    var cmd1 = conn1.CreateCommand();
                    cmd1.CommandText = "SELECT ID, EllaLioEntryDate, AvatarId, AvatarName, TrackersLost FROM EllaLioEntries WHERE ParentUrl = '' AND ChildUrl = '' ORDER BY ID DESC";
                    SqlCeDataReader reader1 = cmd1.ExecuteReader();

                    while (reader1.Read())
                    {

                        trackingdateTime = reader1["EllaLioEntryDate"].EpochToLocalNoNull();
                        if (cutoffTime != null)
                        {
                            if (trackingdateTime > cutoffTime)
                                addToList = true;
                            else
                                addToList = false;
                        }

                        if (addToList)
                        {

                            trackingid?.Add(new Models.Helpers.Obfuscations()
                            {
                                Id = Convert.ToInt32(reader1[0]),
                                DateTime = reader1[1].EpochToLocalNoNull(),
                                AvatarId = Convert.ToInt32(reader1[2]),
                                AvatarName = Convert.ToString(reader1[3]),
                                TrackersLost = Convert.ToInt32(reader1[4])
                            });

                        }
                    }

                    conn1.Close();
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper?.Logger.Error(ex);
            }

            return trackingid;
        }

        /// <summary>
        /// Maintains seven monthly slots in config as JSON, stored oldest first with the current
        /// month last. On first use it builds six zero slots for the previous months plus the
        /// current month holding value. Otherwise it reverses the lists so that index i means i
        /// months ago, updates them, reverses them back and saves. InsertTrack always passes
        /// updateThisMonth true, which only writes value into the current slot; the shifting branch
        /// runs only when updateThisMonth is false.
        /// </summary>
        public void UpdateLastSixMonthsData(int value, bool updateThisMonth = false)
        {
            Models.GraphData graphData = new Models.GraphData();
            var reorder = false;
            var lastsixMonths = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.GraphData>(PrivacyCore.Instance.ConfigHelper.GetValue(Models.Constants.ConfigKey.LastSixMonthsData).String());

            if (lastsixMonths != null)
            {
                graphData = lastsixMonths;
                // Deserialization and Reverse(0, 7) run before the try. Invalid stored JSON, or a
                // stored list with fewer than seven entries, throws to the caller instead of being
                // logged here.
                graphData.ScoreDetails.Reverse(0, 7);
                graphData.Label.Reverse(0, 7);
                reorder = true;
            }
            else
            {
                graphData.ScoreDetails = new List<Models.ScoreData>();
                graphData.Label = new List<string>();
            }

            try
            {
                // Walking from 6 down to 0 lets each slot copy from a lower slot before that lower
                // slot is rewritten. Older months move up the way elements move right in an array
                // shift.
                for (int i = 6; i >= 0; i--)
                {
                    if (lastsixMonths == null)
                    {
                        if (i != 0) //not yet reached with current month, so we take previous months with 0 value
                        {
                            graphData.ScoreDetails.Add(new Models.ScoreData() { Score = 0, LastUpdatedOn = DateTime.Now.AddMonths(-i) });
                            graphData.Label.Add(DateTime.Now.AddMonths(-i).ToString("MMM", new System.Globalization.CultureInfo("en-us")).ToLower());
                            continue;
                        }
                        else
                        {
                            graphData.ScoreDetails.Add(new Models.ScoreData() { Score = value, LastUpdatedOn = DateTime.Now });
                            graphData.Label.Add(DateTime.Now.ToString("MMM", new System.Globalization.CultureInfo("en-us")).ToLower());
                            continue;
                        }
                    }
                    else
                    {
                        if (!updateThisMonth)
                        {
                            if (i != 0)
                            {
                                // The month gap is the day difference between the date i months
                                // back and slot i-1's last update, divided by 30 and rounded up.
                                // For example, 61 days gives 3.
                                var noOfMonthDiff = Helper.Extensions.ToInt(Math.Ceiling(((DateTime.Now.AddMonths(-i)).Date - (graphData.ScoreDetails[i - 1].LastUpdatedOn).Date).TotalDays / 30));
                                // If slot 0 was last updated in the previous month, then at i = 1
                                // the date one month back has the same month number. Slot 1 takes
                                // slot 0's score and date, and at i = 0 slot 0 then receives
                                // value.
                                if (((DateTime.Now.AddMonths(-i)).Month) == ((graphData.ScoreDetails[i - 1].LastUpdatedOn).Month))
                                {
                                    graphData.ScoreDetails[i].Score = graphData.ScoreDetails[i - 1].Score;
                                    graphData.ScoreDetails[i].LastUpdatedOn = graphData.ScoreDetails[i - 1].LastUpdatedOn;
                                    graphData.Label[i] = (DateTime.Now.AddMonths(-i)).ToString("MMM", new System.Globalization.CultureInfo("en-us")).ToLower();
                                    continue;
                                }
                                else if (noOfMonthDiff <= 6)
                                {
                                    // A gap that reaches past slot 0 has no source slot, so this
                                    // slot is cleared to zero and dated i months back.
                                    if (i - noOfMonthDiff >= 0)
                                    {
                                        graphData.ScoreDetails[i].Score = graphData.ScoreDetails[i - noOfMonthDiff].Score;
                                        graphData.ScoreDetails[i].LastUpdatedOn = graphData.ScoreDetails[i - noOfMonthDiff].LastUpdatedOn;
                                        graphData.Label[i] = (DateTime.Now.AddMonths(-i)).ToString("MMM", new System.Globalization.CultureInfo("en-us")).ToLower();
                                        continue;
                                    }
                                    else
                                    {
                                        graphData.ScoreDetails[i].Score = 0;
                                        graphData.ScoreDetails[i].LastUpdatedOn = DateTime.Now.AddMonths(-i);
                                        graphData.Label[i] = (DateTime.Now.AddMonths(-i)).ToString("MMM", new System.Globalization.CultureInfo("en-us")).ToLower();
                                        continue;
                                    }
                                }
                                else if (noOfMonthDiff > 6)
                                {
                                    graphData.ScoreDetails[i].Score = 0;
                                    graphData.ScoreDetails[i].LastUpdatedOn = DateTime.Now.AddMonths(-i);
                                    graphData.Label[i] = (DateTime.Now.AddMonths(-i)).ToString("MMM", new System.Globalization.CultureInfo("en-us")).ToLower();
                                    continue;
                                }
                            }
                            else
                            {

                                graphData.ScoreDetails[i].Score = value;
                                graphData.ScoreDetails[i].LastUpdatedOn = DateTime.Now.AddMonths(-i);
                                graphData.Label[i] = (DateTime.Now.AddMonths(-i)).ToString("MMM", new System.Globalization.CultureInfo("en-us")).ToLower();
                                continue;
                            }
                        }
                        else
                        {
                            // With updateThisMonth set, the loop writes slot 0, which is the
                            // current month after the reversal, and stops at once. Older slots,
                            // dates and labels stay as stored.
                            graphData.ScoreDetails[0].Score = value;
                            break;
                        }

                    }
                }

                // The reversal back applies only to loaded data. Freshly built lists were already
                // added oldest first and are saved as they are.
                if (reorder)
                {
                    graphData.Label.Reverse(0, 7);
                    graphData.ScoreDetails.Reverse(0, 7);
                }

                PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(Models.Constants.ConfigKey.LastSixMonthsData, Newtonsoft.Json.JsonConvert.SerializeObject(graphData));
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
        }

        /// <summary>
        /// Handles seven daily slots labelled with lower-case short day names, stored oldest first
        /// with today last. It follows the same steps as the month graph: the same first-use build,
        /// and for loaded data a reversal, the update and a reversal back. As there, JSON reading
        /// and the first reversal run outside the try.
        /// </summary>
        public void UpdateLastSixDaysData(int value, bool updateThisDay = false)
        {
            Models.GraphData graphData = new Models.GraphData();
            var reorder = false;
            var lastsix = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.GraphData>(PrivacyCore.Instance.ConfigHelper.GetValue(Models.Constants.ConfigKey.LastSixDaysData).String());

            if (lastsix != null)
            {
                graphData = lastsix;
                graphData.ScoreDetails.Reverse(0, 7);
                graphData.Label.Reverse(0, 7);
                reorder = true;
            }
            else
            {
                graphData.ScoreDetails = new List<Models.ScoreData>();
                graphData.Label = new List<string>();
            }

            try
            {
                for (int i = 6; i >= 0; i--)
                {
                    if (lastsix == null)
                    {
                        if (i != 0) //not yet reached with current date, so we take previous dates with 0 value
                        {
                            graphData.ScoreDetails.Add(new Models.ScoreData() { Score = 0, LastUpdatedOn = DateTime.Now.AddDays(-i) });
                            graphData.Label.Add(DateTime.Now.AddDays(-i).ToString("ddd", new System.Globalization.CultureInfo("en-us")).ToLower());
                            continue;
                        }
                        else
                        {
                            graphData.ScoreDetails.Add(new Models.ScoreData() { Score = value, LastUpdatedOn = DateTime.Now });
                            graphData.Label.Add(DateTime.Now.ToString("ddd", new System.Globalization.CultureInfo("en-us")).ToLower());
                            continue;
                        }
                    }
                    else
                    {
                        if (!updateThisDay)
                        {
                            if (i != 0)
                            {
                                // The day gap is measured from slot i's own date, while the
                                // same-day test just below compares with slot i-1. If slot i was
                                // last updated 3 days before the day i days back, the gap is 3,
                                // and the slot copies from slot i-3 when that index exists.
                                var noOfDaysDiff = Helper.Extensions.ToInt(((DateTime.Now.AddDays(-i)).Date - (graphData.ScoreDetails[i].LastUpdatedOn).Date).TotalDays);

                                // For a one-day roll where slot 0 holds yesterday, the dates match
                                // at i = 1 and slot 1 takes slot 0's score and date. At i = 0,
                                // today's slot then gets value.
                                if (((DateTime.Now.AddDays(-i)).Date) == ((graphData.ScoreDetails[(i - 1)].LastUpdatedOn).Date))
                                {
                                    graphData.ScoreDetails[i].Score = graphData.ScoreDetails[i - 1].Score;
                                    graphData.ScoreDetails[i].LastUpdatedOn = graphData.ScoreDetails[i - 1].LastUpdatedOn;
                                    graphData.Label[i] = DateTime.Now.AddDays(-i).ToString("ddd", new System.Globalization.CultureInfo("en-us")).ToLower();
                                    continue;
                                }
                                else if (noOfDaysDiff <= 6)
                                {
                                    if (i - noOfDaysDiff >= 0)
                                    {
                                        graphData.ScoreDetails[i].Score = graphData.ScoreDetails[i - noOfDaysDiff].Score;
                                        graphData.ScoreDetails[i].LastUpdatedOn = graphData.ScoreDetails[i - noOfDaysDiff].LastUpdatedOn;
                                        graphData.Label[i] = DateTime.Now.AddDays(-i).ToString("ddd", new System.Globalization.CultureInfo("en-us")).ToLower();
                                        continue;
                                    }
                                    else
                                    {
                                        graphData.ScoreDetails[i].Score = 0;
                                        graphData.ScoreDetails[i].LastUpdatedOn = DateTime.Now.AddDays(-i);
                                        graphData.Label[i] = DateTime.Now.AddDays(-i).ToString("ddd", new System.Globalization.CultureInfo("en-us")).ToLower();
                                        continue;
                                    }
                                }
                                else if (noOfDaysDiff > 6)
                                {
                                    graphData.ScoreDetails[i].Score = 0;
                                    graphData.ScoreDetails[i].LastUpdatedOn = DateTime.Now.AddDays(-i);
                                    graphData.Label[i] = DateTime.Now.AddDays(-i).ToString("ddd", new System.Globalization.CultureInfo("en-us")).ToLower();
                                    continue;
                                }
                            }
                            else
                            {
                                //for today
                                graphData.ScoreDetails[i].Score = value;
                                graphData.ScoreDetails[i].LastUpdatedOn = DateTime.Now;
                                graphData.Label[i] = DateTime.Now.ToString("ddd", new System.Globalization.CultureInfo("en-us")).ToLower();
                                continue;
                            }
                        }
                        else
                        {
                            // updateThisDay only overwrites today's slot, which after the reversal
                            // is index 0, and leaves the other six days unchanged.
                            graphData.ScoreDetails[0].Score = value;
                            break;
                        }
                    }
                }

                if (reorder)
                {
                    graphData.Label.Reverse(0, 7);
                    graphData.ScoreDetails.Reverse(0, 7);
                }

                PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(Models.Constants.ConfigKey.LastSixDaysData, Newtonsoft.Json.JsonConvert.SerializeObject(graphData));
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
        }

        /// <summary>
        /// Returns tracking rows, newest date first, narrowed by blocked state and by a start of
        /// day, week or month. A type other than Blocked or Detected adds no blocked filter, and a
        /// range other than the three handled adds no date filter. Each range bound is an epoch
        /// number built from local time, compared against the epoch-second entry dates that
        /// InsertTrack stores.
        /// </summary>
        public List<Models.Helpers.Trackings> GetTrackingFilterData(Models.Enum.TrackingRange range, Models.Enum.TrackingType type)
        {
            List<Models.Helpers.Trackings> trackingdata = new List<Models.Helpers.Trackings>();
            try
            {
                string typeFilter = string.Empty;
                string rangeFilter = string.Empty;

                if (type == Models.Enum.TrackingType.Blocked)
                {
                    typeFilter = "AND [IsBlocked] = 1";
                }
                else if (type == Models.Enum.TrackingType.Detected)
                {
                    typeFilter = "AND [IsBlocked] = 0";
                }

                if (range == Models.Enum.TrackingRange.Today)
                {
                    // Today starts at local midnight converted to epoch, so every row from earlier
                    // today is included.
                    rangeFilter = string.Format("AND [EllaLioEntryDate] >= {0}", Helper.Extensions.LocalToEpochNoNull(DateTime.Now.Date));
                }
                else if (range == Models.Enum.TrackingRange.ThisWeek)
                {
                    // The week start comes from FirstDayInWeekEpoch applied to today's date at
                    // midnight.
                    rangeFilter = string.Format("AND [EllaLioEntryDate] >= {0}", Helper.Extensions.FirstDayInWeekEpoch(DateTime.Now.Date));
                }
                else if (range == Models.Enum.TrackingRange.ThisMonth)
                {
                    DateTime dt = DateTime.Now;
                    // ThisMonth starts at local midnight on the first day of the current month.
                    rangeFilter = string.Format("AND [EllaLioEntryDate] >= {0}", Helper.Extensions.LocalToEpochNoNull(new DateTime(dt.Year, dt.Month, 1)));
                }

                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    conn.Open();
                    var cmd = conn.CreateCommand();

                    cmd.CommandText = @"SELECT * FROM [EllaLioEntries] WHERE [ParentURL] != '' " + typeFilter + " " + rangeFilter + " ORDER BY [EllaLioEntryDate] DESC";

                    SqlCeDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // Unlike the other readers, this one converts the score directly, so a
                        // stored score that is not a number throws. The catch then returns the
                        // rows collected before that row.
                        trackingdata?.Add(new Models.Helpers.Trackings()
                        {
                            Id = Convert.ToInt32(reader["Id"]),
                            DateTime = Helper.Extensions.EpochToLocalNoNull(Convert.ToDouble(reader["EllaLioEntryDate"])),
                            Source = Convert.ToString(reader["ParentUrl"]),
                            Script = Convert.ToString(reader["ChildURL"]),
                            Blocked = Convert.ToBoolean(reader["IsBlocked"]),
                            Score = Convert.ToInt32(reader["TrackingScore"]),
                            Category = Convert.ToString(reader["Category"])
                        });
                    }

                    conn.Close();
                    return trackingdata;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance.LogHelper.Logger.Error(ex, "GetTrackingFilterData");
            }
            return trackingdata;
        }
    }
}
