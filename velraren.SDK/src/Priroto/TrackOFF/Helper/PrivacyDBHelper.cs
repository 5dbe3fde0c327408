/*
 * Creates, drops and fills a SQL Server Compact store of privacy data: groups, subgroups,
 * settings, parameters, and link rows between settings and parameters. CreatePrivacyTables and
 * DeletePrivacyTables pass each of the five table names to a per-table helper. That helper first
 * asks INFORMATION_SCHEMA whether the table exists, so repeated runs skip tables that are already
 * present or absent. EnsurePrivacyDBEntries walks the group tree returned by
 * InitializePrivacyParameters. For each node it inserts a row only when no matching row is found,
 * then reads the stored id back to link the children. The tables must exist before
 * EnsurePrivacyDBEntries or BeforeAtpUpdated runs, and every method logs its errors through
 * WriteLogEntries instead of throwing them.
 */
using velraren.SDK.Model;
using System;
using System.Linq;
using System.Data.Common;
using System.Data.SqlServerCe;
using Priroto.TrackOFF.Model;
using static velraren.SDK.Helper.Helper;

namespace Priroto.TrackOFF.Helper
{
    public partial class PrivacyDBHelper
    {
        /// <summary>
        /// Fetched from the shared helper on each read and not kept in a field, so each connection
        /// opened here uses whatever GetConnectionString returns at that moment.
        /// </summary>
        public string connectionString
        {
            get
            {
                return velraren.SDK.Helper.Helper.GetConnectionString();
            }
        }

        /// <summary>
        /// Creates whichever of the five privacy tables are missing. Each CreateTableIfNotExists
        /// call catches and logs its own errors, so one failing table does not stop the later ones.
        /// </summary>
        public void CreatePrivacyTables()
        {
            try
            {
                // Groups come first, then subgroups and settings that hold group and subgroup ids,
                // then the link table and parameters. The schema declares no foreign keys, so the
                // database itself does not enforce this order.
                CreateTableIfNotExists("PrivacyGroup");
                CreateTableIfNotExists("PrivacySubgroup");
                CreateTableIfNotExists("PrivacySetting");
                CreateTableIfNotExists("SettingsParamDetails");
                CreateTableIfNotExists("PrivacyParameter");
            }
            catch (Exception e)
            {
                WriteLogEntries(e, "PrivacyDBHelper => CreatePrivacyTables");
            }
        }

        /// <summary>
        /// Drops the tables in the reverse of the order CreatePrivacyTables makes them. As there,
        /// each drop logs its own failure and the remaining drops still run.
        /// </summary>
        public void DeletePrivacyTables()
        {
            try
            {
                DeleteTableIfExists("PrivacyParameter");
                DeleteTableIfExists("SettingsParamDetails");
                DeleteTableIfExists("PrivacySetting");
                DeleteTableIfExists("PrivacySubgroup");
                DeleteTableIfExists("PrivacyGroup");
            }
            catch (Exception e)
            {
                WriteLogEntries(e, "PrivacyDBHelper => DeletePrivacyTables");
            }
        }

