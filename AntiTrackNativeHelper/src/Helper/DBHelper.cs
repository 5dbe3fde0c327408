/*
 * Database access for the helper, with every method opening its own SqlCe connection from one
 * connection string that the constructor builds from GenericHelper's database path. Config methods
 * form a read, insert and upsert set, and UpdateValueByKey falls back to InsertKeyValue when no
 * row matches. In EllaLioEntries, rows with a non-empty ParentUrl are treated as tracker hits, and
 * rows with empty ParentUrl and ChildUrl as disguise history. GetTopTrackers builds on
 * GetTrackers, reducing each source to a site name and counting hits per site. All queries pass
 * caller values as parameters, and the multi-key lookups generate numbered placeholders.
 */
using AntiTrackNativeHelper.Model;
using PrivacyCore.Models.Helpers;
using GetDomain = PrivacyCore.Helper.GetDomain;
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;

namespace AntiTrackNativeHelper.Helper
{
    /// <summary>
    /// Reads and writes the product's local compact database: the Config key/value table, tracker
    /// and disguise history in EllaLioEntries, and the plugin and user-agent tables. Every public
    /// method catches its own exceptions and returns an empty, false or null result instead of
    /// throwing.
    /// </summary>
    public class DBHelper
    {
        #region Variables

        /// <summary>
        /// Supplies the database path and is read only by the constructor; the other methods depend
        /// on it only through cString.
        /// </summary>
        private GenericHelper genericHelper = null;

        /// <summary>
        /// Connection string built once per instance; every query method opens and closes its own
        /// connection with it, so there is no shared open connection between calls.
        /// </summary>
        string cString = string.Empty;

        #endregion

        /// <summary>
        /// GetDBPath is called here once, so the database location is fixed for this instance's
        /// lifetime even if the product's environment paths change later.
        /// </summary>
        public DBHelper(GenericHelper _genericHelper)
        {
            this.genericHelper = _genericHelper;
            // If GetLocalAppDataPath failed and returned an empty string, the data source still
            // gets the relative Data folder suffix, and opening the connection then fails inside
            // each method's catch.
            cString = @"Data Source=" + genericHelper.GetDBPath() + ";Persist Security Info=True;Password=DB_PASSWORD_PLACEHOLDER";
        }

        #region Config table improvements

