/*
 * Reads the whole CONFIG table of a SQL Server Compact database into a DataSet and uses it to look
 * up values for a set of keys chosen by the caller. Select builds and fills the set.
 * GetAppConfigItemValues runs Select once, checks each requested key against every row, and swaps
 * the caller's dictionary for a new one holding only the keys it found.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;

namespace PFNetFilterCS.Helper
{
    class ConfigKeyHelper
    {
        /// <summary>
        /// Fill opens and closes the connection itself, so no explicit Open is needed. Any failure
        /// is logged and the method returns null, which callers must be ready for.
        /// </summary>
        public DataSet Select(string connectionString)
        {
            try
            {
                using (DataSet ds = new DataSet())
                {
                    using (SqlCeDataAdapter adapter = new SqlCeDataAdapter())
                    {
                        using (SqlCeConnection sqlCeCon = new SqlCeConnection(connectionString))
                        {
                            SqlCeCommand sqlSelect = sqlCeCon.CreateCommand();
                            sqlSelect.CommandText = "SELECT [Key], [Value] FROM CONFIG";

                            adapter.SelectCommand = sqlSelect;
                            adapter.Fill(ds, "CONFIG");
                            adapter.Dispose();

                            return ds;
                        }
                    }
                }
            }
            catch (Exception EX)
            {
                AppHelper.WriteLogEntries(EX, "ConfigKeyHelper => Select");
                return null;
            }
        }

        public void GetAppConfigItemValues(ref Dictionary<string, string> keyvalues, string conn)
        {
            try
            {
                // Only keys that have a row in CONFIG are copied here, so a requested key with no
                // matching row is missing from the dictionary handed back.
                var result = new Dictionary<string, string>();

                DataSet configDataSet = this.Select(conn);

                DataTable configTable = configDataSet.Tables["CONFIG"];

                foreach (var ky in keyvalues)
                {
                    string configKey = string.Empty;

                    for (int i = 0; i <= configTable.Rows.Count - 1; i++)
                    {
                        configKey = configTable.Rows[i]["KEY"].ToString();
                        if (ky.Key == configKey)
                        {
                            result.Add(ky.Key, configTable.Rows[i]["VALUE"].ToString());
                            break;
                        }
                    }
                }

                // This line replaces the reference rather than the contents, which is why the
                // parameter is ref. If anything above throws, for example when Select returned
                // null, the catch leaves the caller's original dictionary and its initial values
                // untouched.
                keyvalues = result;
            }
            catch (Exception EX)
            {
                AppHelper.WriteLogEntries(EX, "ConfigKeyHelper => GetAppConfingItemValues");
            }
        }
    }
}