        /// <summary>
        /// Builds the CREATE TABLE statement for one of five known names, but only when
        /// CheckTableNotExists reports the table absent. An unknown name, a blank name or an
        /// existing table leaves the query empty, and nothing is executed. The check and the create
        /// use separate connections, opened one after the other.
        /// </summary>
        private void CreateTableIfNotExists(string tblName)
        {
            try
            {
                string query = string.Empty;

                if (!string.IsNullOrWhiteSpace(tblName))
                {
                    // Example: for "PrivacyGroup" with no such table, query becomes the
                    // PrivacyGroup CREATE statement. If the table already exists, the ternary
                    // yields string.Empty and the execute block below is skipped.
                    switch (tblName)
                    {
                        case "PrivacyGroup":
                            // Groups and subgroups take their id from the caller at insert time
                            // through a plain INT PRIMARY KEY. SettingsParamDetails and
                            // PrivacyParameter instead get their ids from IDENTITY (1,1).
                            query = CheckTableNotExists(tblName) ? "CREATE TABLE PrivacyGroup([id] INT PRIMARY KEY,[title_key] NVARCHAR(256) NOT NULL,[help_key] NVARCHAR(256),[icon_key] NVARCHAR(128),[display_order] INT NOT NULL)" : string.Empty;
                            break;
                        case "PrivacySubgroup":
                            // A subgroup refers to its group only through group_id, a plain INT
                            // column with no constraint.
                            query = CheckTableNotExists(tblName) ? "CREATE TABLE PrivacySubgroup([id] INT PRIMARY KEY,[group_id] INT,[title_key] NVARCHAR(256) NOT NULL,[help_key] NVARCHAR(256),[icon_key] NVARCHAR(128),[display_order] INT NOT NULL)" : string.Empty;
                            break;
                        case "PrivacySetting":
                            // A setting carries both group_id and subgroup_id.
                            // EnsurePrivacyDBEntries fills one with the real parent id and the
                            // other with -1.
                            query = CheckTableNotExists(tblName) ? "CREATE TABLE PrivacySetting([id] INT PRIMARY KEY,[group_id] INT,[subgroup_id] INT,[title_key] NVARCHAR(256) NOT NULL,[help_key] NVARCHAR(256),[display_order] int NOT NULL,[restart_required] BIT NOT NULL)" : string.Empty;
                            break;
                        case "SettingsParamDetails":
                            // Each row links one setting to one parameter, together with its on
                            // and off values. Ids are generated here, so callers never supply
                            // them.
                            query = CheckTableNotExists(tblName) ? "CREATE TABLE SettingsParamDetails([id] INT IDENTITY (1,1) PRIMARY KEY,[setting_id] INT NOT NULL,[parameter_id] INT NOT NULL,[on_value] NVARCHAR(256) NOT NULL,[off_value] NVARCHAR(256) NOT NULL)" : string.Empty;
                            break;
                        case "PrivacyParameter":
                            // Holds both registry entries and task entries, told apart by
                            // root_key. The before_atp column is the one BeforeAtpUpdated
                            // inspects.
                            query = CheckTableNotExists(tblName) ? "CREATE TABLE PrivacyParameter([id] INT IDENTITY (1,1) PRIMARY KEY,[path] NVARCHAR(1024) NOT NULL,[root_key] NVARCHAR(256) NOT NULL,[key_name] NVARCHAR(128),[key_type] NVARCHAR(128),[before_atp] NVARCHAR(256))" : string.Empty;
                            break;
                    }

                    if (!string.IsNullOrWhiteSpace(query))
                    {
                        // A fresh connection per statement. The using block disposes it even if
                        // ExecuteNonQuery throws, and the catch below then logs that failure.
                        using (var conn = new SqlCeConnection(connectionString))
                        {
                            conn.Open();
                            DbCommand comm = conn.CreateCommand();
                            comm.CommandText = query;
                            comm.ExecuteNonQuery();
                            conn.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The failure is logged and swallowed, so CreatePrivacyTables moves on to the next
                // table.
                WriteLogEntries(e, "PrivacyDBHelper => CreateTableIfNotExists");
            }
        }

        /// <summary>
        /// Returns true only when INFORMATION_SCHEMA.Tables has no row for the name. A blank name
        /// or any error returns false. In that case CreateTableIfNotExists skips the create, while
        /// DeleteTableIfExists goes on to issue the DROP.
        /// </summary>
        private bool CheckTableNotExists(string tblName)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(tblName))
                {
                    int result;

                    using (var conn = new SqlCeConnection(connectionString))
                    {
                        conn.Open();
                        SqlCeCommand comm = conn.CreateCommand();
                        comm.CommandText = "SELECT Count(*) FROM INFORMATION_SCHEMA.Tables WHERE TABLE_NAME = @tableName";
                        // The name is compared as a value in a query, so it can be bound as a
                        // parameter here.
                        comm.Parameters.AddWithValue("@tableName", tblName);
                        // COUNT(*) always yields a single scalar: 0 when the table is absent, a
                        // positive count when it is present.
                        result = Convert.ToInt32(comm.ExecuteScalar());
                        conn.Close();

                        return result == 0;
                    }
                }
            }
            catch (Exception e)
            {
                WriteLogEntries(e, "PrivacyDBHelper => CheckTableNotExists");
            }

            return false;
        }

