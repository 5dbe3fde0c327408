/*
 * Reads each url and title row of the urls table in the History database of Chrome's last used
 * profile, tagging every entry as Google Chrome. A missing file gives an empty list, and any
 * exception is logged while the rows read before it are still returned.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;

namespace velraren.SDK.Helper
{
    /// <summary>
    /// Reads the visited pages of Chrome's last used profile (its History database).
    /// </summary>
    public class GoogleChrome
    {
        public List<URL> GetHistory()
        {
            var urls = new List<URL>();
            try
            {
                // With no last used profile recorded, the name is "Default", so the path ends in
                // User Data\Default\History.
                string historyPath = Path.Combine(Helper.GetLocalAppDataPath(), @"Google\Chrome\User Data\" + Helper.GetChromeLastUsedProfileName() + @"\History");
                if (File.Exists(historyPath))
                {
                    using (var connection = new SQLiteConnection("Data Source=" + historyPath))
                    {
                        connection.Open();
                        using (var command = new SQLiteCommand("SELECT url, title FROM urls", connection))
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Column 0 is url and column 1 is title, following the SELECT
                                // order.
                                urls.Add(new URL(Convert.ToString(reader[0]), Convert.ToString(reader[1]), "Google Chrome"));
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                Helper.WriteLogEntries(error, "GoogleChrome => GetHistory");
            }
            return urls;
        }
    }
}
