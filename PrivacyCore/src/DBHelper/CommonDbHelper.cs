/*
 * Changes a column's type in the product's SQL Server Compact database, but only when
 * INFORMATION_SCHEMA reports the expected current type. Running the same upgrade twice therefore
 * leaves the column alone. The connection string is read once, at construction, through
 * PrivacyCore.Instance.
 */
using System;
using System.Data.SqlServerCe;
using PrivacyCore.Helper;

namespace PrivacyCore.DBHelper
{
    /// <summary>
    /// Changes to the shape of the product database's tables.
    /// </summary>
    public class CommonDbHelper
    {
        private readonly Generic Generic;
        private readonly string cString;

        public CommonDbHelper(Generic generic)
        {
            Generic = generic;
            // Null when no PrivacyCore instance or CommonHelper exists at construction; it is not
            // read again later.
            cString = PrivacyCore.Instance?.CommonHelper?.GetDBConnectionString();
        }

        /// <summary>
        /// Changes the column's type to toType when it is of type fromType now. Returns false on
        /// error.
        /// </summary>
        public bool AlterTableColumn(string tableName, string columnName, string fromType, string toType)
        {
            try
            {
                using (SqlCeConnection connection = new SqlCeConnection(cString))
                {
                    connection.Open();
                    SqlCeCommand command = connection.CreateCommand();
                    command.CommandText = "SELECT DATA_TYPE FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @tableName AND COLUMN_NAME = @columnName";
                    command.Parameters.AddWithValue("@tableName", tableName);
                    command.Parameters.AddWithValue("@columnName", columnName);
                    // A missing column makes ExecuteScalar return null, which converts to "" and
                    // never equals fromType, so nothing is altered. The comparison ignores case,
                    // so "NTEXT" matches "ntext".
                    if (string.Equals(Convert.ToString(command.ExecuteScalar()), fromType, StringComparison.OrdinalIgnoreCase))
                    {
                        // The ALTER statement has no placeholders, so the earlier parameters are
                        // dropped; table and column names are spliced in brackets, since DDL takes
                        // no parameters.
                        command.Parameters.Clear();
                        command.CommandText = "ALTER TABLE [" + tableName + "] ALTER COLUMN [" + columnName + "] " + toType;
                        command.ExecuteNonQuery();
                    }
                    command.Dispose();
                    connection.Close();
                }
                // Also true when the type differed and nothing changed; only an exception yields
                // false.
                return true;
            }
            catch (Exception exception)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(exception, "AlterTableColumn");
                return false;
            }
        }
    }
}
