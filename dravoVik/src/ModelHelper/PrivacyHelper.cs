using Priroto.TrackOFF.Helper;
using Priroto.TrackOFF.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management;

namespace dravoVik.ModelHelper
{
    public class PrivacyHelper
    {

        // Checks settings from list and checks if settings are applied
        public void GetSettingsActiveState(ObservableCollection<PrivacyGroup> groups, bool isRecommendedOnly = false, bool updateIniCheckedValue = false, List<PrivacySetting> changedSetting = null)
        {
            try
            {
                // A null groups collection, or null Settings or Subgroups lists, are treated as
                // empty and the method does nothing for them. The nested try blocks keep one
                // failing group, subgroup or setting from stopping the rest.
                foreach (PrivacyGroup group in groups ?? Enumerable.Empty<PrivacyGroup>())
                {
                    try
                    {
                        // With isRecommendedOnly, only the group whose Id is 1 is examined. Every
                        // other group keeps its current IsChecked values.
                        if (isRecommendedOnly && group.Id != (int)PrivacyGroupBase.PrivacyGroupEnums.RecommendationSettings)  // If it`s only recommended and it is not in recommended group, continue...
                            continue;
                        foreach (PrivacySetting setting in group.Settings ?? Enumerable.Empty<PrivacySetting>())
                        {
                            try
                            {
                                // Both results start true, so a null Registries or Tasks list does
                                // not prevent the setting from being marked active. A setting with
                                // neither list is always marked active.
                                bool registryResult = true;
                                bool taskResult = true;

                                if (setting.Registries != null)
                                {
                                    List<RegistryInfo> newRegistryList = new List<RegistryInfo>();
                                    foreach (RegistryInfo item in setting.Registries)  // Cloning registry list and than setting values OnValue, because using setting.Registries would make it change the setting.
                                        newRegistryList.Add(new RegistryInfo { RootKey = item.RootKey, Path = item.Path, Key = item.Key, KeyType = item.KeyType });

                                    PrivacyRegistryHelper registryHelper = new PrivacyRegistryHelper();
                                    registryHelper.ReadRegistryValues(newRegistryList);  // newRegistryList values are changed in ReadRegistryValues
                                    // The comparison is positional; the clone keeps the same order
                                    // and count as setting.Registries. An empty Registries list
                                    // compares equal to its empty clone and yields true.
                                    registryResult = setting.Registries.Select(r => r.OnValue).SequenceEqual(newRegistryList.Select(r => r.Default));  // We want to make sure all registry values are same as OnValues                               
                                }
                                if (setting.Tasks != null)
                                {
                                    List<TaskInfo> newTaskList = new List<TaskInfo>();
                                    foreach (TaskInfo item in setting.Tasks) // Cloning task list and than setting OnState, because using setting.Tasks would make it change the setting.
                                        newTaskList.Add(new TaskInfo { Name = item.Name });
                                    TaskSchedulerHelper taskHelper = new TaskSchedulerHelper();
                                    taskHelper.ReadTaskStates(newTaskList); // newTaskList values are changed in ReadTaskStates
                                    // Task states are compared the same positional way against the
                                    // Default values that ReadTaskStates filled in. An empty Tasks
                                    // list yields true.
                                    taskResult = setting.Tasks.Select(t => t.OnState).SequenceEqual(newTaskList.Select(t => t.Default)); // We want to make sure all task states are same as OnStates
                                }

                                setting.IsChecked = registryResult && taskResult; // Result of all registries and tasks with same Name.
                            }
                            catch (Exception ex)
                            {
                                // A failure in one setting is logged and the loop continues. That
                                // setting's IsChecked keeps whatever value it had before.
                                Helper.WriteLogEntries(ex, "PrivacyHelper => GetSettingsActiveState - group in groups - setting in group.Settings loop");
                            }
                        }
                        foreach (PrivacySubgroup subgroup in group.Subgroups ?? Enumerable.Empty<PrivacySubgroup>())
                        {
                            try
                            {
                                foreach (PrivacySetting setting in subgroup.Settings ?? Enumerable.Empty<PrivacySetting>())
                                {
                                    try
                                    {
                                        bool registryResult = true;
                                        bool taskResult = true;

                                        if (setting.Registries != null)
                                        {
                                            List<RegistryInfo> newRegistryList = new List<RegistryInfo>();
                                            // Only the identifying fields are copied, so
                                            // ReadRegistryValues writes the current values into
                                            // Default on the copies. The OnValue and Default of
                                            // the stored setting are left untouched.
                                            foreach (RegistryInfo item in setting.Registries)  // Cloning registry list and than setting values OnValue, because using setting.Registries would make it change the setting.
                                                newRegistryList.Add(new RegistryInfo { RootKey = item.RootKey, Path = item.Path, Key = item.Key, KeyType = item.KeyType });

                                            PrivacyRegistryHelper registryHelper = new PrivacyRegistryHelper();
                                            registryHelper.ReadRegistryValues(newRegistryList);  // newRegistryList values are changed in ReadRegistryValues
                                            // SequenceEqual compares by position, so the read-back
                                            // list must keep the order of setting.Registries. The
                                            // clone loop adds items in that order. For example,
                                            // OnValues [1, 0] read back as [0, 1] gives false. Two
                                            // empty lists compare equal, so a setting with an
                                            // empty Registries list counts as matching.
                                            registryResult = setting.Registries.Select(r => r.OnValue).SequenceEqual(newRegistryList.Select(r => r.Default));  // We want to make sure all registry values are same as OnValues                               
                                        }
                                        if (setting.Tasks != null)
                                        {
                                            List<TaskInfo> newTaskList = new List<TaskInfo>();
                                            foreach (TaskInfo item in setting.Tasks) // Cloning task list and than setting OnState, because using setting.Tasks would make it change the setting.
                                                newTaskList.Add(new TaskInfo { Name = item.Name });
                                            TaskSchedulerHelper taskHelper = new TaskSchedulerHelper();
                                            taskHelper.ReadTaskStates(newTaskList); // newTaskList values are changed in ReadTaskStates
                                            taskResult = setting.Tasks.Select(t => t.OnState).SequenceEqual(newTaskList.Select(t => t.Default)); // We want to make sure all task states are same as OnStates
                                        }

                                        // A setting is recomputed only when no filter list is
                                        // given or its Id is in changedSetting; otherwise
                                        // IsChecked and IsCheckedOriginal keep their previous
                                        // values. This filter applies only to subgroup settings.
                                        // Settings directly in a group are always recomputed.
                                        if (changedSetting == null || (changedSetting != null && changedSetting.Any(x => x.Id == setting.Id)))
                                        {
                                            setting.IsChecked = registryResult && taskResult; // Result of all registries and tasks with same Name.
                                            // IsCheckedOriginal is copied only for subgroup
                                            // settings. It takes the value just computed, so it
                                            // holds the state that was read, not the user's
                                            // choice.
                                            if (updateIniCheckedValue)
                                                setting.IsCheckedOriginal = setting.IsChecked;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteLogEntries(ex, "PrivacyHelper => GetSettingsActiveState - group in groups - subgroup in group.Subgroups - setting in subgroup.Settings loop");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteLogEntries(ex, "PrivacyHelper => GetSettingsActiveState - group in groups - subgroup in group.Subgroups loop");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "PrivacyHelper => GetSettingsActiveState - group in groups loop");
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "PrivacyHelper => GetSettingsActiveState");
            }
        }

        // Checks timer settings from list and checks if settings are applied
        public void GetTimerActiveStates(ObservableCollection<PrivacyGroup> groups)
        {
            try
            {
                foreach (PrivacyGroup group in groups ?? Enumerable.Empty<PrivacyGroup>())
                {
                    try
                    {
                        foreach (PrivacySetting setting in group.Settings ?? Enumerable.Empty<PrivacySetting>())
                        {
                            try
                            {
                                bool registryResult = true;
                                bool taskResult = true;

                                if (setting.Registries != null)
                                {
                                    List<RegistryInfo> newRegistryList = new List<RegistryInfo>();
                                    foreach (RegistryInfo item in setting.Registries)  // Cloning registry list and than setting values OnValue, because using setting.Registries would make it change the setting.
                                        newRegistryList.Add(new RegistryInfo { RootKey = item.RootKey, Path = item.Path, Key = item.Key, KeyType = item.KeyType });

                                    PrivacyRegistryHelper registryHelper = new PrivacyRegistryHelper();
                                    registryHelper.ReadRegistryValues(newRegistryList);  // newRegistryList values are changed in ReadRegistryValues
                                    registryResult = setting.Registries.Select(r => r.OnValue).SequenceEqual(newRegistryList.Select(r => r.Default));  // We want to make sure all registry values are same as OnValues                               
                                }
                                if (setting.Tasks != null)
                                {
                                    List<TaskInfo> newTaskList = new List<TaskInfo>();
                                    foreach (TaskInfo item in setting.Tasks) // Cloning task list and than setting OnState, because using setting.Tasks would make it change the setting.
                                        newTaskList.Add(new TaskInfo { Name = item.Name });
                                    TaskSchedulerHelper taskHelper = new TaskSchedulerHelper();
                                    taskHelper.ReadTaskStates(newTaskList); // newTaskList values are changed in ReadTaskStates
                                    taskResult = setting.Tasks.Select(t => t.OnState).SequenceEqual(newTaskList.Select(t => t.Default)); // We want to make sure all task states are same as OnStates
                                }

                                // A failure while reading leaves IsCheckedTimer unchanged for this
                                // setting, because the assignment is never reached.
                                setting.IsCheckedTimer = registryResult && taskResult; // Result of all registries and tasks with same Name.
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteLogEntries(ex, "PrivacyHelper => GetTimerActiveStates - group in groups - setting in group.Settings loop");
                            }
                        }
                        foreach (PrivacySubgroup subgroup in group.Subgroups ?? Enumerable.Empty<PrivacySubgroup>())
                        {
                            try
                            {
                                foreach (PrivacySetting setting in subgroup.Settings ?? Enumerable.Empty<PrivacySetting>())
                                {
                                    try
                                    {
                                        bool registryResult = true;
                                        bool taskResult = true;

                                        if (setting.Registries != null)
                                        {
                                            List<RegistryInfo> newRegistryList = new List<RegistryInfo>();
                                            foreach (RegistryInfo item in setting.Registries)  // Cloning registry list and than setting values OnValue, because using setting.Registries would make it change the setting.
                                                newRegistryList.Add(new RegistryInfo { RootKey = item.RootKey, Path = item.Path, Key = item.Key, KeyType = item.KeyType });

                                            PrivacyRegistryHelper registryHelper = new PrivacyRegistryHelper();
                                            registryHelper.ReadRegistryValues(newRegistryList);  // newRegistryList values are changed in ReadRegistryValues
                                            registryResult = setting.Registries.Select(r => r.OnValue).SequenceEqual(newRegistryList.Select(r => r.Default));  // We want to make sure all registry values are same as OnValues                               
                                        }
                                        if (setting.Tasks != null)
                                        {
                                            List<TaskInfo> newTaskList = new List<TaskInfo>();
                                            foreach (TaskInfo item in setting.Tasks) // Cloning task list and than setting OnState, because using setting.Tasks would make it change the setting.
                                                newTaskList.Add(new TaskInfo { Name = item.Name });
                                            TaskSchedulerHelper taskHelper = new TaskSchedulerHelper();
                                            taskHelper.ReadTaskStates(newTaskList); // newTaskList values are changed in ReadTaskStates
                                            taskResult = setting.Tasks.Select(t => t.OnState).SequenceEqual(newTaskList.Select(t => t.Default)); // We want to make sure all task states are same as OnStates
                                        }

                                        setting.IsCheckedTimer = registryResult && taskResult; // Result of all registries and tasks with same Name.
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteLogEntries(ex, "PrivacyHelper => GetTimerActiveStates - group in groups - subgroup in group.Subgroups - setting in subgroup.Settings loop");

                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteLogEntries(ex, "PrivacyHelper => GetTimerActiveStates - group in groups - subgroup in group.Subgroups loop");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "PrivacyHelper => GetTimerActiveStates - group in groups loop");
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "PrivacyHelper => GetTimerActiveStates");
            }
        }

        // Forcing computer restart
        public void RestartComputer()
        {
            try
            {
                ManagementClass mgmtClass = new ManagementClass("Win32_OperatingSystem");
                mgmtClass.Get();
                // Privileges must be enabled on the connection scope before the method is invoked,
                // because Win32Shutdown needs the shutdown privilege.
                mgmtClass.Scope.Options.EnablePrivileges = true;
                ManagementBaseObject inParams = mgmtClass.GetMethodParameters("Win32Shutdown");
                // Flags 6 combines reboot (2) and force (4), so running applications are closed
                // without prompting.
                inParams["Flags"] = "6";
                inParams["Reserved"] = "0";
                // The method is invoked on every Win32_OperatingSystem instance returned; the same
                // inParams object is reused for each call.
                foreach (ManagementObject manObj in mgmtClass.GetInstances())
                {
                    manObj.InvokeMethod("Win32Shutdown", inParams, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "PrivacyHelper => RestartComputer");
            }

        }  // RestartComputer
    }
}
