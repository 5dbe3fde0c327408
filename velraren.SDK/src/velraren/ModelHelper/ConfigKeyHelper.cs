/*
 * Reads and writes the Config key/value table and the UA_Intercept rows of a SQL Server Compact
 * database, taking the connection string from Helper.GetConnectionString on each access. Every
 * method opens its own connection. Each public method catches any exception, logs it through
 * Helper.WriteLogEntries with the method's name, and turns it into false, null, an empty string or
 * an unchanged argument. GetAppValue and GetAppConfingItemValues load the whole table through
 * Select and search it in memory, while Insert and Update work on one key. CreateFieldIfNotExists
 * calls isValidField and adds a column only when the schema lacks it.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using velraren.SDK.Model;
using velraren.SDK.Helper;
using System.Collections.Generic;

namespace velraren.ModelHelper
{
    public class ConfigKeyHelper
    {
        SqlCeConnection conn;

        /// <summary>
        /// Read anew on every access, so each connection uses whatever Helper returns at that
        /// moment.
        /// </summary>
        public string connectionString
        {
            get
            {
                return Helper.GetConnectionString();
            }
        }

        /// <summary>
        /// Reseeds UA_Intercept only when it holds at most one row: it deletes every row and
        /// inserts three blank ones, for InternetExplorer, MicrosoftEdge and MozillaFirefox, each
        /// with an empty user agent and plugins and all flags false. With two or more rows it
        /// writes nothing. It returns true in both cases and false only when a step throws.
        /// </summary>
        public bool ResetUAInterceptForBrowsers()
        {
            bool returnResult = false;
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                {

                    int recordCount = 0;
                    using (SqlCeCommand command = new SqlCeCommand("SELECT COUNT(*) FROM UA_Intercept", connection))
                    {
                        connection.Open();
                        // SQL Server Compact returns COUNT(*) as an int, so the direct cast holds.
                        recordCount = (int)command.ExecuteScalar();
                        // Each command opens and closes the shared connection around itself, so
                        // the connection is closed between steps and the using block only has to
                        // dispose it.
                        connection.Close();
                    }

                    // Example: an empty table or one with a single row is cleared and ends with
                    // three rows; a table with three rows is left as it is.
                    if (recordCount <= 1)
                    {
                        using (SqlCeCommand command = new SqlCeCommand("DELETE FROM UA_Intercept", connection))
                        {
                            connection.Open();
                            command.ExecuteNonQuery();
                            connection.Close();
                        }

                        using (SqlCeCommand command = new SqlCeCommand("INSERT INTO UA_Intercept ([UserAgent], [Plugins],[IsRestore], [IsManual],[IsManualUA], [BrowserFor]) VALUES (@userAgent, @plugins,@isRestore, @isManual,@isManualUA, @browserFor)", connection))
                        {
                            connection.Open();
                            command.Parameters.AddWithValue("@userAgent", string.Empty);
                            command.Parameters.AddWithValue("@plugins", string.Empty);
                            command.Parameters.AddWithValue("@isRestore", false);
                            command.Parameters.AddWithValue("@isManual", false);
                            command.Parameters.AddWithValue("@isManualUA", false);
                            // Convert.ToString on the enum gives the member name, so BrowserFor
                            // holds InternetExplorer, the text that queries on that column match.
                            command.Parameters.AddWithValue("@browserFor", Convert.ToString(Browsers.InternetExplorer));
                            command.ExecuteNonQuery();
                            connection.Close();
                        }

                        using (SqlCeCommand command = new SqlCeCommand("INSERT INTO UA_Intercept ([UserAgent], [Plugins],[IsRestore], [IsManual],[IsManualUA], [BrowserFor]) VALUES (@userAgent, @plugins,@isRestore, @isManual,@isManualUA, @browserFor)", connection))
                        {
                            connection.Open();
                            command.Parameters.AddWithValue("@userAgent", string.Empty);
                            command.Parameters.AddWithValue("@plugins", string.Empty);
                            command.Parameters.AddWithValue("@isRestore", false);
                            command.Parameters.AddWithValue("@isManual", false);
                            command.Parameters.AddWithValue("@isManualUA", false);
                            command.Parameters.AddWithValue("@browserFor", Convert.ToString(Browsers.MicrosoftEdge));
                            command.ExecuteNonQuery();
                            connection.Close();
                        }

                        using (SqlCeCommand command = new SqlCeCommand("INSERT INTO UA_Intercept ([UserAgent], [Plugins],[IsRestore], [IsManual],[IsManualUA], [BrowserFor]) VALUES (@userAgent, @plugins,@isRestore, @isManual,@isManualUA, @browserFor)", connection))
                        {
                            connection.Open();
                            command.Parameters.AddWithValue("@userAgent", string.Empty);
                            command.Parameters.AddWithValue("@plugins", string.Empty);
                            command.Parameters.AddWithValue("@isRestore", false);
                            command.Parameters.AddWithValue("@isManual", false);
                            command.Parameters.AddWithValue("@isManualUA", false);
                            command.Parameters.AddWithValue("@browserFor", Convert.ToString(Browsers.MozillaFirefox));
                            command.ExecuteNonQuery();
                            connection.Close();
                        }
                    }
                }
                // Also reached when the table already had two or more rows and nothing was
                // written.
                returnResult = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper => ResetUAInterceptForBrowsers");
                returnResult = false;
            }
            return returnResult;
        }

       /// <summary>
       /// Returns true both when it adds the column and when the column already exists. Table and
       /// column names are bracket-quoted with each ']' doubled, but columnType and defaultValue go
       /// into the SQL as given, so a text default has to carry its own quotes, for example 'x'.
       /// Because isValidField also returns false on an error, a failed check leads to an ALTER
       /// attempt.
       /// </summary>
       public bool CreateFieldIfNotExists(string tableName, string columnName, string columnType, bool isNullable, string defaultValue)
        {
            bool returnResult = false;
            try
            {
                if (!isValidField(tableName, columnName))
                {
                    using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                    {
                        connection.Open();
                        string query = string.Empty;
                        string safeTableName = EscapeIdentifier(tableName);
                        string safeColumnName = EscapeIdentifier(columnName);
                        // A nullable column gets a DEFAULT clause only when defaultValue is
                        // non-empty, but a NOT NULL column always gets one. For example,
                        // ("Config", "Flag", "bit", false, "0") produces ALTER TABLE [Config]ADD
                        // [Flag] bit NOT NULL DEFAULT 0. A NOT NULL column with an empty default
                        // ends the statement with a bare DEFAULT, so the command throws and the
                        // method logs it and returns false.
                        if (isNullable)
                        {
                            if (string.IsNullOrEmpty(defaultValue))
                                query = "ALTER TABLE [" + safeTableName + "]ADD [" + safeColumnName + "] "+ columnType + " NULL";
                            else
                                query = "ALTER TABLE [" + safeTableName + "]ADD [" + safeColumnName + "] "+ columnType + " NULL DEFAULT " + defaultValue;
                        }
                        else
                        {
                            query = "ALTER TABLE [" + safeTableName + "]ADD [" + safeColumnName + "] "+ columnType + " NOT NULL DEFAULT " + defaultValue;
                        }
                        SqlCeCommand cmd = new SqlCeCommand(query, connection);

                        cmd.ExecuteNonQuery();
                        cmd.Dispose();

                        connection.Close();
                    }
                    returnResult = true;
                }
                else
                {
                    returnResult = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper => CreateFieldIfNotExists");
                returnResult = false;
            }
            return returnResult;
        }

        /// <summary>
        /// Doubles each ']' so that a name such as a]b becomes a]]b and stays one bracketed
        /// identifier; null is returned as it is.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? name : name.Replace("]", "]]");
        }

        /// <summary>
        /// Looks the column up in INFORMATION_SCHEMA.COLUMNS, binding both names as 128-character
        /// NVarChar parameters; a matching row makes ExecuteScalar return 1 and no row makes it
        /// return null. Any exception, for example a database that cannot be opened, is logged and
        /// reported as false, the same answer as for a missing column.
        /// </summary>
        public bool isValidField(string tableName, string columnName)
        {
            bool returnResult = false;
            string query=string.Empty;
            try
            {
                query = "SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @tableName AND COLUMN_NAME = @columnName";

                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                {
                    connection.Open();
                    var cmd = connection.CreateCommand();
                    cmd.CommandText = query;
                    var tableParam = new SqlCeParameter("@tableName", System.Data.SqlDbType.NVarChar, 128);
                    tableParam.Value = tableName;
                    cmd.Parameters.Add(tableParam);
                    var columnParam = new SqlCeParameter("@columnName", System.Data.SqlDbType.NVarChar, 128);
                    columnParam.Value = columnName;
                    cmd.Parameters.Add(columnParam);
                    object result = cmd.ExecuteScalar();
                    cmd.Dispose();
                    connection.Close();

                    return (result != null);
                }

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper => isValidField");
                return returnResult;
            }
        }    

        /// <summary>
        /// Loads every Key and Value row into a table named CONFIG inside a new DataSet. Fill opens
        /// and closes the connection itself because it is not open yet. Any error is logged and
        /// gives null.
        /// </summary>
        public DataSet Select()
        {
            try
            {
                using (DataSet dataset = new DataSet())
                {
                    using (SqlCeDataAdapter dataAdapter = new SqlCeDataAdapter())
                    {
                        using (SqlCeConnection con = new SqlCeConnection(connectionString))
                        {
                            var cmd = con.CreateCommand();
                            cmd.CommandText = "SELECT [Key], [Value] FROM CONFIG";
                            dataAdapter.SelectCommand = cmd;
                            dataAdapter.Fill(dataset, "CONFIG");
                            dataAdapter.Dispose();
                            return dataset;
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper => Select");
                return null;
            }

        }

        /// <summary>
        /// Gets the config item value by key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetAppValue(string key)
        {
            string returnResult = string.Empty;
            string outKey = string.Empty;

            try
            {
                DataSet ds = Select();
                // When Select returned null, this line throws, and the catch below turns the
                // failure into an empty string.
                DataTable dt = ds.Tables["CONFIG"];
                // Linear scan with an exact, case-sensitive comparison, where the first matching
                // row wins. An absent key, an empty table or a failure all give an empty string,
                // so an empty stored value looks the same as a missing key.
                for (int i = 0; i <= dt.Rows.Count - 1; i++)
                {
                    // A DataRow column lookup by name ignores case when no other column differs
                    // only by case, so KEY and VALUE find the Key and Value columns.
                    outKey = dt.Rows[i]["KEY"].ToString();
                    if (key == outKey)
                    {
                        returnResult = dt.Rows[i]["VALUE"].ToString();
                        break;
                    }
                    else
                    {
                        returnResult = "";
                    }
                }
                return returnResult;
            }

            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper => GetAppValue");
                return "";
            }
        }

        /// <summary>
        /// Gets config items and values by key from db
        /// </summary>
        /// <param name="keyvalues"></param>
        public void GetAppConfingItemValues(ref Dictionary<string, string> keyvalues)
        {
            try
            {
                // Builds a new dictionary holding only the requested keys found in the table, each
                // with the value of its first matching row, then hands it back through ref.
                // Requested keys with no row are dropped, and the values the caller passed in are
                // not used. For example, a request for {A, B} with only A stored returns {A:
                // stored value}. On any error the caller's dictionary is left as it was.
                Dictionary<string, string> kvDb = new Dictionary<string, string>();
                DataSet ds = Select();
                DataTable dt = ds.Tables["CONFIG"];

                foreach (var kv in keyvalues)
                {
                    string outKey = string.Empty;
                    for (int i = 0; i <= dt.Rows.Count - 1; i++)
                    {
                        outKey = dt.Rows[i]["KEY"].ToString();
                        if (kv.Key == outKey)
                        {
                            kvDb.Add(kv.Key, dt.Rows[i]["VALUE"].ToString());
                            break;
                        }
                    }
                }
                keyvalues = kvDb;

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper => GetAppConfingItemValues");
            }
        }

        /// <summary>
        /// Inserts new config item with key and its value
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public bool Insert(string key, string value)
        {
            try
            {
                // Adds a row without looking for an existing key; a second Insert of the same key
                // either adds another row, which GetAppValue never reaches because it stops at the
                // first, or throws and returns false. Update is the call for a key already
                // present.
                using (SqlCeConnection con = new SqlCeConnection(connectionString))
                {
                    con.Open();
                    var cmd = con.CreateCommand();
                    cmd.CommandText = "INSERT INTO Config ([Key], [Value]) VALUES (@key, @value)";
                    cmd.Parameters.AddWithValue("@key", key);
                    cmd.Parameters.AddWithValue("@value", value);
                    int result = cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    con.Close();
                    // ExecuteNonQuery returns the number of rows inserted, so true means a row
                    // went in.
                    if (result > 0)
                        return true;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper => Insert");
                return false;
            }
        }

        /// <summary>
        /// Updates existing config item with new value
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public bool Update(string key, string value)
        {
            try
            {
                // Changes every row with that key. When no row has it, nothing is inserted and the
                // call returns false, so a caller that wants the key created has to call Insert.
                using (SqlCeConnection con = new SqlCeConnection(connectionString))
                {
                    con.Open();
                    var cmd = con.CreateCommand();
                    cmd.CommandText = "UPDATE Config SET [Value] = @value where [Key] = @key";
                    cmd.Parameters.AddWithValue("@key", key);
                    cmd.Parameters.AddWithValue("@value", value);
                    int result = cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    con.Close();
                    if (result > 0)
                        return true;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper => Update");
                return false;
            }
        }

    }
}
