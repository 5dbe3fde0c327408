/*
 * Reads and writes browser-interception settings in a local SQL Server Compact database: a plugin
 * catalogue from Standard_Plugins and, per browser, a user-agent and plugin string in
 * UA_Intercept. Every method opens and closes its own connection from the string captured in the
 * constructor, so nothing stays open between calls. Save chooses between update and insert by
 * first calling IfBrowserForExists on a separate connection. As a result, repeated saves for a
 * browser whose row is found update that row instead of adding another. Errors are logged and
 * replaced by a neutral value: an empty collection, null, a blank UAIntercept or false.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Runtime.InteropServices;
using PrivacyCore.Helper;
using PrivacyCore.Models.Enum;
using PrivacyCore.Models.Helpers;

namespace PrivacyCore.DBHelper
{    
    /// <summary>
    /// ComVisible with AutoDual exposes the public methods to COM callers through a dual interface,
    /// and the fixed Guid keeps the class identity stable across builds.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("F54656E6-8741-4BCD-81CC-5C20757E3AB6")]
    public class InterceptHelper
    {
        private readonly Generic Generic;
        private readonly string cString;

        public InterceptHelper(Generic generic)
        {
            Generic = generic;
            // Captured once at construction; it is null when Instance or CommonHelper is null, and
            // every method then ends in its catch branch.
            cString = PrivacyCore.Instance?.CommonHelper?.GetDBConnectionString();
        }

        /// <summary>
        /// Reads every row of Standard_Plugins into Plugin objects, mapping each column to its
        /// short-named property; a failure anywhere discards rows already read and returns an empty
        /// list.
        /// </summary>
        public List<Plugin> GetPlugins()
        {
            try
            {
                List<Plugin> _Plugins = new List<Plugin>();

                using (var connection = new SqlCeConnection(cString))
                {
                    connection.Open();
                    var selectCommand = connection.CreateCommand();
                    selectCommand.CommandText = "SELECT * from [Standard_Plugins]";
                    var dataReader = selectCommand.ExecuteReader();
                    while (dataReader.Read())
                    {
                        _Plugins.Add(new Plugin()
                        {
                            ID = Extensions.String(dataReader["ID"]),
                            PN = Extensions.String(dataReader["PluginName"]),
                            PFN = Extensions.String(dataReader["PluginFileName"]),
                            PD = Extensions.String(dataReader["PluginDesc"]),
                            MD = Extensions.String(dataReader["MimeDesc"]),
                            MS = Extensions.String(dataReader["MimeSuffix"]),
                            MT = Extensions.String(dataReader["MimeType"]),
                        });
                    }

                    selectCommand.Dispose();
                    connection.Close();

                    return _Plugins;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return new List<Plugin>();
            }
        }


        /// <summary>
        /// Looks up one plugin by ID and returns null both when no row matches and when the query
        /// fails, so callers must check for null. Unlike GetPlugins, it doesn't fill in the ID
        /// property on the result.
        /// </summary>
        public Plugin GetPluginByID(int id)
        {
            try
            {
                Plugin plugin = null;
                using (var connection = new SqlCeConnection(cString))
                {
                    connection.Open();
                    var selectCommand = connection.CreateCommand();
                    selectCommand.CommandText = "SELECT * from [Standard_Plugins] WHERE [ID] = @id";
                    // The id is bound as the string Extensions.String produces rather than as an
                    // int.
                    selectCommand.Parameters.AddWithValue("@id", Extensions.String(id));
                    var dataReader = selectCommand.ExecuteReader();

                    // Only the first matching row is used; any further rows with the same ID are
                    // ignored.
                    if (dataReader.Read())
                    {
                        plugin = new Plugin();
                        plugin.PN = Extensions.String(dataReader["PluginName"]);
                        plugin.PFN = Extensions.String(dataReader["PluginFileName"]);
                        plugin.PD = Extensions.String(dataReader["PluginDesc"]);
                        plugin.MD = Extensions.String(dataReader["MimeDesc"]);
                        plugin.MS = Extensions.String(dataReader["MimeSuffix"]);
                        plugin.MT = Extensions.String(dataReader["MimeType"]);
                    }

                    selectCommand.Dispose();
                    connection.Close();

                    return plugin;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the stored user agent and plugin string for one browser, matched by the enum's
        /// name as BrowserFor text.
        /// </summary>
        public UAIntercept GetUAIntercept(Browsers browser)
        {
            UAIntercept retValue = new UAIntercept();
            try
            {
                using (var connection = new SqlCeConnection(cString))
                {
                    connection.Open();
                    var selectCommand = connection.CreateCommand();
                    selectCommand.CommandText = "SELECT * from UA_Intercept where BrowserFor = @browserFor";
                    selectCommand.Parameters.AddWithValue("@browserFor", browser.ToString());
                    var dataReader = selectCommand.ExecuteReader();
                    // A missing row gives empty strings, while an exception gives a new
                    // UAIntercept with neither field set here, so callers can't count on non-null
                    // fields in the error case.
                    if (dataReader.Read())
                    {
                        retValue.UserAgent = Convert.ToString(dataReader["UserAgent"]);
                        retValue.Plugins = Convert.ToString(dataReader["Plugins"]);
                    }
                    else
                    {
                        retValue.UserAgent = "";
                        retValue.Plugins = "";
                    }
                    selectCommand.Dispose();
                    connection.Close();
                    return retValue;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return new UAIntercept();
            }
        }

        /// <summary>
        /// Fetches settings for several BrowserFor keys in one IN query and returns them keyed by
        /// the BrowserFor value read back from each row; a key with no row is simply absent from
        /// the result.
        /// </summary>
        public Dictionary<string, UAIntercept> GetUAInterceptMultipleValues(string[] keys)
        {
            Dictionary<string, UAIntercept> retValue = new Dictionary<string, UAIntercept>();
            try
            {
                // Null or empty input skips the database entirely and returns an empty dictionary.
                if (keys != null && keys.Length > 0)
                {
                    // Removing duplicate keys keeps the IN list and the number of parameters no
                    // larger than needed.
                    IEnumerable<string> distinctKeys = keys.Distinct();
                    if (distinctKeys != null)
                    {
                        List<string> distinctList = distinctKeys.ToList();
                        // For distinct keys ["A","B"] this yields "@key0,@key1", and the loop
                        // below binds @key0 to "A" and @key1 to "B", so key text never becomes
                        // part of the SQL itself.
                        string keyPlaceholders = string.Join(",", distinctList.Select((key, index) => "@key" + index));

                        using (var connection = new SqlCeConnection(cString))
                        {
                            connection.Open();
                            var selectCommand = connection.CreateCommand();
                            selectCommand.CommandText = "SELECT * FROM UA_Intercept WHERE BrowserFor IN (" + keyPlaceholders + ")";
                            for (int i = 0; i < distinctList.Count; i++)
                                selectCommand.Parameters.AddWithValue("@key" + i, distinctList[i] ?? string.Empty);
                            var dataReader = selectCommand.ExecuteReader();
                            while (dataReader.Read())
                            {
                                UAIntercept uaIntercept = new UAIntercept();
                                uaIntercept.UserAgent = Convert.ToString(dataReader["UserAgent"]);
                                uaIntercept.Plugins = Convert.ToString(dataReader["Plugins"]);
                                // Dictionary.Add throws if two rows share a BrowserFor value; the
                                // catch then returns an empty dictionary instead of the rows read
                                // so far.
                                retValue.Add(Convert.ToString(dataReader["BrowserFor"]), uaIntercept);
                            }

                            selectCommand.Dispose();
                            connection.Close();
                        }
                    }
                }
                return retValue;
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return new Dictionary<string, UAIntercept>();
            }
        }

        /// <summary>
        /// Writes one browser's settings by updating its existing UA_Intercept row or inserting a
        /// new one, and returns true when the command reports at least one affected row.
        /// </summary>
        public bool Save(string userAgent, string plugins, bool isRestore, bool isManual, bool isManualUA, Browsers browser)
        {
            try
            {
                int results;
                using (var connection = new SqlCeConnection(cString))
                {
                    connection.Open();
                    var sqlCommand = connection.CreateCommand();
                    // IfBrowserForExists runs on its own connection before this command executes.
                    // If that lookup throws, it logs the error and reports false, so this branch
                    // falls through to an insert.
                    if (IfBrowserForExists(browser))
                    {
                        // The update touches every row with this BrowserFor, so if several exist
                        // they all receive the same values and results counts each of them.
                        sqlCommand.CommandText = "UPDATE  UA_Intercept SET [UserAgent]=@UserAgent, [Plugins]=@Plugins,[IsRestore]=@IsRestore,[IsManual]=@IsManual,[IsManualUA]=@IsManualUA WHERE [BrowserFor] = @browserFor";
                        sqlCommand.Parameters.AddWithValue("@UserAgent", userAgent);
                        sqlCommand.Parameters.AddWithValue("@Plugins", plugins);
                        sqlCommand.Parameters.AddWithValue("@IsRestore", isRestore);
                        sqlCommand.Parameters.AddWithValue("@IsManual", isManual);
                        sqlCommand.Parameters.AddWithValue("@IsManualUA", isManualUA);
                        // Convert.ToString on the enum gives the same name as the
                        // browser.ToString() used by the readers, which keeps the stored key and
                        // the lookups in step.
                        sqlCommand.Parameters.AddWithValue("@browserFor", Convert.ToString(browser));
                        results = sqlCommand.ExecuteNonQuery();
                    }
                    else
                    {
                        sqlCommand.CommandText = "INSERT INTO UA_Intercept ([UserAgent], [Plugins],[IsRestore],[IsManual],[IsManualUA],[BrowserFor]) VALUES (@UserAgent, @Plugins,@IsRestore,@IsManual,@IsManualUA,@browserFor)";
                        sqlCommand.Parameters.AddWithValue("@UserAgent", userAgent);
                        sqlCommand.Parameters.AddWithValue("@Plugins", plugins);
                        sqlCommand.Parameters.AddWithValue("@IsRestore", isRestore);
                        sqlCommand.Parameters.AddWithValue("@IsManual", isManual);
                        sqlCommand.Parameters.AddWithValue("@IsManualUA", isManualUA);
                        sqlCommand.Parameters.AddWithValue("@browserFor", Convert.ToString(browser));
                        results = sqlCommand.ExecuteNonQuery();
                    }
                    sqlCommand.Dispose();
                    connection.Close();

                    if (results > 0)
                        return true;
                    else
                        return false;
                }

            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// True when at least one UA_Intercept row has this browser's name; Read only advances to
        /// the first row and no column is read.
        /// </summary>
        private bool IfBrowserForExists(Browsers browser)
        {
            try
            {
                using (var connection = new SqlCeConnection(cString))
                {
                    connection.Open();
                    var selectCommand = connection.CreateCommand();
                    selectCommand.CommandText = "SELECT * FROM UA_Intercept where BrowserFor = @browserFor";
                    selectCommand.Parameters.AddWithValue("@browserFor", browser.ToString());
                    var dataReader = selectCommand.ExecuteReader();
                    bool retValue = dataReader.Read();
                    selectCommand.Dispose();
                    connection.Close();
                    return retValue;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Clears UA_Intercept only when it holds zero or one row; with two or more rows it deletes
        /// nothing and returns false. The count and the delete each open and close the shared
        /// connection in turn, so it is never held open across the check.
        /// </summary>
        public bool ResetUAInterceptForBrowsers()
        {
            try
            {
                using (var connection = new SqlCeConnection(cString))
                {
                    int rowCount = 0;

                    using (var selectCommand = new SqlCeCommand("SELECT COUNT(*) FROM UA_Intercept", connection))
                    {
                        connection.Open();

                        // The direct cast expects COUNT(*) to arrive as an int; any other type
                        // throws, and the catch returns false.
                        rowCount = (int)selectCommand.ExecuteScalar();

                        connection.Close();
                    }

                    if (rowCount <= 1)
                    {
                        using (var command = new SqlCeCommand("DELETE FROM UA_Intercept", connection))
                        {
                            connection.Open();

                            // ExecuteNonQuery returns the number of deleted rows, which is never
                            // negative, so true is returned even when the table was already empty.
                            if (command.ExecuteNonQuery() >= 0)
                            {
                                connection.Close();
                                return true;
                            }
                        }
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return false;
            }
        }            
    }
}
