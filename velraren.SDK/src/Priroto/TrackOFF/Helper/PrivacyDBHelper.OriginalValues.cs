/*
 * Records the current value of each registry entry and scheduled task found in a tree of privacy
 * groups, and saves it in the before_atp column of the matching PrivacyParameter rows. For each
 * setting it first calls PrivacyRegistryHelper.ReadRegistryValues or
 * TaskSchedulerHelper.ReadTaskStates. Those calls write the live values into each entry's Default.
 * One SQL CE command on one open connection then looks up and updates the rows. Rows that already
 * exist are updated and nothing is inserted. Failures are logged and skipped at the entry, setting
 * and whole-call levels, so one bad entry does not stop the rest.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.SqlServerCe;
using System.Linq;
using velraren.SDK.Helper;
using velraren.SDK.Model;
using Priroto.TrackOFF.Model;

namespace Priroto.TrackOFF.Helper
{
    public partial class PrivacyDBHelper
    {
        /// <summary>
        /// Shared by every call to InsertDefaultParameters, it overwrites each RegistryInfo.Default
        /// with the value now in the registry before that Default is saved.
        /// </summary>
        private PrivacyRegistryHelper registryHelper = new PrivacyRegistryHelper();
        /// <summary>
        /// Fills each TaskInfo.Default with the task's current scheduler state before that Default
        /// is saved.
        /// </summary>
        private TaskSchedulerHelper taskHelper = new TaskSchedulerHelper();

        /// <summary>
        /// Insert Default Parameters
        /// </summary>
        /// <param name="groups"></param>
        public void InsertDefaultParameters(ObservableCollection<PrivacyGroup> groups)
        {
            try
            {
                // One connection serves the whole tree, and the using block disposes of it even
                // when an exception escapes.
                using (SqlCeConnection sqlConnection = new SqlCeConnection(this.connectionString))
                {
                    sqlConnection?.Open();

                    // A single command is reused for every row, so its parameters must be cleared
                    // before each entry to keep the previous entry's values from carrying over.
                    SqlCeCommand sqlCommand = new SqlCeCommand {Connection = sqlConnection};

                    // A null collection at any level counts as empty, so null groups, subgroups or
                    // settings are skipped instead of throwing.
                    foreach (var group in groups ?? Enumerable.Empty<PrivacyGroup>())
                    {
                        foreach (var sg in group.Subgroups ?? Enumerable.Empty<PrivacySubgroup>())
                        {
                            foreach (var s in sg.Settings ?? Enumerable.Empty<PrivacySetting>())
                            {
                                // A failure within one setting is logged, and the loop moves on to
                                // the next setting.
                                try
                                {
                                    //  Registries
                                    if (s.Registries != null && s.Registries.Any())
                                    {
                                        // This must run before the loop, because the Default it
                                        // writes is what gets stored. Default becomes null when
                                        // the value or key is absent.
                                        registryHelper.ReadRegistryValues(s.Registries);

                                        foreach (var r in s.Registries)
                                        {
                                            try
                                            {
                                                sqlCommand?.Parameters?.Clear();
                                                // A null path or key name becomes an empty string,
                                                // so it only matches rows stored with empty strings.
                                                sqlCommand?.Parameters?.AddWithValue("@path", r.Path ?? string.Empty);
                                                // Root key and key type are enums matched by their
                                                // names. For example, RootKeys.HKEY_CURRENT_USER is
                                                // compared as the text HKEY_CURRENT_USER.
                                                sqlCommand?.Parameters?.AddWithValue("@root_key",
                                                    Convert.ToString(r.RootKey));
                                                sqlCommand?.Parameters?.AddWithValue("@key_name",
                                                     r.Key ?? string.Empty);
                                                sqlCommand?.Parameters?.AddWithValue("@key_type",
                                                    Convert.ToString(r.KeyType));
                                                // A registry value found missing (Default null) is
                                                // saved as an empty string rather than a database
                                                // null.
                                                sqlCommand.Parameters?.AddWithValue("@default", r.Default??string.Empty);

                                                // A registry row is identified by four columns
                                                // together: path, root key, key name and key type.
                                                sqlCommand.CommandText =
                                                    "Select count(*) from PrivacyParameter where [path] = @path and [root_key] = @root_key and [key_name] = @key_name and [key_type] = @key_type";

                                                // The count is used only to test whether the row
                                                // exists. An entry with no row is not saved.
                                                if (Convert.ToInt32(sqlCommand.ExecuteScalar()) > 0)
                                                {
                                                    sqlCommand.CommandText =
                                                        "Update PrivacyParameter set [before_atp] = @default where [path] = @path and [root_key] = @root_key and [key_name] = @key_name and [key_type] = @key_type";
                                                    sqlCommand.ExecuteNonQuery();
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                ex.WriteLogEntries("PrivacyDBHelper => InsertDefaultParameters - Registries loop");
                                            }
                                        }
                                    }

                                    //  Tasks
                                    if (s.Tasks != null && s.Tasks.Any())
                                    {
                                        // A task that cannot be found keeps whatever Default it
                                        // already had.
                                        taskHelper.ReadTaskStates(s.Tasks);

                                        foreach (var t in s.Tasks)
                                        {
                                            try
                                            {
                                                sqlCommand?.Parameters?.Clear();
                                                // Tasks reuse the registry row layout. The task name
                                                // goes in path and root_key holds the fixed Task
                                                // value, so key name and key type play no part in
                                                // the match.
                                                sqlCommand?.Parameters?.AddWithValue("@path", t.Name);
                                                sqlCommand?.Parameters?.AddWithValue("@root_key",
                                                    Convert.ToString(RootKeys.Task));
                                                // The nullable TaskState is stored by name, such as
                                                // Ready or Disabled. A null Default becomes an empty
                                                // string through Convert.ToString.
                                                sqlCommand?.Parameters?.AddWithValue("@default",
                                                    Convert.ToString(t.Default));

                                                sqlCommand.CommandText =
                                                    "Select count(*) from PrivacyParameter where [path] = @path and [root_key] =  @root_key";

                                                // This is the same existence check as for
                                                // registries: only a task that already has a row
                                                // gets its before_atp updated.
                                                if (Convert.ToInt32(sqlCommand.ExecuteScalar()) > 0)
                                                {
                                                    sqlCommand.CommandText =
                                                        "Update PrivacyParameter set [before_atp] = @default where [path] = @path and [root_key] =  @root_key";
                                                    sqlCommand.ExecuteNonQuery();
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                ex.WriteLogEntries("PrivacyDBHelper => InsertDefaultParameters - Tasks loop");
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ex.WriteLogEntries("PrivacyDBHelper => InsertDefaultParameters - Settings loop");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached mainly when opening the connection fails, in which case nothing is
                // written.
                ex.WriteLogEntries("PrivacyDBHelper => InsertDefaultParameters");
            }
        }
    }
}