        /// <summary>
        /// Reports whether any PrivacyParameter row passes the before_atp filter, and returns false
        /// on any error, including a missing table. A row still holding the empty string that
        /// EnsurePrivacyDBEntries writes into before_atp does not pass the first test.
        /// </summary>
        public bool BeforeAtpUpdated()
        {
            try
            {
                using (var conn = new SqlCeConnection(connectionString))
                {
                    conn.Open();
                    DbCommand comm = conn.CreateCommand();
                    comm.CommandText = "SELECT COUNT(*) FROM [PrivacyParameter] WHERE [before_atp] != '' OR [before_atp] != NULL";
                    var result = Convert.ToInt32(comm.ExecuteScalar());
                    conn.Close();

                    // Example: three rows with a non-empty before_atp give a count of 3 and true;
                    // a table whose rows all hold '' gives 0 and false.
                    return result > 0;
                }
            }
            catch (Exception e)
            {
                WriteLogEntries(e, "PrivacyDBHelper => BeforeAtpUpdated");
                return false;
            }
        }

        /// <summary>
        /// Issues DROP TABLE only when CheckTableNotExists returns false, which means the table was
        /// found or the check itself failed. A blank name does nothing.
        /// </summary>
        private void DeleteTableIfExists(string tblName)
        {
            try
            {
                var query = string.Empty;
                if (!string.IsNullOrWhiteSpace(tblName))
                {
                    // The table name is appended as text because a DDL statement cannot take it as
                    // a parameter. The only caller, DeletePrivacyTables, passes just the five
                    // fixed names.
                    query = CheckTableNotExists(tblName) ? string.Empty : "DROP TABLE " + tblName;

                    if (!string.IsNullOrWhiteSpace(query))
                    {
                        using (var conn = new SqlCeConnection(connectionString))
                        {
                            conn.Open();
                            DbCommand comm = conn.CreateCommand();
                            comm.CommandText = query;
                            comm.ExecuteNonQuery();
                            conn.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The failure is logged and swallowed, so DeletePrivacyTables continues with the
                // next table.
                WriteLogEntries(e, "PrivacyDBHelper => DeleteTableIfExists");
            }
        }

        /// <summary>
        /// Copies the tree from InitializePrivacyParameters into the tables, one group at a time.
        /// For each group it writes the group, its direct settings, then its subgroups and their
        /// settings. Under every setting, its registry entries and tasks become PrivacyParameter
        /// rows linked through SettingsParamDetails. Each level runs the same three steps on one
        /// shared command: count matching rows, insert if there are none, then select the stored id
        /// to pass down. Each loop body has its own try/catch, so a failing item is logged and its
        /// siblings still run.
        /// </summary>
        public void EnsurePrivacyDBEntries()
        {
            try
            {
                // These ids carry state between levels. groupId feeds the settings and subgroups
                // of the current group, subgroupId feeds the subgroup's settings, and settingId
                // feeds the link rows under each setting.
                int groupId = 0;
                int subgroupId = 0;
                int settingId = 0;
                int parameterId = 0;

                // A null result is treated as an empty sequence by the loop below, so nothing is
                // written.
                var response = InitializePrivacyParameters();

                using (var conn = new SqlCeConnection(connectionString))
                {
                    if (conn != null)
                        conn.Open();

                    // One command on the single open connection serves every query below. Its
                    // parameter list is cleared before each level so that names such as @id and
                    // @title from an outer level do not linger.
                    var cmd = new SqlCeCommand();
                    cmd.Connection = conn;

                    foreach (var privacyGroup in response ?? Enumerable.Empty<PrivacyGroup>())
                    {
                        try
                        {
                            cmd?.Parameters?.Clear();
                            cmd.Parameters.AddWithValue("@id", privacyGroup.Id);
                            cmd.Parameters.AddWithValue("@title", privacyGroup.Title);
                            cmd.Parameters.AddWithValue("@helpKey", privacyGroup.HelpText ?? string.Empty);
                            cmd.Parameters.AddWithValue("@iconKey", privacyGroup.Icon ?? string.Empty);
                            cmd.Parameters.AddWithValue("@order", privacyGroup.Order);

                            // A group is recognised by its title, help and icon keys, not by id or
                            // order. Changing only display_order in the source tree therefore
                            // leaves the existing row as it is.
                            cmd.CommandText = "SELECT count(*) From [PrivacyGroup] where [title_key] = @title and [help_key] = @helpKey and [icon_key] = @iconKey";
                            if (Convert.ToInt32(cmd.ExecuteScalar()) < 1)
                            {
                                cmd.CommandText = "Insert into [PrivacyGroup]([id],[title_key],[help_key],[icon_key],[display_order]) values (@id,@title,@helpKey,@iconKey,@order)";
                                cmd.ExecuteNonQuery();
                            }

                            // Reads back the id from the matching row. On first insert this is the
                            // source group's Id; if the group was already present, it is the id
                            // that row was stored with earlier.
                            cmd.CommandText = "Select id from [PrivacyGroup] where [title_key] = @title and [help_key] = @helpKey and [icon_key] = @iconKey";
                            groupId = Convert.ToInt32(cmd.ExecuteScalar());

                            cmd.Parameters.Clear();

                            foreach (var privacySetting in privacyGroup.Settings ?? Enumerable.Empty<PrivacySetting>())
                            {
                                try
                                {
                                    cmd?.Parameters?.Clear();
                                    cmd.Parameters.AddWithValue("@id", privacySetting.Id);
                                    cmd.Parameters.AddWithValue("@groupId", groupId);
                                    // -1 marks that this setting hangs directly off a group rather
                                    // than a subgroup.
                                    cmd.Parameters.AddWithValue("@subgroupId", -1);
                                    cmd.Parameters.AddWithValue("@title", privacySetting.Title ?? string.Empty);
                                    cmd.Parameters.AddWithValue("@helpKey", privacySetting.HelpText ?? string.Empty);
                                    cmd.Parameters.AddWithValue("@order", privacySetting.Order);
                                    cmd.Parameters.AddWithValue("@restart", privacySetting.IsRestart);

                                    // A top-level setting is matched on title, help keys and its
                                    // parent group, so the same keys under a subgroup or another
                                    // group give a separate row.
                                    cmd.CommandText = "Select count(*) from [PrivacySetting] where [title_key] = @title and [help_key] = @helpKey and [group_id] = @groupId";
                                    if (Convert.ToInt32(cmd.ExecuteScalar()) < 1)
                                    {
                                        cmd.CommandText = "Insert into [PrivacySetting]([id],[group_id],[subgroup_id],[title_key],[help_key],[display_order],[restart_required]) values (@id,@groupId,@subgroupId,@title,@helpKey,@order,@restart)";
                                        cmd.ExecuteNonQuery();
                                    }

                                    cmd.CommandText = "Select id from [PrivacySetting] where [title_key] = @title and [help_key] = @helpKey and [group_id] = @groupId";
                                    // settingId now identifies this setting for every link row
                                    // written by the registry and task loops that follow.
                                    settingId = Convert.ToInt32(cmd.ExecuteScalar());

                                    cmd.Parameters.Clear();

                                    foreach (var registry in privacySetting.Registries ?? Enumerable.Empty<RegistryInfo>())
                                    {
                                        try
                                        {
                                            cmd?.Parameters?.Clear();
                                            cmd.Parameters.AddWithValue("@path", registry.Path ?? string.Empty);
                                            cmd.Parameters.AddWithValue("@rootKey", registry.RootKey.ToString() ?? string.Empty);
                                            cmd.Parameters.AddWithValue("@key", registry.Key ?? string.Empty);
                                            cmd.Parameters.AddWithValue("@keyType", registry.KeyType.ToString() ?? string.Empty);
                                            cmd.Parameters.AddWithValue("@default", "");

                                            // A registry parameter is shared across settings when
                                            // path, root key, key name and key type all match. Two
                                            // settings that touch the same value therefore point
                                            // at one PrivacyParameter row.
                                            cmd.CommandText = "Select count(*) from [PrivacyParameter] where [path] = @path and [root_key] = @rootKey and [key_name] = @key and [key_type] = @keyType";
                                            if (Convert.ToInt32(cmd.ExecuteScalar()) < 1)
                                            {
                                                cmd.CommandText = "Insert into [PrivacyParameter]([path],[root_Key],[key_name],[key_type],[before_atp]) values (@path,@rootKey,@key,@keyType,@default)";
                                                cmd.ExecuteNonQuery();
                                            }

                                            cmd.CommandText = "Select id from [PrivacyParameter] where [path] = @path and [root_key] = @rootKey and [key_name] = @key and [key_type] = @keyType";
                                            // The id comes from IDENTITY, so it has to be read
                                            // back here rather than known in advance.
                                            parameterId = Convert.ToInt32(cmd.ExecuteScalar());

                                            cmd.Parameters.Clear();

                                            cmd.Parameters.AddWithValue("@settingId", settingId);
                                            cmd.Parameters.AddWithValue("@parameterId", parameterId);
                                            // On and off values are turned into strings to fit the
                                            // NVARCHAR columns of the link table.
                                            cmd.Parameters.AddWithValue("@onvalue", Convert.ToString(registry.OnValue));
                                            cmd.Parameters.AddWithValue("@offvalue", Convert.ToString(registry.OffValue));

                                            // The link is matched on all four columns. If the on
                                            // or off value changes for the same setting and
                                            // parameter, a second link row is added beside the old
                                            // one rather than replacing it.
                                            cmd.CommandText = "Select count(*) from [SettingsParamDetails] where [setting_id]=@settingId and [parameter_Id]=@parameterId and [on_value] = @onvalue and [off_value] = @offvalue";
                                            if (Convert.ToInt32(cmd.ExecuteScalar()) < 1)
                                            {
                                                cmd.CommandText = "Insert into [SettingsParamDetails]([setting_id],[parameter_Id],[on_value],[off_value]) values (@settingId,@parameterId,@onvalue,@offvalue)";
                                                cmd.ExecuteNonQuery();
                                            }

                                            // Reset so the next entry does not start with this
                                            // entry's parameter id.
                                            parameterId = 0;
                                            cmd.Parameters.Clear();
                                        }

                                        catch (Exception e)
                                        {
                                            WriteLogEntries(e, "PrivacyDBHelper => EnsurePrivacyDBEntries - privacySetting.Registries loop");
                                        }
                                    }

                                    foreach (var task in privacySetting.Tasks ?? Enumerable.Empty<TaskInfo>())
                                    {
                                        try
                                        {
                                            cmd?.Parameters?.Clear();
                                            cmd.Parameters.AddWithValue("@path", task.Name ?? string.Empty);
                                            // Tasks share the PrivacyParameter table with registry
                                            // entries. The task name goes into path and
                                            // RootKeys.Task as text into root_key, with key name
                                            // and key type left empty.
                                            cmd.Parameters.AddWithValue("@rootKey", RootKeys.Task.ToString() ?? string.Empty);
                                            cmd.Parameters.AddWithValue("@key", string.Empty);
                                            cmd.Parameters.AddWithValue("@keyType", string.Empty);
                                            cmd.Parameters.AddWithValue("@default", "");

                                            // A task parameter is matched on path and root key
                                            // only, so tasks with the same name under different
                                            // settings reuse one row.
                                            cmd.CommandText = "Select Count(*) from [PrivacyParameter] where [path] =@path and [root_key] = @rootKey";
                                            if (Convert.ToInt32(cmd.ExecuteScalar()) < 1)
                                            {
                                                cmd.CommandText = "Insert into [PrivacyParameter]([path],[root_key],[key_name],[key_type],[before_atp]) values  (@path,@rootKey,@key,@keyType,@default)";
                                                cmd.ExecuteNonQuery();
                                            }

                                            cmd.CommandText = "Select id from [PrivacyParameter] where [path] =@path and [root_key] = @rootKey";
                                            parameterId = Convert.ToInt32(cmd.ExecuteScalar());

                                            cmd.Parameters.Clear();

                                            cmd.Parameters.AddWithValue("@settingId", settingId);
                                            cmd.Parameters.AddWithValue("@parameterId", parameterId);
                                            cmd.Parameters.AddWithValue("@onvalue", Convert.ToString(task.OnState));
                                            cmd.Parameters.AddWithValue("@offvalue", Convert.ToString(task.OffState));

                                            // Same four-column match as for registry links, so a
                                            // changed on or off state for an existing task link
                                            // adds a new row.
                                            cmd.CommandText = "Select Count(*) from [SettingsParamDetails] where [setting_id] = @settingId and [parameter_id] = @parameterId and [on_value] = @onvalue and [off_value] = @offValue";
                                            if (Convert.ToInt32(cmd.ExecuteScalar()) < 1)
                                            {
                                                cmd.CommandText = "Insert into [SettingsParamDetails]([setting_id],[parameter_id],[on_value],[off_value]) values (@settingId,@parameterId,@onvalue,@offvalue)";
                                                cmd.ExecuteNonQuery();
                                            }

                                            parameterId = 0;
                                            cmd.Parameters.Clear();
                                        }
                                        catch (Exception e)
                                        {
                                            WriteLogEntries(e, "PrivacyDBHelper => EnsurePrivacyDBEntries - privacySetting.Tasks loop");
                                        }
                                    }

                                }
                                catch (Exception e)
                                {
                                    WriteLogEntries(e, "PrivacyDBHelper => EnsurePrivacyDBEntries - group.Settings loop");
                                }
                            }

                            // Subgroups are handled after all of the group's direct settings, and
                            // groupId still holds the current group's id here.
                            foreach (var subgroup in privacyGroup.Subgroups ?? Enumerable.Empty<PrivacySubgroup>())
                            {
                                try
                                {
                                    cmd?.Parameters?.Clear();
                                    cmd.Parameters.AddWithValue("@id", subgroup.Id);
                                    cmd.Parameters.AddWithValue("@title", subgroup.Title ?? string.Empty);
                                    cmd.Parameters.AddWithValue("@helpKey", subgroup.HelpText ?? string.Empty);
                                    cmd.Parameters.AddWithValue("@iconKey", subgroup.Icon ?? string.Empty);
                                    cmd.Parameters.AddWithValue("@order", subgroup.Order);
                                    cmd.Parameters.AddWithValue("@groupId", groupId);

                                    // A subgroup is matched on its title and help keys within its
                                    // group, so the same keys under two different groups produce
                                    // two rows.
                                    cmd.CommandText = "Select count(*) from [PrivacySubgroup] where [title_key] = @title  and [help_key] = @helpKey and [group_id] = @groupId";
                                    if (Convert.ToInt32(cmd.ExecuteScalar()) < 1)
                                    {
                                        cmd.CommandText = "Insert into [PrivacySubgroup]([id],[title_key],[help_key],[icon_key],[display_order],[group_id]) values (@id,@title,@helpKey,@iconKey,@order,@groupId)";
                                        cmd.ExecuteNonQuery();
                                    }

                                    // As with groups, the stored id is read back and becomes the
                                    // parent for this subgroup's settings below.
                                    cmd.CommandText = "Select Id from [PrivacySubgroup] where [title_key] = @title  and [help_key] = @helpKey and [group_id] = @groupId";
                                    subgroupId = Convert.ToInt32(cmd.ExecuteScalar());

                                    cmd.Parameters.Clear();

                                    foreach (var privacySetting in subgroup.Settings ?? Enumerable.Empty<PrivacySetting>())
                                    {
                                        try
                                        {
                                            cmd?.Parameters?.Clear();
                                            cmd.Parameters.AddWithValue("@id", privacySetting.Id);
                                            cmd.Parameters.AddWithValue("@title", privacySetting.Title ?? string.Empty);
                                            // Settings inside a subgroup get -1 for group_id and
                                            // are tied to their parent through subgroup_id alone.
                                            cmd.Parameters.AddWithValue("@groupId", -1);
                                            cmd.Parameters.AddWithValue("@subgroupId", subgroupId);
                                            cmd.Parameters.AddWithValue("@helpKey", privacySetting.HelpText ?? string.Empty);
                                            cmd.Parameters.AddWithValue("@order", privacySetting.Order);
                                            cmd.Parameters.AddWithValue("@restart", privacySetting.IsRestart);

                                            // Matched within the subgroup, so a setting with the
                                            // same title and help keys placed directly under a
                                            // group is a separate row from this one.
                                            cmd.CommandText = "select count(*) from [PrivacySetting] where [title_key] = @title and [help_key] = @helpKey and [subgroup_id] = @subgroupId";
                                            if (Convert.ToInt32(cmd.ExecuteScalar()) < 1)
                                            {
                                                cmd.CommandText = "Insert into [PrivacySetting]([id],[group_id],[subgroup_id],[title_key],[help_key],[display_order],[restart_required])values (@id,@groupId,@subgroupId,@title,@helpKey,@order,@restart)";
                                                cmd.ExecuteNonQuery();
                                            }

                                            cmd.CommandText = "select id from [PrivacySetting] where [title_key] = @title and [help_key] = @helpKey and [subgroup_id] = @subgroupId";
                                            settingId = Convert.ToInt32(cmd.ExecuteScalar());

                                            cmd.Parameters.Clear();

                                            // Repeats the registry steps of a top-level setting,
                                            // now linking parameters to a setting that belongs to
                                            // a subgroup.
                                            foreach (var registry in privacySetting.Registries ?? Enumerable.Empty<RegistryInfo>())
                                            {
                                                try
                                                {
                                                    cmd?.Parameters?.Clear();
                                                    cmd.Parameters.AddWithValue("@path", registry.Path ?? string.Empty);
                                                    cmd.Parameters.AddWithValue("@rootKey", registry.RootKey.ToString() ?? string.Empty);
                                                    cmd.Parameters.AddWithValue("@key", registry.Key ?? string.Empty);
                                                    cmd.Parameters.AddWithValue("@keyType", registry.KeyType.ToString() ?? string.Empty);
                                                    cmd.Parameters.AddWithValue("@default", "");

                                                    cmd.CommandText = "Select count(*) from [PrivacyParameter] where [path] = @path and [root_key] = @rootKey and [key_name] = @key and [key_type] = @keyType";
                                                    if (Convert.ToInt32(cmd.ExecuteScalar()) < 1)
                                                    {
                                                        cmd.CommandText = "Insert into [PrivacyParameter]([path],[root_Key],[key_name],[key_type],[before_atp]) values (@path,@rootKey,@key,@keyType,@default)";
                                                        cmd.ExecuteNonQuery();
                                                    }

                                                    cmd.CommandText = "Select id from [PrivacyParameter] where [path] = @path and [root_key] = @rootKey and [key_name] = @key and [key_type] = @keyType";
                                                    parameterId = Convert.ToInt32(cmd.ExecuteScalar());

                                                    cmd.Parameters.Clear();

                                                    cmd.Parameters.AddWithValue("@settingId", settingId);
                                                    cmd.Parameters.AddWithValue("@parameterId", parameterId);
                                                    cmd.Parameters.AddWithValue("@onvalue", Convert.ToString(registry.OnValue));
                                                    cmd.Parameters.AddWithValue("@offvalue", Convert.ToString(registry.OffValue));

                                                    cmd.CommandText = "Select count(*) from [SettingsParamDetails] where [setting_id]=@settingId and [parameter_Id]=@parameterId and [on_value] = @onvalue and [off_value] = @offvalue";
                                                    if (Convert.ToInt32(cmd.ExecuteScalar()) < 1)
                                                    {
                                                        cmd.CommandText = "Insert into [SettingsParamDetails]([setting_id],[parameter_Id],[on_value],[off_value]) values (@settingId,@parameterId,@onvalue,@offvalue)";
                                                        cmd.ExecuteNonQuery();
                                                    }

                                                    parameterId = 0;
                                                    cmd.Parameters.Clear();
                                                }
                                                catch (Exception e)
                                                {
                                                    WriteLogEntries(e, "PrivacyDBHelper => EnsurePrivacyDBEntries - setting.Registries loop");
                                                }
                                            }

                                            // Repeats the task steps of a top-level setting: the
                                            // task name and the RootKeys.Task text identify the
                                            // shared parameter row.
                                            foreach (var task in privacySetting.Tasks ?? Enumerable.Empty<TaskInfo>())
                                            {
                                                try
                                                {
                                                    cmd?.Parameters?.Clear();
                                                    cmd.Parameters.AddWithValue("@path", task.Name ?? string.Empty);
                                                    cmd.Parameters.AddWithValue("@rootKey", RootKeys.Task.ToString() ?? string.Empty);
                                                    cmd.Parameters.AddWithValue("@key", string.Empty);
                                                    cmd.Parameters.AddWithValue("@keyType", string.Empty);
                                                    cmd.Parameters.AddWithValue("@default", "");

                                                    cmd.CommandText = "Select Count(*) from [PrivacyParameter] where [path] =@path and [root_key] = @rootKey";
                                                    if (Convert.ToInt32(cmd.ExecuteScalar()) < 1)
                                                    {
                                                        cmd.CommandText = "Insert into [PrivacyParameter]([path],[root_key],[key_name],[key_type],[before_atp]) values  (@path,@rootKey,@key,@keyType,@default)";
                                                        cmd.ExecuteNonQuery();
                                                    }

                                                    cmd.CommandText = "Select id from [PrivacyParameter] where [path] =@path and [root_key] = @rootKey";
                                                    parameterId = Convert.ToInt32(cmd.ExecuteScalar());

                                                    cmd.Parameters.Clear();

                                                    cmd.Parameters.AddWithValue("@settingId", settingId);
                                                    cmd.Parameters.AddWithValue("@parameterId", parameterId);
                                                    cmd.Parameters.AddWithValue("@onvalue", Convert.ToString(task.OnState));
                                                    cmd.Parameters.AddWithValue("@offvalue", Convert.ToString(task.OffState));

                                                    cmd.CommandText = "Select Count(*) from [SettingsParamDetails] where [setting_id] = @settingId and [parameter_id] = @parameterId and [on_value] = @onvalue and [off_value] = @offValue";
                                                    if (Convert.ToInt32(cmd.ExecuteScalar()) < 1)
                                                    {
                                                        cmd.CommandText = "Insert into [SettingsParamDetails]([setting_id],[parameter_id],[on_value],[off_value]) values (@settingId,@parameterId,@onvalue,@offvalue)";
                                                        cmd.ExecuteNonQuery();
                                                    }

                                                    // Reset so the next task or registry entry starts
                                                    // without this entry's parameter id.
                                                    parameterId = 0;
                                                    cmd.Parameters.Clear();
                                                }
                                                catch (Exception e)
                                                {
                                                    WriteLogEntries(e, "PrivacyDBHelper => EnsurePrivacyDBEntries - setting.Tasks loop");
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            WriteLogEntries(e, "PrivacyDBHelper => EnsurePrivacyDBEntries - subgroup.Settings loop");
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    WriteLogEntries(e, "PrivacyDBHelper => EnsurePrivacyDBEntries - subgroup in group.Subgroups loop");
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            WriteLogEntries(e, "PrivacyDBHelper => EnsurePrivacyDBEntries - privacyGroup loop");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Reached only by failures outside the per-item loops, such as
                // InitializePrivacyParameters throwing or the connection failing to open. The
                // whole pass is then abandoned after logging.
                WriteLogEntries(e, "PrivacyDBHelper => EnsurePrivacyDBEntries");
            }
        }
    }
}
