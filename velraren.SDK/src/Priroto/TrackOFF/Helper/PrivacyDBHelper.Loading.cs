/*
 * Builds an in-memory tree of privacy groups from a SQL Server Compact database and returns it for
 * binding. Groups are read first, then each group's settings, then each setting's registry values
 * or scheduled-task states, which come from the SettingsParamDetails link rows joined to
 * PrivacyParameter rows. A second pass loads each group's subgroups, their settings and those
 * settings' parameters in the same way. One connection and one reused command serve every query.
 * Each level has its own try/catch that logs and moves on, so one bad row drops only that row or
 * branch.
 */
using velraren.SDK.Model;
using Microsoft.Win32.TaskScheduler;
using Priroto.TrackOFF.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlServerCe;
using System.Linq;

namespace Priroto.TrackOFF.Helper
{
    using Helper = velraren.SDK.Helper.Helper;

    public partial class PrivacyDBHelper
    {
        /// <summary>
        /// Returns every group, or only the recommendation-settings group when
        /// isRecommendedGroupsOnly is true. Nested lists are created only when rows exist, so
        /// Settings, Subgroups, Registries and Tasks stay null for items with no children. Failures
        /// are logged, never thrown, so callers can get a partly filled or empty collection.
        /// </summary>
        public ObservableCollection<PrivacyGroup> InitializePrivacyDataFromDb(bool isRecommendedGroupsOnly = false)
        {
            // Created before the try so the method always returns a non-null collection, even when
            // opening the connection fails.
            ObservableCollection<PrivacyGroup> groups = new ObservableCollection<PrivacyGroup>();
            try
            {
                // Uses the class's connectionString; the using block disposes the connection on
                // every exit path, including the logged-exception path.
                using (SqlCeConnection conn = new SqlCeConnection(connectionString))
                {
                    if (conn != null) conn.Open();
                    // One command object is reused for every query below; before each execution
                    // its CommandText is replaced and its Parameters are refilled and then
                    // cleared.
                    SqlCeCommand command = new SqlCeCommand();

                    command.Connection = conn;
                    // Group rows come in whatever order the database returns them; display_order
                    // is only copied into Order, not used to sort here.
                    command.CommandText = "Select * from [PrivacyGroup]";
                    SqlCeDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        try
                        {
                            // The id is read before the object is built so the filter below can
                            // skip a row without converting its other columns.
                            int id = Convert.ToInt32(reader["id"]);

                            // With the flag set, a group is kept only when its id equals the
                            // RecommendationSettings enum value; every other group is skipped and
                            // gets no settings or subgroups.
                            if(isRecommendedGroupsOnly && id != (int)PrivacyGroupBase.PrivacyGroupEnums.RecommendationSettings)
                                continue;

                            groups.Add(new PrivacyGroup()
                            {
                                Id = id,
                                Title = Convert.ToString(reader["title_key"]),
                                Icon = Convert.ToString(reader["icon_key"]),
                                Order = Convert.ToInt32(reader["display_order"])
                            });
                        }
                        catch (Exception e)
                        {
                            // A row that fails conversion is logged and left out, and reading
                            // continues with the next group row.
                            Helper.WriteLogEntries(e, "PrivacyDBHelper => InitializePrivacyDataFromDb - groups.Add ObservableCollection");
                        }
                    }
                    // First pass: loads settings attached directly to a group through group_id,
                    // separate from settings reached through subgroups later.
                    foreach (var privacyGroup in groups)
                    {
                        try
                        {
                            command.CommandText = "Select * from PrivacySetting where [group_id] = @groupId";
                            // The parameter is added fresh for each group because the collection
                            // is cleared right after every execution.
                            command.Parameters.AddWithValue("@groupId", privacyGroup.Id);

                            reader = command.ExecuteReader();
                            // Cleared after ExecuteReader has run, so the value is already bound;
                            // this leaves the collection empty for the next query, which uses a
                            // different parameter name.
                            command.Parameters.Clear();

                            while (reader.Read())
                            {
                                try
                                {
                                    // Created on the first matching row only, so a group with no
                                    // setting rows keeps Settings null.
                                    if (privacyGroup.Settings == null)
                                    {
                                        privacyGroup.Settings = new ObservableCollection<PrivacySetting>();
                                    }
                                    privacyGroup.Settings.Add(new PrivacySetting()
                                    {
                                        Id = Convert.ToInt32(reader["id"]),
                                        Title = Convert.ToString(reader["title_key"]),
                                        HelpText = Convert.ToString(reader["help_key"]),
                                        Order = Convert.ToInt32(reader["display_order"]),
                                        IsRestart = Convert.ToBoolean(reader["restart_required"])
                                    });
                                }
                                catch (Exception e)
                                {
                                    Helper.WriteLogEntries(e, "PrivacyDBHelper => InitializePrivacyDataFromDb - groups - reader.Read()");
                                }
                            }
                            // The null-coalescing fallback lets the loop run harmlessly for groups
                            // whose Settings stayed null.
                            foreach (var privacySetting in privacyGroup.Settings ?? new ObservableCollection<PrivacySetting>())
                            {
                                try
                                {
                                    // SettingsParamDetails rows link a setting to its parameters;
                                    // each row carries parameter_id plus the on_value and
                                    // off_value for that setting.
                                    command.CommandText = "Select * from [SettingsParamDetails] where [setting_id] = @settingId";
                                    command.Parameters.AddWithValue("@settingId", privacySetting.Id);
                                    reader = command.ExecuteReader();
                                    command.Parameters.Clear();
                                    while(reader.Read())
                                    {
                                        try
                                        {
                                            // Read from the link row before the command is reused
                                            // for the PrivacyParameter lookup.
                                            int parameterId = Convert.ToInt32(reader["parameter_id"]);

                                            command.CommandText = "Select * from [PrivacyParameter] where id = @parameterId";
                                            command.Parameters.AddWithValue("@parameterId", parameterId);
                                            // A second reader is opened while reader still sits on
                                            // the current link row, so below on/off values come
                                            // from reader and root key, path, key name, type and
                                            // default come from readerTwo.
                                            SqlCeDataReader readerTwo = command.ExecuteReader();
                                            command.Parameters.Clear();

                                            while (readerTwo.Read())
                                            {
                                                try
                                                {
                                                    // root_key decides what kind of target this
                                                    // parameter is; a value that is neither a registry
                                                    // root nor Task matches no branch and adds nothing.
                                                    RootKeys rootKey = Helper.GetEnumValueFromString<RootKeys>(Convert.ToString(readerTwo["root_key"]));
                                                    // Only HKEY_LOCAL_MACHINE and HKEY_CURRENT_USER
                                                    // parameters become RegistryInfo entries.
                                                    if (rootKey == RootKeys.HKEY_LOCAL_MACHINE || rootKey == RootKeys.HKEY_CURRENT_USER)
                                                    {
                                                        if (privacySetting.Registries == null)
                                                        {
                                                            privacySetting.Registries = new List<RegistryInfo>();
                                                        }
                                                        // key_type selects the conversion applied to the
                                                        // three values in the switch below.
                                                        KeyTypes keyType = Helper.GetEnumValueFromString<KeyTypes>(Convert.ToString(readerTwo["key_type"]));
                                                        object defValue = null;
                                                        object onValue = null;
                                                        object offValue = null;
                                                        // An empty string in before_atp, on_value or
                                                        // off_value becomes null, for example on_value ""
                                                        // gives OnValue null while "0" is kept.
                                                        defValue = readerTwo["before_atp"].Equals("") ? null : readerTwo["before_atp"];
                                                        onValue = reader["on_value"].Equals("") ? null : reader["on_value"];
                                                        offValue = reader["off_value"].Equals("") ? null : reader["off_value"];

                                                        // Values are converted by key type; a type not
                                                        // listed keeps the raw object read from the
                                                        // database.
                                                        switch (keyType)
                                                        {
                                                            // REG_SZ values are stored as strings, so a numeric
                                                            // column value such as 1 becomes "1".
                                                            case KeyTypes.REG_SZ:

                                                                if (defValue != null)
                                                                    defValue = Convert.ToString(defValue);
                                                                if (onValue != null)
                                                                    onValue = Convert.ToString(onValue);
                                                                if (offValue != null)
                                                                    offValue = Convert.ToString(offValue);

                                                                break;
                                                            // REG_DWORD values are parsed as Int32 when
                                                            // possible: "1" becomes the int 1, while "abc" fails
                                                            // TryParse and stays the original object.
                                                            case KeyTypes.REG_DWORD: //int

                                                                if (defValue != null)
                                                                {
                                                                    int defValue1;
                                                                    defValue = Int32.TryParse(Convert.ToString(defValue), out defValue1) ? defValue1 : defValue;
                                                                }

                                                                if (onValue != null)
                                                                {
                                                                    int onValue1;
                                                                    onValue = Int32.TryParse(Convert.ToString(onValue), out onValue1) ? onValue1 : onValue;
                                                                }

                                                                if (offValue != null)
                                                                {
                                                                    int offValue1;
                                                                    offValue = Int32.TryParse(Convert.ToString(offValue), out offValue1) ? offValue1 : offValue;
                                                                }

                                                                break;
                                                            // REG_QWORD values go through Convert.ToInt64, so
                                                            // "4294967296" becomes 4294967296L; a value that
                                                            // cannot convert throws and is caught below,
                                                            // dropping this parameter.
                                                            case KeyTypes.REG_QWORD:

                                                                if (defValue != null)
                                                                    defValue = Convert.ToInt64(defValue);
                                                                if (onValue != null)
                                                                    onValue = Convert.ToInt64(onValue);
                                                                if (offValue != null)
                                                                    offValue = Convert.ToInt64(offValue);

                                                                break;
                                                        }

                                                        // Path and key name come from the parameter row,
                                                        // on/off from the link row and the default from
                                                        // before_atp.
                                                        privacySetting.Registries.Add(new RegistryInfo()
                                                        {
                                                            RootKey = rootKey,
                                                            Path = Convert.ToString(readerTwo["path"]),
                                                            Key = Convert.ToString(readerTwo["key_name"]),
                                                            KeyType = keyType,
                                                            OnValue = onValue,
                                                            OffValue = offValue,
                                                            Default = defValue
                                                        });
                                                    }

                                                    // Task parameters describe a scheduled task; path
                                                    // holds the task name.
                                                    if (rootKey == RootKeys.Task)
                                                    {
                                                        if (privacySetting.Tasks == null)
                                                        {
                                                            privacySetting.Tasks = new List<TaskInfo>();
                                                        }
                                                        // All three states are parsed from text into
                                                        // TaskState; a parse exception is caught below and
                                                        // this parameter is skipped.
                                                        privacySetting.Tasks.Add(new TaskInfo()
                                                        {
                                                            Name = Convert.ToString(readerTwo["path"]),
                                                            Default = Helper.GetEnumValueFromString<TaskState>(Convert.ToString(readerTwo["before_atp"])),
                                                            OnState = Helper.GetEnumValueFromString<TaskState>(Convert.ToString(reader["on_value"])),
                                                            OffState = Helper.GetEnumValueFromString<TaskState>(Convert.ToString(reader["off_value"]))
                                                        });
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    // Logs a failure for one parameter row and continues
                                                    // with the next parameter row.
                                                    Helper.WriteLogEntries(e, "PrivacyDBHelper => InitializePrivacyDataFromDb - reader.Read() - readerTwo.Read()");
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            // Logs a failure for one link row, such as a bad
                                            // parameter_id, and continues with the next link row.
                                            Helper.WriteLogEntries(e, "PrivacyDBHelper => InitializePrivacyDataFromDb - reader.Read()");
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Logs a failure for one setting's parameter loading; the
                                    // setting remains in the group with whatever entries were
                                    // added.
                                    Helper.WriteLogEntries(e, "PrivacyDBHelper => InitializePrivacyDataFromDb - privacyGroup.Settings loop");
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Logs a failure for one group's settings; the group stays in the
                            // result with whatever settings were loaded.
                            Helper.WriteLogEntries(e, "PrivacyDBHelper => InitializePrivacyDataFromDb - privacyGroup in groups loop");
                        }
                    }
                    // Second pass over the same groups: loads subgroups and, through them, a
                    // second set of settings.
                    foreach (var group in groups ?? new ObservableCollection<PrivacyGroup>())
                    {
                        try
                        {
                            // Subgroups are matched by group_id, so a filtered-out recommendation
                            // run only loads subgroups of the kept group.
                            command.CommandText = "select * from [PrivacySubgroup] where [group_id] = @groupId";
                            command.Parameters.AddWithValue("@groupId", group.Id);
                            reader = command.ExecuteReader();
                            command.Parameters.Clear();

                            while (reader.Read())
                            {
                                // Created on the first subgroup row only; a group without
                                // subgroups keeps Subgroups null.
                                if (group.Subgroups == null)
                                {
                                    group.Subgroups = new ObservableCollection<PrivacySubgroup>();
                                }

                                // No per-row try here, so a bad subgroup row ends this group's
                                // subgroup loading via the group-level catch.
                                group.Subgroups.Add(new PrivacySubgroup()
                                {
                                    Id = Convert.ToInt32(reader["id"]),
                                    Title = Convert.ToString(reader["title_key"]),
                                    HelpText = Convert.ToString(reader["help_key"]),
                                    Icon = Convert.ToString(reader["icon_key"]),
                                    Order = Convert.ToInt32(reader["display_order"])
                                });
                            }

                            // Iterates an empty fallback when Subgroups is still null.
                            foreach (var subgroup in group.Subgroups ?? new ObservableCollection<PrivacySubgroup>())
                            {
                                try
                                {
                                    // Settings are matched by subgroup_id and built as new
                                    // objects, independent of those loaded by group_id in the
                                    // first pass.
                                    command.CommandText = "Select * from [PrivacySetting] where [subgroup_id] = @subgroupId";
                                    command.Parameters.AddWithValue("@subgroupId", subgroup.Id);

                                    reader = command.ExecuteReader();
                                    command.Parameters.Clear();

                                    while (reader.Read())
                                    {
                                        try
                                        {
                                            // Lazily created, so a subgroup with no matching
                                            // setting rows keeps Settings null.
                                            if (subgroup.Settings == null)
                                            {
                                                subgroup.Settings = new ObservableCollection<PrivacySetting>();
                                            }
                                            subgroup.Settings.Add(new PrivacySetting()
                                            {
                                                Id = Convert.ToInt32(reader["id"]),
                                                Title = Convert.ToString(reader["title_key"]),
                                                HelpText = Convert.ToString(reader["help_key"]),
                                                Order = Convert.ToInt32(reader["display_order"]),
                                                IsRestart = Convert.ToBoolean(reader["restart_required"])
                                            });
                                        }
                                        catch (Exception e)
                                        {
                                            // A bad setting row is logged and skipped; other rows
                                            // of the subgroup still load.
                                            Helper.WriteLogEntries(e, "PrivacyDBHelper => InitializePrivacyDataFromDb - subgroup in group.Subgroups loop - reader.Read()");
                                        }
                                    }

                                    // Same parameter loading as the first pass, applied to
                                    // subgroup settings.
                                    foreach (var privacySetting in subgroup.Settings ?? new ObservableCollection<PrivacySetting>())
                                    {
                                        try
                                        {
                                            command.CommandText = "Select * from [SettingsParamDetails] where [setting_id] = @settingId";
                                            command.Parameters.AddWithValue("@settingId", privacySetting.Id);
                                            reader = command.ExecuteReader();
                                            command.Parameters.Clear();
                                            while (reader.Read())
                                            {
                                                try
                                                {
                                                    // Read before the command is repointed at
                                                    // PrivacyParameter.
                                                    int parameterId = Convert.ToInt32(reader["parameter_id"]);

                                                    command.CommandText = "Select * from [PrivacyParameter] where id = @parameterId";
                                                    command.Parameters.AddWithValue("@parameterId", parameterId);
                                                    // reader stays on the link row for on/off values
                                                    // while readerTwo supplies the parameter's location
                                                    // and default.
                                                    SqlCeDataReader readerTwo = command.ExecuteReader();
                                                    command.Parameters.Clear();

                                                    while (readerTwo.Read())
                                                    {
                                                        try
                                                        {
                                                            // Root keys other than the two registry hives and
                                                            // Task are ignored.
                                                            RootKeys rootKey = Helper.GetEnumValueFromString<RootKeys>(Convert.ToString(readerTwo["root_key"]));
                                                            if (rootKey == RootKeys.HKEY_LOCAL_MACHINE || rootKey == RootKeys.HKEY_CURRENT_USER)
                                                            {
                                                                if (privacySetting.Registries == null)
                                                                {
                                                                    privacySetting.Registries = new List<RegistryInfo>();
                                                                }
                                                                KeyTypes keyType = Helper.GetEnumValueFromString<KeyTypes>(Convert.ToString(readerTwo["key_type"]));
                                                                object defValue = null;
                                                                object onValue = null;
                                                                object offValue = null;
                                                                // Empty strings become null, matching the first-pass
                                                                // handling.
                                                                defValue = readerTwo["before_atp"].Equals("") ? null : readerTwo["before_atp"];
                                                                onValue = reader["on_value"].Equals("") ? null : reader["on_value"];
                                                                offValue = reader["off_value"].Equals("") ? null : reader["off_value"];

                                                                // Same conversions as above: string for REG_SZ,
                                                                // Int32 with fallback for REG_DWORD, Int64 for
                                                                // REG_QWORD, raw object otherwise.
                                                                switch (keyType)
                                                                {
                                                                    case KeyTypes.REG_SZ:

                                                                        if (defValue != null)
                                                                            defValue = Convert.ToString(defValue);
                                                                        if (onValue != null)
                                                                            onValue = Convert.ToString(onValue);
                                                                        if (offValue != null)
                                                                            offValue = Convert.ToString(offValue);

                                                                        break;
                                                                    case KeyTypes.REG_DWORD: //int

                                                                        if (defValue != null)
                                                                        {
                                                                            int defValue1;
                                                                            // For example "0" becomes the int 0, while a
                                                                            // non-numeric value keeps its original object.
                                                                            defValue = Int32.TryParse(Convert.ToString(defValue), out defValue1) ? defValue1 : defValue;
                                                                        }

                                                                        if (onValue != null)
                                                                        {
                                                                            int onValue1;
                                                                            onValue = Int32.TryParse(Convert.ToString(onValue), out onValue1) ? onValue1 : onValue;
                                                                        }

                                                                        if (offValue != null)
                                                                        {
                                                                            int offValue1;
                                                                            offValue = Int32.TryParse(Convert.ToString(offValue), out offValue1) ? offValue1 : offValue;
                                                                        }

                                                                        break;
                                                                    case KeyTypes.REG_QWORD:

                                                                        // Convert.ToInt64 throws on a non-numeric value, so
                                                                        // the parameter is logged and skipped by the catch
                                                                        // below.
                                                                        if (defValue != null)
                                                                            defValue = Convert.ToInt64(defValue);
                                                                        if (onValue != null)
                                                                            onValue = Convert.ToInt64(onValue);
                                                                        if (offValue != null)
                                                                            offValue = Convert.ToInt64(offValue);

                                                                        break;
                                                                }

                                                                privacySetting.Registries.Add(new RegistryInfo()
                                                                {
                                                                    RootKey = rootKey,
                                                                    Path = Convert.ToString(readerTwo["path"]),
                                                                    Key = Convert.ToString(readerTwo["key_name"]),
                                                                    KeyType = keyType,
                                                                    OnValue = onValue,
                                                                    OffValue = offValue,
                                                                    Default = defValue
                                                                });
                                                            }
                                                            // Task entries use the same column mapping as the
                                                            // first pass: path for the name, before_atp for the
                                                            // default.
                                                            if (rootKey == RootKeys.Task)
                                                            {
                                                                if (privacySetting.Tasks == null)
                                                                {
                                                                    privacySetting.Tasks = new List<TaskInfo>();
                                                                }
                                                                privacySetting.Tasks.Add(new TaskInfo()
                                                                {
                                                                    Name = Convert.ToString(readerTwo["path"]),
                                                                    Default = Helper.GetEnumValueFromString<TaskState>(Convert.ToString(readerTwo["before_atp"])),
                                                                    OnState = Helper.GetEnumValueFromString<TaskState>(Convert.ToString(reader["on_value"])),
                                                                    OffState = Helper.GetEnumValueFromString<TaskState>(Convert.ToString(reader["off_value"]))
                                                                });
                                                            }
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            // Logs one failed parameter row of a subgroup
                                                            // setting and continues.
                                                            Helper.WriteLogEntries(e, "PrivacyDBHelper => InitializePrivacyDataFromDb - setting in subgroup.Settings loop - reader.Read() - readerTwo.Read()");
                                                        }
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    // Logs one failed link row of a subgroup setting and
                                                    // continues.
                                                    Helper.WriteLogEntries(e, "PrivacyDBHelper => InitializePrivacyDataFromDb - setting in subgroup.Settings loop - reader.Read() ");
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            // Logs a failure while loading one subgroup setting's
                                            // parameters; the setting stays in the subgroup.
                                            Helper.WriteLogEntries(e, "PrivacyDBHelper => InitializePrivacyDataFromDb - setting in subgroup.Settings loop");
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Logs a failure for one subgroup; its partly loaded settings
                                    // remain attached.
                                    Helper.WriteLogEntries(e, "PrivacyDBHelper => InitializePrivacyDataFromDb - subgroup in group.Subgroups loop");
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Logs a failure for one group's subgroup loading; earlier groups and
                            // this group's first-pass settings are kept.
                            Helper.WriteLogEntries(e, "PrivacyDBHelper => InitializePrivacyDataFromDb - group in groups loop");
                        }
                    }
                    // Closed explicitly after both passes; the enclosing using still disposes the
                    // connection if an exception skips this line.
                    if (conn != null) conn.Close();
                }
            }
            catch (Exception e)
            {
                // Catches failures outside the per-row handlers, such as opening the connection or
                // the first group query, leaving groups as filled so far.
                Helper.WriteLogEntries(e, "PrivacyDBHelper => InitializePrivacyDataFromDb");
            }
            // Whatever was built is returned, whether loading finished or stopped early.
            return groups;
        }
    }
}