        /// <summary>
        /// Gets the value for the key param from DB
        /// </summary>
        /// <param name="key">Key to fetch value for</param>
        /// <returns>Value of Key</returns>
        public string GetValue(string key)
        {
            // Stays empty when no Config row has this key or when the query throws, so callers
            // cannot tell a missing key from a stored empty value or a failure.
            var value = string.Empty;

            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    conn.Open();
                    SqlCeCommand cmd = conn.CreateCommand();
                    cmd.CommandText = @"SELECT [Key], [Value] FROM CONFIG WHERE [Key] = @key";
                    cmd.Parameters.AddWithValue("@key", key);
                    SqlCeDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        value = Convert.ToString(reader["Value"]);
                        // Only the first matching row is used; any further rows with the same key
                        // are ignored.
                        break;
                    }
                    cmd.Dispose();
                    conn.Close();
                }
            }
            catch (Exception ex)
            {

            }
            return value;
        }

        /// <summary>
        /// Gets All the values for keys param from DB
        /// </summary>
        /// <param name="keys">Keys to fetch value for</param>
        /// <returns>Dictionary of Key->Value pair</returns>
        public Dictionary<string, string> GetValues(string[] keys)
        {
            // Returned as it stands on a null or empty key array, without opening the database.
            var returnDict = new Dictionary<string, string>();
            try
            {
                if (keys != null && keys.Length > 0)
                {
                    // Duplicate requested keys are removed so each gets a single placeholder; for
                    // example keys a, b, a produce the clause IN (@key1,@key2).
                    var tempKeys = keys.Distinct();
                    if (tempKeys != null)
                    {
                        using (SqlCeConnection conn = new SqlCeConnection(cString))
                        {
                            conn.Open();
                            SqlCeCommand cmd = conn.CreateCommand();

                            var queryString = "SELECT [Key], [Value] FROM CONFIG WHERE [Key] IN (";
                            var keyNumber = 1;

                            foreach (var key in tempKeys)
                            {
                                // Each distinct key gets a numbered placeholder and a matching
                                // parameter, so values are never spliced into the SQL text.
                                queryString = queryString + "@key" + keyNumber.ToString() + ",";
                                cmd.Parameters.AddWithValue("@key" + keyNumber, key);
                                keyNumber++;
                            }

                            // Removes the comma left after the last placeholder before closing the
                            // IN list.
                            queryString = queryString.TrimEnd(',') + ")";

                            cmd.CommandText = queryString;

                            SqlCeDataReader reader = cmd.ExecuteReader();

                            while (reader.Read())
                            {
                                // Keys with no Config row are simply absent from the result. If a
                                // Key appeared in two rows, Add would throw and the catch would
                                // return the entries gathered before that row.
                                returnDict.Add(Convert.ToString(reader["Key"]), Convert.ToString(reader["Value"]));
                            }
                            cmd.Dispose();
                            conn.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return returnDict;
        }

        /// <summary>
        /// Insert a new key-value pair in the DB
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        /// <returns>True if successfully inserted; False Otherwise</returns>
        public bool InsertKeyValue(string key, string value)
        {
            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    conn.Open();
                    SqlCeCommand cmd = conn.CreateCommand();
                    cmd.CommandText = @"INSERT INTO Config ([Key], [Value]) VALUES (@key, @value)";
                    cmd.Parameters.AddWithValue("@key", key);
                    cmd.Parameters.AddWithValue("@value", value);
                    // The affected row count decides the result, so an insert that touches no row
                    // reports false.
                    var noOfRows = cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    conn.Close();
                    return (noOfRows > 0);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the database refusing the row, is reported as false
                // rather than thrown.
                return false;
            }
        }

        /// <summary>
        /// Update the Value of the key provided in the parameter
        /// </summary>
        /// <param name="key">Key to update the value for</param>
        /// <param name="value">Value to set for the Key</param>
        /// <returns>True if Updation was successfull; False otherwise</returns>
        public bool UpdateValueByKey(string key, string value)
        {
            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    conn.Open();
                    SqlCeCommand cmd = conn.CreateCommand();
                    // The update runs first and the row count decides whether an insert is needed,
                    // giving upsert behaviour across two separate connections.
                    cmd.CommandText = @"UPDATE Config SET [Value] = @value where [Key] = @key";
                    cmd.Parameters.AddWithValue("@key", key);
                    cmd.Parameters.AddWithValue("@value", value);
                    var noOfRows = cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    conn.Close();

                    // Example: for a key not yet in Config the update touches 0 rows, so
                    // InsertKeyValue adds it and its result becomes this method's result.
                    return (noOfRows > 0 ? true : InsertKeyValue(key, value));
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        #endregion

        #region AntiTrack APIS Improvements

        /// <summary>
        /// Gets the trackers (using DateTime -> Now.AddMinutes(-minutesBefore)) from the Anti-Track DB
        /// </summary>
        /// <param name="minutesBefore">Minimum: 1 Min</param>
        /// <returns>List of Trackings</returns>
        /// <remarks>
        /// It contains Parent/Child URL and category for each tracker</remarks>
        public List<Trackings> GetTrackersMinutesBefore(int minutesBefore)
        {
            List<Trackings> returnList = new List<Trackings>();
            try
            {
                // Windows shorter than one minute return null, which differs from the empty list
                // returned when nothing falls in the window.
                if (minutesBefore < 1)
                {
                    return null;
                }

                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    conn.Open();
                    // Cutoff time; with minutesBefore 5 at 10:00 local time, only rows stamped
                    // after 09:55 are kept.
                    DateTime dt = DateTime.Now.AddMinutes(minutesBefore * -1);
                    SqlCeCommand cmd = conn.CreateCommand();
                    // Every tracker row is read and filtered in memory, because the stored date is
                    // converted from epoch seconds before it is compared.
                    cmd.CommandText = @"SELECT * FROM EllaLioEntries where ParentUrl != '' order by EllaLioEntryDate desc";
                    SqlCeDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        int trackScore;
                        // TryParse leaves trackScore at 0 when the column is null or not numeric,
                        // so such rows still appear with a score of zero.
                        int.TryParse(Convert.ToString(reader["TrackingScore"]), out trackScore);
                        string category = Convert.ToString(reader["Category"]);

                        var currTime = reader["EllaLioEntryDate"].EpochToLocalNoNull();

                        // The comparison is strict, so a row stamped exactly at the cutoff is
                        // excluded.
                        if (currTime > dt)
                        {
                            returnList?.Add(new Trackings()
                            {
                                Id = Convert.ToInt32(reader["Id"]),
                                DateTime = currTime,
                                Source = Convert.ToString(reader["ParentUrl"]),
                                Script = Convert.ToString(reader["ChildURL"]),
                                Blocked = Convert.ToBoolean(reader["IsBlocked"]),
                                Score = trackScore,
                                Category = category
                            });
                        }
                    }
                    conn.Close();
                    return returnList;
                }
            }
            catch (Exception ex)
            {
                // Any failure discards the rows read so far and returns null, not a partial or
                // empty list.
                return null;
            }
        }

        /// <summary>
        /// Gets the trackers (using DateTime -> Now.AddMinutes(-withinminutes)) from the Anti-Track DB
        /// </summary>
        /// <param name="withinminutes">Time window in minutes; all trackers if null</param>
        /// <returns>List of Trackings</returns>
        /// <remarks>
        /// It contains Parent/Child URL and category for each tracker</remarks>
        public List<Trackings> GetTrackers(int? withinminutes)
        {
            List<Trackings> returnList = new List<Trackings>();
            DateTime currTime;
            // Stays null when withinminutes is null, which turns off the time filter and returns
            // every tracker row.
            DateTime? minDateTime = null;
            if (withinminutes.HasValue) //withinminutes = 24hr -> 24x60 = 1440 Mins
            {
                // Example: withinminutes 60 at 15:00 sets the cutoff to 14:00, and rows at or
                // before 14:00 are skipped.
                minDateTime = DateTime.Now.AddMinutes(withinminutes.Value * -1);
            }
            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    conn.Open();

                    SqlCeCommand cmd = conn.CreateCommand();
                    cmd.CommandText = @"SELECT * FROM EllaLioEntries where ParentUrl != '' order by ID DESC";
                    SqlCeDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        currTime = reader["EllaLioEntryDate"].EpochToLocalNoNull();

                        // Uses continue rather than break because rows are ordered by ID, not by
                        // date, so a later row may still fall inside the window.
                        if (minDateTime.HasValue && currTime <= minDateTime.Value)
                        {
                            continue;
                        }

                        int trackScore;
                        int.TryParse(Convert.ToString(reader["TrackingScore"]), out trackScore);

                        returnList.Add(new Trackings()
                        {
                            Id = Convert.ToInt32(reader["Id"]),
                            DateTime = reader["EllaLioEntryDate"].EpochToLocalNoNull(),
                            Source = reader["ParentUrl"].String(),
                            Script = reader["ChildURL"].String(),
                            Blocked = Convert.ToBoolean(reader["IsBlocked"]),
                            Score = trackScore,
                            Category = reader["Category"].String()
                        });
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {

            }
            // returnList is declared outside the try, so on a failure this returns the rows
            // collected before the exception rather than null.
            return returnList;
        }

        /// <summary>
        /// Gets last N obfuscations from DB
        /// </summary>
        /// <param name="n">No of records to fetch from DB</param>
        /// <returns>List of Obfuscation records</returns>
        public List<Obfuscations> GetLastNObfuscationHistory(int n)
        {
            List<Obfuscations> returnList = new List<Obfuscations>();
            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    conn.Open();
                    SqlCeCommand cmd = conn.CreateCommand();
                    // Disguise entries are the rows with both URL columns empty; TOP with the
                    // newest IDs first gives the last n of them.
                    var sql_query = @"SELECT TOP (@count) ID, EllaLioEntryDate, AvatarId, AvatarName, TrackersLost FROM EllaLioEntries where ParentUrl = '' and ChildUrl = '' order by ID desc";
                    cmd.CommandText = sql_query;
                    // n is passed as a parameter to TOP, so the count is never concatenated into
                    // the query.
                    cmd.Parameters.AddWithValue("@count", n);
                    SqlCeDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        returnList?.Add(new Obfuscations()
                        {
                            Id = Convert.ToInt32(reader[0]),
                            DateTime = reader[1].EpochToLocalNoNull(),
                            AvatarId = Convert.ToInt32(reader[2]),
                            AvatarName = Convert.ToString(reader[3]),
                            TrackersLost = Convert.ToInt32(reader[4])
                        });
                    }
                    conn.Close();
                    return returnList;
                }
            }
            catch (Exception ex)
            {
                // On any failure the caller gets an empty list, not null and not partial results.
                return new List<Obfuscations>();
            }
        }
        #endregion

        #region addon Specific APIS
        /// <summary>
        /// Returns up to top sites ranked by how many tracker hits in the optional window came from
        /// each, or null when top is not positive or an error escapes.
        /// </summary>
        public List<TopTracker> GetTopTrackers(int top, int? withinminutes)
        {
            try
            {
                if(top <= 0)
                {
                    return null;
                }

                // Reuses GetTrackers, so the same window rules apply, with null meaning all
                // history.
                var trackList = GetTrackers(withinminutes);
                var siteList = new List<string>();

                var count = 0;

                foreach (var tracker in trackList)
                {
                    try
                    {
                        var domainUri = tracker?.Source;
                        domainUri = (!domainUri.ToLower().Contains("http") && !domainUri.Contains("https")) ? "http://" + domainUri : domainUri;
                        Uri url = new Uri(domainUri);
                        // Replaces the stored source with the domain worked out by GetDomain; this
                        // changes the Trackings objects from GetTrackers, which are local to this
                        // call.
                        tracker.Source = GetDomain.GetDomainFromUrl(url);
                    }
                    catch (Exception ex)
                    {
                        // Fallback when parsing fails. A null source makes ToLower throw in the
                        // try above, and this line turns it into an empty string; other sources
                        // are lowercased.
                        tracker.Source = string.IsNullOrEmpty(tracker?.Source) ? string.Empty : tracker?.Source?.ToLower();
                        tracker.Source = tracker?.Source?.Replace("https://", "").Replace("http://", "").Replace("www.", "");
                        tracker.Source = (tracker?.Source?.IndexOf("/") > 0 ? tracker?.Source?.Substring(0, tracker.Source.IndexOf("/")) : tracker?.Source);
                        tracker.Source = (tracker?.Source?.IndexOf("?") > 0 ? tracker?.Source?.Substring(0, tracker.Source.IndexOf("?")) : tracker?.Source);

                        // Hosts with at least one dot are cut to their last two labels, so
                        // sub.tracker.net becomes tracker.net; single-label or empty names pass
                        // through unchanged.
                        if (tracker?.Source?.Split('.')?.Length > 1)
                        {
                            count = tracker.Source.Split('.').Length;
                            var tempHost = tracker.Source.Split('.');
                            tracker.Source = tempHost[count - 2] + "." + tempHost[count - 1];
                        }
                    }
                    // Every tracker adds exactly one entry, so the counts below are hit counts,
                    // not distinct-script counts.
                    siteList?.Add(tracker.Source);
                }

                // Groups identical site names and ranks them by hit count descending, with ties
                // broken by name; for example sites a.com, b.com, a.com with top 1 give a.com with
                // count 2.
                var query =
                    siteList
                        .GroupBy(site => site)
                        ?.Select(
                        group =>
                            new TopTracker()
                            {
                                TrackingCount = group.Count(),
                                SiteName = group.Key
                            }
                        )
                        ?.OrderByDescending(t => t.TrackingCount)
                        ?.ThenBy(t => t.SiteName)
                        ?.Take(top)
                        ?.ToList();

                return query;
            }
            catch (Exception ex)
            {
                // Errors outside the per-tracker try, for example a null tracker reaching the Add
                // above, give null rather than a partial ranking.
                return null;
            }
        }

        /// <summary>
        /// Returns every Standard_Plugins row as a Plugin in the order the database yields them, or
        /// an empty list on failure.
        /// </summary>
        public List<Plugin> GetPlugins()
        {
            try
            {
                var pluginList = new List<Plugin>();

                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    conn.Open();
                    SqlCeCommand cmd = conn.CreateCommand();
                    cmd.CommandText = @"SELECT * from [Standard_Plugins]";
                    SqlCeDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        pluginList.Add(new Plugin()
                        {
                            ID = Convert.ToString(reader["ID"]),
                            PN = Convert.ToString(reader["PluginName"]),
                            PFN = Convert.ToString(reader["PluginFileName"]),
                            PD = Convert.ToString(reader["PluginDesc"]),
                            MD = Convert.ToString(reader["MimeDesc"]),
                            MS = Convert.ToString(reader["MimeSuffix"]),
                            MT = Convert.ToString(reader["MimeType"])
                        });
                    }
                    cmd.Dispose();
                    conn.Close();
                    return pluginList;
                }
            }
            catch (Exception ex)
            {
                return new List<Plugin>();
            }
        }

        /// <summary>
        /// Returns null both when no row has this ID and when the query fails.
        /// </summary>
        public Plugin GetPluginByID(int id)
        {
            try
            {
                Plugin plugin = null;
                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    conn.Open();
                    SqlCeCommand cmd = conn.CreateCommand();
                    cmd.CommandText = @"SELECT * from [Standard_Plugins] WHERE [ID] = @id";
                    // The integer is sent as its string form, so the match relies on the database
                    // comparing the ID column with that text.
                    cmd.Parameters.AddWithValue("@id", Convert.ToString(id));
                    SqlCeDataReader reader = cmd.ExecuteReader();
                    // Only the first matching row is mapped.
                    if (reader.Read())
                    {
                        plugin = new Plugin();
                        plugin.PN = Convert.ToString(reader["PluginName"]);
                        plugin.PFN = Convert.ToString(reader["PluginFileName"]);
                        plugin.PD = Convert.ToString(reader["PluginDesc"]);
                        plugin.MD = Convert.ToString(reader["MimeDesc"]);
                        plugin.MS = Convert.ToString(reader["MimeSuffix"]);
                        plugin.MT = Convert.ToString(reader["MimeType"]);
                    }
                    cmd.Dispose();
                    conn.Close();
                    return plugin;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Looks up the user agent and plugin list stored for one browser; callers get a non-null
        /// object in every case.
        /// </summary>
        public UAIntercept GetUAIntercept(Browser browser)
        {
            var agent = new UAIntercept();
            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(cString))
                {
                    conn.Open();
                    SqlCeCommand cmd = conn.CreateCommand();
                    cmd.CommandText = @"SELECT * from UA_Intercept where BrowserFor = @browser";
                    // Convert.ToString on the enum gives the member name, so BrowserFor must hold
                    // enum names exactly as spelled in Browser.
                    cmd.Parameters.AddWithValue("@browser", Convert.ToString(browser));
                    SqlCeDataReader reader = cmd.ExecuteReader();
                    if (reader.Read())
                    {
                        agent.UserAgent = Convert.ToString(reader["UserAgent"]);
                        agent.Plugins = Convert.ToString(reader["Plugins"]);
                    }
                    else
                    {
                        // Empty strings mark that no row exists for this browser, as opposed to
                        // the object returned after a failure.
                        agent.UserAgent = "";
                        agent.Plugins = "";
                    }
                    cmd.Dispose();
                    conn.Close();
                    return agent;
                }
            }
            catch (Exception ex)
            {
                // On failure a new UAIntercept with its default property values is returned, not
                // the empty-string form set when no row matches.
                return new UAIntercept();
            }
        }

        /// <summary>
        /// Batch form of GetUAIntercept, keyed by the BrowserFor value of each row found; browsers
        /// with no row are absent from the dictionary.
        /// </summary>
        public Dictionary<string, UAIntercept> GetUAInterceptMultipleValues(string[] keys)
        {
            var returnDict = new Dictionary<string, UAIntercept>();
            try
            {
                if (keys != null && keys.Length > 0)
                {
                    // Removes duplicate browser names so each gets one numbered placeholder, as in
                    // GetValues.
                    var tempKeys = keys.Distinct();
                    if (tempKeys != null)
                    {
                        using (SqlCeConnection conn = new SqlCeConnection(cString))
                        {
                            conn.Open();
                            SqlCeCommand cmd = conn.CreateCommand();

                            var queryString = "SELECT * FROM UA_Intercept WHERE BrowserFor IN (";
                            var keyNumber = 1;

                            foreach (var key in tempKeys)
                            {
                                queryString = queryString + "@key" + keyNumber.ToString() + ",";
                                cmd.Parameters.AddWithValue("@key" + keyNumber, key);
                                keyNumber++;
                            }

                            queryString = queryString.TrimEnd(',') + ")";

                            cmd.CommandText = queryString;

                            SqlCeDataReader reader = cmd.ExecuteReader();

                            while (reader.Read())
                            {
                                var agent = new UAIntercept();
                                agent.UserAgent = Convert.ToString(reader["UserAgent"]);
                                agent.Plugins = Convert.ToString(reader["Plugins"]);
                                // A second row with the same BrowserFor would make Add throw, and
                                // the catch would then return an empty dictionary.
                                returnDict.Add(Convert.ToString(reader["BrowserFor"]), agent);
                            }
                            cmd.Dispose();
                            conn.Close();
                        }
                    }
                }
                // For a null or empty key array this is the empty dictionary, and the database is
                // not opened.
                return returnDict;
            }
            catch (Exception ex)
            {
                // Failure discards any rows already added and returns a fresh empty dictionary.
                return new Dictionary<string, UAIntercept>();
            }
        }
        #endregion
    }
}
