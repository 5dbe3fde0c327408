/*
 * Builds the whole catalogue of privacy settings in memory as a tree: six PrivacyGroup objects
 * hold PrivacySubgroup objects, and those hold PrivacySetting objects. Each setting carries either
 * RegistryInfo entries or TaskInfo entries. A RegistryInfo entry gives a root key, a path, a value
 * name, a value type, an on value and an optional off value. A TaskInfo entry names a scheduled
 * task and gives a TaskState for the on side and for the off side. Before the tree is built, the
 * four task lists are pruned against the local Task Scheduler, and a setting whose list ends up
 * empty gets null Tasks. Ids come from running counters that never reset, Order values restart
 * under each parent, and any exception is logged and produces an empty collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32.TaskScheduler;
using Priroto.TrackOFF.Model;
using velraren.SDK.Model;

namespace Priroto.TrackOFF.Helper
{
    public partial class PrivacyDBHelper
    {
        /// <summary>
        /// Builds and returns a brand-new ObservableCollection on every call. The method reads no
        /// fields, so nothing is cached or carried between calls, and each caller gets its own
        /// objects. The work runs in three stages inside one try block. First the task lists are
        /// declared. Next they are pruned against the installed scheduled tasks. Last the literal
        /// group tree is built, and its counters number every item in source order. On success the
        /// tree always has 6 groups, 19 subgroups and 68 settings, whatever tasks are installed.
        /// Pruning only changes what a setting's Tasks property holds, never whether the setting
        /// exists.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<PrivacyGroup> InitializePrivacyParameters()
        {
            // Everything runs inside this single try, including the Task Scheduler lookups and the
            // big initializer. A failure in any one lookup or object initializer therefore throws
            // away the whole catalogue instead of returning part of a tree, and the catch at the
            // end hands back an empty collection. The tree is assigned to privacyParameters as one
            // expression, and return happens only after it finishes, so half-built groups never
            // reach the caller.
            try
            {
                // Candidate Office scheduled tasks, listed by bare task name rather than by folder
                // path. Every entry stores OnState as TaskState.Disabled and OffState as
                // TaskState.Ready, the same pairing used by every TaskInfo in this method. Six
                // names are listed here. After pruning, the list can hold anywhere from zero to
                // six of them, and it is then handed to the DisableOfficeTelemetryScheduledTasks
                // setting, which gets Id 29. If all six are missing, that setting still exists but
                // its Tasks is null.
                List<TaskInfo> officeTasks = new List<TaskInfo>
                                                 {
                                                     new TaskInfo
                                                         {
                                                             // These names must match task names as the scheduler
                                                             // reports them, because pruning looks each one up
                                                             // with FindTask by name alone. A name that matches
                                                             // no installed task is simply removed from the list.
                                                             // Listing the numbered and unnumbered variants side
                                                             // by side therefore does no harm on machines that
                                                             // have only some of them: the absent ones drop out
                                                             // before any setting sees the list.
                                                             Name = "OfficeTelemetryAgentFallBack2016",
                                                             OnState = TaskState.Disabled,
                                                             OffState = TaskState.Ready
                                                         },
                                                     new TaskInfo
                                                         {
                                                             Name = "OfficeTelemetryAgentLogOn2016",
                                                             OnState = TaskState.Disabled,
                                                             OffState = TaskState.Ready
                                                         },
                                                     new TaskInfo
                                                         {
                                                             Name = "OfficeTelemetryAgentFallBack2015",
                                                             OnState = TaskState.Disabled,
                                                             OffState = TaskState.Ready
                                                         },
                                                     new TaskInfo
                                                         {
                                                             Name = "OfficeTelemetryAgentLogOn2015",
                                                             OnState = TaskState.Disabled,
                                                             OffState = TaskState.Ready
                                                         },
                                                     new TaskInfo
                                                         {
                                                             Name = "OfficeTelemetryAgentFallBack",
                                                             OnState = TaskState.Disabled,
                                                             OffState = TaskState.Ready
                                                         },
                                                     new TaskInfo
                                                         {
                                                             Name = "OfficeTelemetryAgentLogOn",
                                                             OnState = TaskState.Disabled,
                                                             OffState = TaskState.Ready
                                                         }
                                                 };

                // Three task names for the DisableConsumerExperienceImprovementProgram setting, Id
                // 49, in the MyPrivacy group. These TaskInfo objects are separate instances from
                // the ones with the same names in networkTasks. Setting a property on an entry
                // here does not affect the matching entry there, and pruning one list never
                // removes anything from the other.
                List<TaskInfo> sysTasks = new List<TaskInfo>
                                              {
                                                  new TaskInfo
                                                      {
                                                          // Task names may contain spaces, as this one does.
                                                          // The string is passed to FindTask exactly as
                                                          // written, so its spelling and spacing must match
                                                          // the installed task's name for the entry to survive
                                                          // pruning. A typo here does not cause an error: the
                                                          // lookup returns null, the entry is silently
                                                          // removed, and the setting may end up with null
                                                          // Tasks.
                                                          Name = "Microsoft Compatibility Appraiser",
                                                          OnState = TaskState.Disabled,
                                                          OffState = TaskState.Ready
                                                      },
                                                  new TaskInfo
                                                      {
                                                          Name = "ProgramDataUpdater",
                                                          OnState = TaskState.Disabled,
                                                          OffState = TaskState.Ready
                                                      },
                                                  new TaskInfo
                                                      {
                                                          Name = "Consolidator",
                                                          OnState = TaskState.Disabled,
                                                          OffState = TaskState.Ready
                                                      }
                                              };
                // A one-entry list that feeds the DontSendAdditionalSystemInformation setting, Id
                // 50. If this task is not installed, RemoveAll empties the list, Any() returns
                // false, and that setting gets null Tasks. It is still created with its Id and
                // Order, so the numbering of the settings after it is unchanged.
                List<TaskInfo> usbTasks = new List<TaskInfo>
                                              {
                                                  new TaskInfo
                                                      {
                                                          // Uses the same Disabled-on, Ready-off pairing as
                                                          // every other TaskInfo in this method. networkTasks
                                                          // lists this name again as a separate object, so
                                                          // this task is looked up once for each of the two
                                                          // lists.
                                                          Name = "UsbCeip",
                                                          OnState = TaskState.Disabled,
                                                          OffState = TaskState.Ready
                                                      }
                                              };
                // Holds the three sysTasks names plus the usbTasks name, as four fresh TaskInfo
                // objects. It feeds OptOutOfTheCustomer, setting 2 in the Recommended group.
                // Because it is a separate list, it is pruned and attached on its own. Example: on
                // a machine where only UsbCeip is installed, networkTasks keeps one entry,
                // sysTasks keeps none and usbTasks keeps one. Settings 2 and 50 then get one-entry
                // lists, and setting 49 gets null.
                List<TaskInfo> networkTasks = new List<TaskInfo>
                                                  {
                                                      new TaskInfo
                                                          {
                                                              // Repeats the first sysTasks name. Each list is
                                                              // pruned by its own FindTask call for this name, so
                                                              // the name is checked twice per call to this method.
                                                              // The two lists decide independently whether to keep
                                                              // this entry.
                                                              Name = "Microsoft Compatibility Appraiser",
                                                              OnState = TaskState.Disabled,
                                                              OffState = TaskState.Ready
                                                          },
                                                      new TaskInfo
                                                          {
                                                              Name = "ProgramDataUpdater",
                                                              OnState = TaskState.Disabled,
                                                              OffState = TaskState.Ready
                                                          },
                                                      new TaskInfo
                                                          {
                                                              Name = "Consolidator",
                                                              OnState = TaskState.Disabled,
                                                              OffState = TaskState.Ready
                                                          },
                                                      new TaskInfo
                                                          {
                                                              Name = "UsbCeip",
                                                              OnState = TaskState.Disabled,
                                                              OffState = TaskState.Ready
                                                          }
                                                  };
                // Pruning stage: each of the four lists is filtered against the tasks currently
                // registered with Task Scheduler. This must happen before the tree is built,
                // because the tree's initializers call Any() on each list to choose between
                // passing the list and passing null. Building the tree first would capture the
                // unpruned lists, with all their names.
                if (officeTasks != null)
                {
                    // RemoveAll deletes each entry for which the predicate returns true, meaning
                    // the lookup found nothing, and keeps the rest in their original order.
                    // Example: if only OfficeTelemetryAgentLogOn2016 and
                    // OfficeTelemetryAgentFallBack2016 are installed, the predicate returns true
                    // for the other four names. officeTasks then shrinks from six entries to two,
                    // with FallBack2016 still first and LogOn2016 second.
                    officeTasks.RemoveAll(t =>
                    {
                        // FindTask, with its second argument true, searches every task folder
                        // through the shared TaskService.Instance and returns null when no task of
                        // that name exists. The task object it returns is only compared with null
                        // and then thrown away. If the call throws, for example when the scheduler
                        // cannot be reached, the exception passes out of RemoveAll, the try is
                        // abandoned, and the catch returns an empty catalogue.
                        return TaskService.Instance.FindTask(t.Name, true) == null;
                    });
                }

                // Prunes the three sysTasks names the same way. The result decides whether setting
                // 49 receives this list or null.
                if (sysTasks != null)
                {
                    // Each of the three names costs one scheduler lookup. All three names also
                    // appear in networkTasks, so they are looked up twice per call to this method.
                    sysTasks.RemoveAll(t =>
                    {
                        // A null result removes the entry. For example, if ProgramDataUpdater
                        // exists and the other two do not, sysTasks ends with just that one entry,
                        // and setting 49 gets a one-element list.
                        return TaskService.Instance.FindTask(t.Name, true) == null;
                    });
                }

                // Prunes the single-entry USB list. Afterwards it holds either zero or one
                // element, and that decides whether setting 50's Tasks is a one-element list or
                // null.
                if (usbTasks != null)
                {
                    // With only one candidate, this predicate runs once. If it returns true, the
                    // list becomes empty, Any() returns false in the tree below, and setting 50
                    // gets null Tasks.
                    usbTasks.RemoveAll(t =>
                    {
                        // The predicate does nothing but the lookup and the null test. The four
                        // pruning blocks share no state, so their order relative to one another
                        // does not affect any list's contents. The only ordering that matters is
                        // that all of them run before the tree is built.
                        return TaskService.Instance.FindTask(t.Name, true) == null;
                    });
                }

                // networkTasks is pruned last, and all four of its names are looked up again
                // instead of reusing the results for sysTasks and usbTasks. A task added or
                // removed between these lookups could therefore make the lists disagree.
                if (networkTasks != null)
                {
                    // Example: if all four tasks exist, networkTasks keeps four entries and
                    // setting 2 receives the whole list. If none exist, setting 2 gets null Tasks
                    // but keeps Id 2 and Order 2.
                    networkTasks.RemoveAll(t =>
                    {
                        // The same null test as the other three blocks. An entry is kept exactly
                        // when the scheduler finds a task with that name in some folder.
                        return TaskService.Instance.FindTask(t.Name, true) == null;
                    });
                }

                // Running counter for group Ids. Each group pre-increments it, so the six groups
                // get Ids 1 to 6 in source order: Recommended 1, OperatingSystem 2, Network 3,
                // MyPrivacy 4, InternetExplorer 5, Apps 6. Moving a group block changes its Id,
                // and the Id of every group it passes over.
                int privacyGroupIndex = 0;
                // Subgroup Id counter. It is shared across all groups and never reset, so subgroup
                // Ids run from 1 to 19 through the whole tree. For example, Network's first
                // subgroup gets Id 9, because Recommended used Ids 1 to 3 and OperatingSystem used
                // 4 to 8. Inserting a subgroup shifts the Ids of every subgroup after it.
                int privacySubgroupIndex = 0;
                // Setting Id counter, also never reset, which numbers the settings 1 to 68 in
                // source order. Ids come from position alone. Inserting a setting anywhere
                // therefore raises the Id of every later setting by one, and removing one lowers
                // them. Settings with duplicate content, such as 8 and 30, still get different
                // Ids.
                int privacySettingIndex = 0;
                // Group Order counter. It is only ever pre-incremented, never reset, so each
                // group's Order equals its Id, from 1 to 6.
                int privacyOrder = 0;
                // Setting Order counter, local to each subgroup. The first setting of a subgroup
                // resets it with "= 1", and later settings pre-increment it. The one exception is
                // setting 1, which pre-increments from the starting 0 and also ends up with 1.
                // Within a subgroup, Orders run 1, 2, 3 and so on; for example, the ten
                // DataSharingWithMicrosoft settings take Orders 1 to 10.
                int privacySettingOrder = 0;
                // Subgroup Order counter, made local to each group by the same reset pattern as
                // privacySettingOrder. For example, OperatingSystem's five subgroups take Orders 1
                // to 5, while their Ids run from 4 to 8.
                int privacySubgroupOrder = 0;


                // One collection-initializer expression builds the whole tree. C# evaluates nested
                // object and collection initializers strictly in source order, so the ++ counters
                // number the items from top to bottom and each item is added right after it is
                // built. The textual position of a block therefore decides its Id and Order as
                // well as where it appears. Moving a block of code renumbers it and everything it
                // passes.
                System.Collections.ObjectModel.ObservableCollection<PrivacyGroup> privacyParameters = new System.Collections.ObjectModel.ObservableCollection<PrivacyGroup>
                {
                    #region Recommended

                    new PrivacyGroup
                    {
                        // The Recommended group gets Id 1 and Order 1. Its three subgroups are the
                        // only subgroups in the tree that set HelpText and Icon. The subgroups of
                        // the other five groups set neither, so those properties keep whatever
                        // defaults the PrivacySubgroup type gives them.
                        Id = ++privacyGroupIndex,
                        Order = ++privacyOrder,
                        Title = "sysprivacy_group_Recommended",
                        Icon = "../velrarenImages/velraren-logo.png",
                        Subgroups = new System.Collections.ObjectModel.ObservableCollection<PrivacySubgroup>
                        {
                            #region Recommended =>KeepMePrivateFromMyOperatingSystem

                            new PrivacySubgroup
                            {
                                // Order here starts from privacySubgroupOrder at 0, so this first
                                // subgroup gets 1. Later groups reset it with "= 1" instead.
                                Id = ++privacySubgroupIndex,
                                Order = ++privacySubgroupOrder,
                                Title = "sysprivacy_subgroup_KeepMePrivateFromMy",
                                HelpText = "sysprivacy_subgroup_StopsMyOperatingSystemFrom_hover",
                                Icon = "velrarenImages/icon-system.png",
                                Settings = new System.Collections.ObjectModel.ObservableCollection<PrivacySetting>
                                    {
                                        #region Recommended => KeepMePrivateFromMyOperatingSystem =>   DisableTelemetryAndDataCollection

                                        new PrivacySetting
                                        {
                                            // Setting 1, Order 1. Its Order comes from
                                            // pre-incrementing privacySettingOrder from 0, not
                                            // from the usual "= 1" reset. It carries seven
                                            // registry entries. The first four reappear, in the
                                            // same order, in DisableApplicationTelemetry (setting
                                            // 26). The two service Start entries reappear in
                                            // DisableTelemetryServices (setting 25), and the last
                                            // entry reappears in DontSubmitDataSamples (setting
                                            // 13). Those settings therefore target some of the
                                            // same registry values as this one.
                                            Id= ++privacySettingIndex,
                                            Order= ++privacySettingOrder,
                                            Title = "sysprivacy_setting_DisableTelemetryAndDataCollection",
                                            HelpText = "sysprivacy_setting_StopsWindowsFromSendingData_hover",
                                            Registries = new List<RegistryInfo>
                                                             {
                                                                 new RegistryInfo
                                                                     {
                                                                         // Each entry gives RootKey, Path, Key (the value
                                                                         // name), KeyType and the on value; this one also
                                                                         // gives an off value. Entries without OffValue leave
                                                                         // that property at whatever initial value
                                                                         // RegistryInfo gives it, because an object
                                                                         // initializer only assigns the members it names. The
                                                                         // value name AllowTelemetry appears again two
                                                                         // entries below under
                                                                         // SOFTWARE\Policies\Microsoft\Windows\DataCollection,
                                                                         // with on value 0 instead of 1. Being at different
                                                                         // paths, they are separate registry values.
                                                                         RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                         Path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\DataCollection",
                                                                         Key = "AllowTelemetry",
                                                                         KeyType = KeyTypes.REG_DWORD,
                                                                         OnValue = 1,
                                                                         OffValue = 3
                                                                     },
                                                                 new RegistryInfo
                                                                     {
                                                                         RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                         Path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\DataCollection",
                                                                         Key = "MaxTelemetryAllowed",
                                                                         KeyType = KeyTypes.REG_DWORD,
                                                                         OnValue = 1,
                                                                         OffValue = 3
                                                                     },
                                                                 new RegistryInfo
                                                                     {
                                                                         RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                         Path =@"SOFTWARE\Policies\Microsoft\Windows\AppCompat",
                                                                         Key = "AITEnable",
                                                                         KeyType = KeyTypes.REG_DWORD,
                                                                         OnValue = 0
                                                                     },
                                                                 new RegistryInfo
                                                                     {
                                                                         RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                         Path = @"SOFTWARE\Policies\Microsoft\Windows\DataCollection",
                                                                         Key = "AllowTelemetry",
                                                                         KeyType = KeyTypes.REG_DWORD,
                                                                         OnValue = 0
                                                                     },
                                                                 new RegistryInfo
                                                                     {
                                                                         RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                         Path = @"SYSTEM\CurrentControlSet\Services\DiagTrack",
                                                                         Key = "Start",
                                                                         KeyType = KeyTypes.REG_DWORD,
                                                                         OnValue = 4,
                                                                         OffValue = 2
                                                                     },
                                                                 new RegistryInfo
                                                                     {
                                                                         RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                         Path = @"SYSTEM\CurrentControlSet\Services\dmwappushservice",
                                                                         Key = "Start",
                                                                         KeyType = KeyTypes.REG_DWORD,
                                                                         OnValue = 4,
                                                                         OffValue = 2
                                                                     },
                                                                  new RegistryInfo
                                                                     {
                                                                         RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                         Path = @"Software\Policies\Microsoft\Windows Defender\Spynet",
                                                                         Key = "SubmitSamplesConsent",
                                                                         KeyType = KeyTypes.REG_DWORD,
                                                                         OnValue = 2
                                                                     }
                                                             }
                                        },

                                        #endregion

                                        #region Recommended => KeepMePrivateFromMyOperatingSystem => OptOutOfTheCustomerExperienceImprovementProgram

                                        new PrivacySetting
                                        {
                                            Id= ++privacySettingIndex,
                                            Order= ++privacySettingOrder,
                                            Title = "sysprivacy_setting_OptOutOfTheCustomer",
                                            HelpText = "sysprivacy_setting_DisablesWindowsTaskSchedulerThat_hover",
                                            Tasks = networkTasks.Any()? networkTasks : null
                                        },

                                        #endregion

                                        #region Recommended => KeepMePrivateFromMyOperatingSystem => StopOperatingSystemFromKnowingMyLocation

                                        new PrivacySetting
                                        {
                                            Id= ++privacySettingIndex,
                                            Order= ++privacySettingOrder,
                                            Title = "sysprivacy_setting_StopOperatingSystemFromKnowing",
                                            HelpText = "sysprivacy_setting_PreventsWindowsFromRecognizingYour_hover",
                                            Registries = new  List <RegistryInfo>
                                                            {
                                                                new RegistryInfo
                                                                    {
                                                                        // Setting 3 targets per-user values under
                                                                        // HKEY_CURRENT_USER, unlike setting 1, whose entries
                                                                        // are all under HKEY_LOCAL_MACHINE. All four entries
                                                                        // have both values, but their directions differ. The
                                                                        // two Restrict values are 1 on and 0 off, while
                                                                        // HarvestContacts and AcceptedPrivacyPolicy are 0 on
                                                                        // and 1 off. The same four entries, in the same
                                                                        // order, make up TurnOffAutomaticLearning (setting
                                                                        // 46).
                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                        Path = @"SOFTWARE\Microsoft\InputPersonalization",
                                                                        Key = "RestrictImplicitTextCollection",
                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                        OnValue = 1,
                                                                        OffValue = 0
                                                                    },
                                                                new RegistryInfo
                                                                    {
                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                        Path = @"SOFTWARE\Microsoft\InputPersonalization",
                                                                        Key = "RestrictImplicitInkCollection",
                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                        OnValue = 1,
                                                                        OffValue = 0
                                                                    },
                                                                new RegistryInfo
                                                                    {
                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                        Path = @"Software\Microsoft\InputPersonalization\TrainedDataStore",
                                                                        Key = "HarvestContacts",
                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                        OnValue = 0,
                                                                        OffValue = 1
                                                                    },
                                                                new RegistryInfo
                                                                    {
                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                        Path = @"Software\Microsoft\Personalization\Settings",
                                                                        Key = "AcceptedPrivacyPolicy",
                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                        OnValue = 0,
                                                                        OffValue = 1
                                                                    },
                                                            }
                                        },
                                        #endregion
                                    }
                            },

                            #endregion

                            #region Recommended => KeepMyDataPrivate

                            new PrivacySubgroup
                            {
                                Id = ++privacySubgroupIndex,
                                Order = ++privacySubgroupOrder,
                                Title = "sysprivacy_subgroup_KeepMyDataPrivate",
                                HelpText = "sysprivacy_subgroup_StopsOperatingSystemWindowsApps_hover",
                                Icon = "velrarenImages/icon-files.png",
                                Settings = new System.Collections.ObjectModel.ObservableCollection<PrivacySetting>
                                               {
                                                    #region Recommended =>  KeepMyDataPrivate => DontAllowWebsitesToIdentifyMyLocalLanguage
                                                    new PrivacySetting
                                                    {
                                                        // The first setting of KeepMyDataPrivate gets Id 4.
                                                        // Its Order comes from the assignment
                                                        // "privacySettingOrder = 1", which both stores 1 in
                                                        // the counter and yields 1, so the next setting's
                                                        // pre-increment gives Order 2. Its Title key,
                                                        // HelpText key and single registry entry are all
                                                        // repeated by setting 37 in the MyPrivacy group.
                                                        Id= ++privacySettingIndex,
                                                        Order= privacySettingOrder = 1,
                                                        Title = "sysprivacy_setting_DontAllowWebsitesToIdentify",
                                                        HelpText = "sysprivacy_setting_ThisWillPreventWebsitesFrom_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // The REG_BINARY entries, here and in setting 37,
                                                                                    // are the only ones in the tree, and they give their
                                                                                    // values as the strings "00" and "01". REG_DWORD
                                                                                    // entries use integer literals and REG_SZ entries
                                                                                    // use text. OnValue and OffValue accept both ints
                                                                                    // and strings, so their declared type must allow
                                                                                    // both, and KeyType is the only field that tells the
                                                                                    // kinds apart.
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Microsoft\MediaPlayer\Preferences",
                                                                                    Key = "SendUserGUID",
                                                                                    KeyType = KeyTypes.REG_BINARY,
                                                                                    OnValue = "00",
                                                                                    OffValue = "01"
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                   #region Recommended =>  KeepMyDataPrivate => DontGetMetDataFromTheInternet
                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DontGetMetDataFrom",
                                                        HelpText = "sysprivacy_setting_PreventsMicrosoftAndOtherThirdPartyApplications_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 5, Order 2. MetadataRetrieval is 1 on and
                                                                                    // 3 off in the per-user MediaPlayer Preferences key.
                                                                                    // Setting 39 in the MyPrivacy group repeats this
                                                                                    // exact entry, along with the same Title and
                                                                                    // HelpText, so the two settings target the same
                                                                                    // value.
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Microsoft\MediaPlayer\Preferences",
                                                                                    Key = "MetadataRetrieval",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1,
                                                                                    OffValue = 3
                                                                                }
                                                                        }
                                                    },
                                                    #endregion


                                                   #region Recommended =>  KeepMyDataPrivate => DontSendInformationAboutThePlayer
                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DontSendInformationAboutPlayerToMicrosoft",
                                                        HelpText = "sysprivacy_setting_PreventsMicrosoftFromCollectingInformation_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 6, Order 3, the last in this subgroup.
                                                                                    // UsageTracking reverses the pattern of its
                                                                                    // neighbour: 0 on and 1 off. Setting 40 repeats this
                                                                                    // entry, Title and HelpText exactly.
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Microsoft\MediaPlayer\Preferences",
                                                                                    Key = "UsageTracking",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 0,
                                                                                    OffValue = 1
                                                                                }
                                                                        }
                                                    },
                                                    #endregion
                                               }
                            },

                            #endregion

                           #region Recommended => HideMeFromHackers

                            new PrivacySubgroup
                            {
                                Id = ++privacySubgroupIndex,
                                Order = ++privacySubgroupOrder,
                                Title = "sysprivacy_subgroup_HideMeFromHackers",
                                HelpText = "sysprivacy_subgroup_StopsHackersFromEasilyAccessing_hover",
                                Icon = "velrarenImages/icon-hacker.png",
                                Settings = new System.Collections.ObjectModel.ObservableCollection<PrivacySetting>
                                    {
                                        #region Recommended => HideMeFromHackers => PreventClientsFromQueryingTheWindowsIndex

                                        new PrivacySetting
                                        {
                                            // HideMeFromHackers starts with setting 7, its Order
                                            // reset to 1. Its only entry sets PreventRemoteQueries
                                            // to 1 and gives no off value. Setting 48 in the
                                            // MyPrivacy group holds the same entry under the same
                                            // Title and HelpText keys, so two settings in
                                            // different groups target this one machine-wide value.
                                            Id= ++privacySettingIndex,
                                            Order= privacySettingOrder = 1,
                                            Title = "sysprivacy_setting_PreventClientsFromQueryingThe",
                                            HelpText = "sysprivacy_setting_TurningThisOffWillPreven_hover",
                                            Registries = new List<RegistryInfo>
                                                            {
                                                                new RegistryInfo
                                                                    {
                                                                        // This entry names no OffValue, so it fully defines
                                                                        // only the on side. The off side is whatever
                                                                        // RegistryInfo leaves in OffValue by default. The
                                                                        // same Windows Search policy key also holds
                                                                        // AllowIndexingEncryptedStoresOrItems, used by
                                                                        // setting 21, and that entry does have an off value.
                                                                        RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                        Path = @"SOFTWARE\Policies\Microsoft\Windows\Windows Search",
                                                                        Key = "PreventRemoteQueries",
                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                        OnValue = 1
                                                                    }
                                                            }
                                        },

                                        #endregion

                                        #region Recommended => HideMeFromHackers => DontGenerateLanManagerHashes
                                        new PrivacySetting
                                        {
                                            Id= ++privacySettingIndex,
                                            Order= ++privacySettingOrder,
                                            Title = "sysprivacy_setting_DontGenerateLanManagerHashes",
                                            HelpText = "sysprivacy_setting_LanManagerHashesAreMeant_hover",
                                            Registries = new List<RegistryInfo>
                                                            {
                                                                new RegistryInfo
                                                                    {
                                                                        // Setting 8, Order 2, the last in the Recommended
                                                                        // group. NoLmHash under the Lsa key is 1 on and 0
                                                                        // off. Setting 30 in the Network group repeats the
                                                                        // entry, Title and HelpText, so both settings target
                                                                        // this one machine-wide value.
                                                                        RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                        Path = @"SYSTEM\CurrentControlSet\Control\Lsa",
                                                                        Key = "NoLmHash",
                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                        OnValue = 1,
                                                                        OffValue = 0
                                                                    }
                                                            }
                                        }
                                        #endregion
                        }
                    }
                        #endregion
                }
                },
                    #endregion

                    #region OperatingSystem

                    new PrivacyGroup
                    {
                        Id = ++privacyGroupIndex,
                        Order = ++privacyOrder,
                        Title = "sysprivacy_group_OperatingSystem",
                        Icon = "../velrarenImages/operating-system.png",
                        Subgroups = new System.Collections.ObjectModel.ObservableCollection<PrivacySubgroup>
                        {
                            #region OperatingSystem => DataSharingWithMicrosoft

                            new PrivacySubgroup
                            {
                                // privacySubgroupOrder is reset to 1 at the first subgroup of each
                                // group, so subgroup Order is local to its group while subgroup Id
                                // stays global.
                                Id = ++privacySubgroupIndex,
                                Order = privacySubgroupOrder = 1,
                                Title = "sysprivacy_subgroup_DataSharingWithMicrosoft",
                                Settings = new System.Collections.ObjectModel.ObservableCollection<PrivacySetting>
                                               {
                                                    #region OperatingSystem => DataSharingWithMicrosoft =>  DontSynchronizeWithInternetTimeAServer

                                                    new PrivacySetting
                                                    {
                                                        // OperatingSystem's first setting gets Id 9 and
                                                        // Order 1, inside subgroup Id 4, since Recommended
                                                        // used subgroup Ids 1 to 3. Its REG_SZ entry uses
                                                        // text values, NoSync on and NTP off. Path is
                                                        // written before RootKey, which an object
                                                        // initializer allows; members are assigned in the
                                                        // order they are written.
                                                        Id= ++privacySettingIndex,
                                                        Order= privacySettingOrder = 1,
                                                        Title = "sysprivacy_setting_DontSynchronizeWithInternetTime",
                                                        HelpText = "",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Writes the Type value under the W32Time service's
                                                                                    // Parameters subkey. Setting 12 writes the Start
                                                                                    // value under the parent W32Time key. The two
                                                                                    // settings therefore touch different values of the
                                                                                    // same service and can be on or off independently.
                                                                                    Path = @"SYSTEM\CurrentControlSet\Services\W32Time\Parameters",
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Key = "Type",
                                                                                    KeyType = KeyTypes.REG_SZ,
                                                                                    OnValue = "NoSync",
                                                                                    OffValue = "NTP"
                                                                                }
                                                                        }
                                                    },

                                                    #endregion

                                                   #region OperatingSystem => DataSharingWithMicrosoft => DontInformMicrosoftIfMySystemIsNotSeamlesd

                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DontInformIfMySystem",
                                                        HelpText = "sysprivacy_setting_PreventsMicrosoftAndOtherThirdPartyApps_hover",
                                                        Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 10, Order 2.
                                                                                    // DontReportInfectionInformation under the MRT
                                                                                    // policy key has an on value of 1 and no off value.
                                                                                    // As an HKEY_LOCAL_MACHINE entry, it applies to the
                                                                                    // whole machine rather than to one user.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"Software\Policies\Microsoft\MRT",
                                                                                    Key = "DontReportInfectionInformation",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1
                                                                                }
                                                                        }
                                                    },

                                                    #endregion

                                                    #region OperatingSystem => DataSharingWithMicrosoft =>  DontSendErrorReports
                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DontSendErrorReports",
                                                        HelpText = "sysprivacy_setting_PreventsErrorReportsAboutYour_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 11, Order 3. The WerSvc service key's
                                                                                    // Start value is 4 on and 2 off. Every service Start
                                                                                    // entry in the tree uses that same pair except
                                                                                    // WMPNetworkSvc in setting 41, which uses 4 and 3.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SYSTEM\CurrentControlSet\Services\WerSvc",
                                                                                    Key = "Start",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 4,
                                                                                    OffValue = 2
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                    #region OperatingSystem => DataSharingWithMicrosoft => DisableWindowsTimeService
                                                        new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DisableWindowsTimeService",
                                                        HelpText = "sysprivacy_setting_Windows10UsesTheNetwork_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 12, Order 4. This is the Start value of
                                                                                    // the W32Time service key itself, separate from the
                                                                                    // Parameters Type value in setting 9, and it uses
                                                                                    // the usual 4 on and 2 off pair.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SYSTEM\CurrentControlSet\Services\W32Time",
                                                                                    Key = "Start",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 4,
                                                                                    OffValue = 2
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                   #region OperatingSystem => DataSharingWithMicrosoft =>  DontSubmitDataSamplesToMicrosoft
                                                        new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DontSubmitDataSamples",
                                                        HelpText = "sysprivacy_setting_ThisPreventsSendingDataSamples_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 13, Order 5. Root, path, value name and on
                                                                                    // value all match the last entry of setting 1, so
                                                                                    // both settings carry SubmitSamplesConsent with on
                                                                                    // value 2 and neither gives an off value.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"Software\Policies\Microsoft\Windows Defender\Spynet",
                                                                                    Key = "SubmitSamplesConsent",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 2
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                   #region OperatingSystem => DataSharingWithMicrosoft =>  DisableTheInventoryCollector
                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DisableTheInventoryCollector",
                                                        HelpText = "sysprivacy_setting_TheInventoryCollectorCollectsAnd_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 14, Order 6. DisableInventory is in the
                                                                                    // AppCompat policy key, which also holds AITEnable
                                                                                    // (settings 1 and 26) and DisableUAR (setting 19).
                                                                                    // The path spellings vary between Software and
                                                                                    // SOFTWARE, but registry key names are
                                                                                    // case-insensitive, so it is one key with three
                                                                                    // different value names.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"Software\Policies\Microsoft\Windows\AppCompat",
                                                                                    Key = "DisableInventory",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                    #region OperatingSystem => DataSharingWithMicrosoft =>  DisableWindowsAutomaticDriverUpdates
                                                        new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DisableWindowsAutomaticDriverUpdates",
                                                        HelpText = "sysprivacy_setting_DontAllowMicrosoftToAutomatically_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 15, Order 7, has three entries.
                                                                                    // PreventDeviceMetadataFromNetwork is written under
                                                                                    // both the CurrentVersion Device Metadata key and
                                                                                    // the Policies Device Metadata key, and only the
                                                                                    // first of those has an off value.
                                                                                    // DontSearchWindowsUpdate sits under the
                                                                                    // DriverSearching policy key with an on value only.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Device Metadata",
                                                                                    Key = "PreventDeviceMetadataFromNetwork",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1,
                                                                                    OffValue = 0
                                                                                },
                                                                          new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SOFTWARE\Policies\Microsoft\Windows\Device Metadata",
                                                                                    Key = "PreventDeviceMetadataFromNetwork",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1
                                                                                },
                                                                        new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SOFTWARE\Policies\Microsoft\Windows\DriverSearching",
                                                                                    Key = "DontSearchWindowsUpdate",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                     #region OperatingSystem => DataSharingWithMicrosoft =>  DontSendHandwritingDataReports
                                                        new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DontSendHandwritingDataReports",
                                                        HelpText = "sysprivacy_setting_PreventsMicrosoftFromCollectingHandwriting_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 16, Order 8, has one policy entry with an
                                                                                    // on value only. Setting 24 uses the same HelpText
                                                                                    // key but writes a different value,
                                                                                    // PreventHandwritingDataSharing under the TabletPC
                                                                                    // policy key.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"Software\Policies\Microsoft\Windows\HandwritingErrorReports",
                                                                                    Key = "PreventHandwritingErrorReports",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                     #region OperatingSystem => DataSharingWithMicrosoft =>  DisableMembershipInMicrosoftSpynet
                                                        new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DisableMembershipInMicrosoftSpynet",
                                                        HelpText = "sysprivacy_setting_MicrosoftSpynetCollaboratesWithYour_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 17, Order 9. SpyNetReporting is in the
                                                                                    // same Spynet policy key as SubmitSamplesConsent
                                                                                    // (settings 1 and 13), but it is a different value
                                                                                    // name, so the entries do not overlap. This path is
                                                                                    // written in upper case, which does not matter
                                                                                    // because registry key names are case-insensitive.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SOFTWARE\Policies\Microsoft\Windows Defender\Spynet",
                                                                                    Key = "SpyNetReporting",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 0
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                    #region OperatingSystem => DataSharingWithMicrosoft =>  DisableWindowsErrorReporting
                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DisableWindowsErrorReporting",
                                                        HelpText = "sysprivacy_setting_DisablesTheAutomaticUploadOf_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 18, Order 10, the last in
                                                                                    // DataSharingWithMicrosoft, has three entries. Two
                                                                                    // are under the Windows Error Reporting policy key
                                                                                    // and have on values only. The third, Disabled under
                                                                                    // the non-policy key, has both 1 on and 0 off, so
                                                                                    // only that value has an explicit off side.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SOFTWARE\Policies\Microsoft\Windows\Windows Error Reporting",
                                                                                    Key = "DontSendAdditionalData",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1
                                                                                },
                                                                            new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SOFTWARE\Policies\Microsoft\Windows\Windows Error Reporting",
                                                                                    Key = "Disabled",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1
                                                                                },
                                                                            new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SOFTWARE\Microsoft\Windows\Windows Error Reporting",
                                                                                    Key = "Disabled",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1,
                                                                                    OffValue = 0
                                                                                }
                                                                        }
                                                    }
                                                    #endregion

                                               }
                            },

                            #endregion

                            #region OperatingSystem => UserInteraction

                            new PrivacySubgroup
                            {
                                Id = ++privacySubgroupIndex,
                                Order = ++privacySubgroupOrder,
                                Title = "sysprivacy_subgroup_UserInteraction",
                                Settings = new System.Collections.ObjectModel.ObservableCollection<PrivacySetting>
                                               {
                                                    #region OperatingSystem => UserInteraction => DisableStepsRecorder
                                                    new PrivacySetting
                                                    {
                                                        // The UserInteraction subgroup gets Id 5 and Order
                                                        // 2. It holds a single setting, Id 19, whose Order
                                                        // is reset to 1.
                                                        Id= ++privacySettingIndex,
                                                        Order= privacySettingOrder = 1,
                                                        Title = "sysprivacy_setting_DisableStepsRecorder",
                                                        HelpText = "sysprivacy_setting_ThisWillDisableATool_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // DisableUAR is 1 on and 0 off. AITEnable and
                                                                                    // DisableInventory, in the same AppCompat policy
                                                                                    // key, are written without off values.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SOFTWARE\Policies\Microsoft\Windows\AppCompat",
                                                                                    Key = "DisableUAR",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1,
                                                                                    OffValue = 0
                                                                                }
                                                                        }
                                                    }
                                                    #endregion
                                               }
                            },

                            #endregion

                            #region OperatingSystem => Security

                            new PrivacySubgroup
                            {
                                Id = ++privacySubgroupIndex,
                                Order = ++privacySubgroupOrder,
                                Title = "sysprivacy_subgroup_Security",
                                Settings = new System.Collections.ObjectModel.ObservableCollection<PrivacySetting>
                                               {
                                                    #region OperatingSystem => Security =>  CleanPagefileSysAtShutdown
                                                    new PrivacySetting
                                                    {
                                                        // OperatingSystem's Security subgroup gets Id 6 and
                                                        // Order 3. Its first setting is Id 20, with Order
                                                        // reset to 1. InternetExplorer's Security subgroup
                                                        // (Id 18) uses the same Title key, so only their Ids
                                                        // tell them apart.
                                                        Id= ++privacySettingIndex,
                                                        Order= privacySettingOrder = 1,
                                                        Title = "sysprivacy_setting_CleanPagefileSysAtShutdown",
                                                        HelpText = "sysprivacy_setting_MicrosoftUsesPagefileToSave_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // ClearPageFileAtShutdown under Memory Management is
                                                                                    // 1 on and 0 off, written under HKEY_LOCAL_MACHINE,
                                                                                    // so it applies to the whole machine.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SYSTEM\CurrentControlSet\Control\Session Manager\Memory Management",
                                                                                    Key = "ClearPageFileAtShutdown",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1,
                                                                                    OffValue = 0
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                    #region OperatingSystem => Security =>  DisableIndexingOfEncrypted

                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DisableIndexingOfEncryptedData",
                                                        HelpText = "sysprivacy_setting_MicrosoftUsesIndexingToProvide_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 21, Order 2, the last in this subgroup.
                                                                                    // AllowIndexingEncryptedStoresOrItems runs the other
                                                                                    // way from most entries, 0 on and 1 off, and it
                                                                                    // shares the Windows Search policy key with
                                                                                    // PreventRemoteQueries (settings 7 and 48).
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"Software\Policies\Microsoft\Windows\Windows Search",
                                                                                    Key = "AllowIndexingEncryptedStoresOrItems",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 0,
                                                                                    OffValue = 1
                                                                                }
                                                                        }
                                                    }
                                                    #endregion

                                               }
                            },

                            #endregion

                            #region OperatingSystem =>   SensorAndLocationServices

                            new PrivacySubgroup
                            {
                                Id = ++privacySubgroupIndex,
                                Order = ++privacySubgroupOrder,
                                Title = "sysprivacy_subgroup_SensorAndLocationServices",
                                Settings = new System.Collections.ObjectModel.ObservableCollection<PrivacySetting>
                                               {
                                                    #region OperatingSystem => SensorAndLocationServices =>  StopLocatingMyDevice
                                                    new PrivacySetting
                                                    {
                                                        // SensorAndLocationServices is subgroup Id 7, Order
                                                        // 4. Its first setting, Id 22 with Order 1, pairs
                                                        // one per-user REG_SZ entry with one machine-wide
                                                        // DWORD policy entry, so it writes under both root
                                                        // keys.
                                                        Id= ++privacySettingIndex,
                                                        Order= privacySettingOrder = 1,
                                                        Title = "sysprivacy_setting_StopLocatingMySystem",
                                                        HelpText = "sysprivacy_setting_StopsMicrosoftAndOtherThirdPartyApps_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // The ConsentStore location Value is REG_SZ text
                                                                                    // under HKEY_CURRENT_USER: Deny on and Allow off.
                                                                                    // The next entry, DisableLocation in the
                                                                                    // LocationAndSensors policy key under
                                                                                    // HKEY_LOCAL_MACHINE, has an on value only.
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\location",
                                                                                    Key = "Value",
                                                                                    KeyType = KeyTypes.REG_SZ,
                                                                                    OnValue = "Deny",
                                                                                    OffValue = "Allow"
                                                                                },
                                                                            new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SOFTWARE\Policies\Microsoft\Windows\LocationAndSensors",
                                                                                    Key = "DisableLocation",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                    #region OperatingSystem => SensorAndLocationServices =>  DisableScriptingFunctionalityToLocate
                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DisableScriptingFunctionalityToLocate",
                                                        HelpText = "sysprivacy_setting_StopsMicrosoftAndOtherThirdPartyApps_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 23, Order 2. DisableLocationScripting is
                                                                                    // in the same LocationAndSensors policy key as
                                                                                    // setting 22's DisableLocation, but it is a
                                                                                    // different value name, so the two settings do not
                                                                                    // overlap.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SOFTWARE\Policies\Microsoft\Windows\LocationAndSensors",
                                                                                    Key = "DisableLocationScripting",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                    #region OperatingSystem => SensorAndLocationServices => StopSharingHandwritingData
                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_StopSharingHandwritingData",
                                                        HelpText = "sysprivacy_setting_PreventsMicrosoftFromCollectingHandwriting_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 24, Order 3, the last in this subgroup,
                                                                                    // writes PreventHandwritingDataSharing under the
                                                                                    // TabletPC policy key with an on value only.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"Software\Policies\Microsoft\Windows\TabletPC",
                                                                                    Key = "PreventHandwritingDataSharing",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1
                                                                                }
                                                                        }
                                                    }
                                                    #endregion

                                               }
                            },

                            #endregion

                            #region OperatingSystem =>   TelemetryAndTelemetryHostsConfiguration

                            new PrivacySubgroup
                            {
                                Id = ++privacySubgroupIndex,
                                Order = ++privacySubgroupOrder,
                                Title = "sysprivacy_subgroup_TelemetryAndTelemetryHostsBlocking",
                                Settings = new System.Collections.ObjectModel.ObservableCollection<PrivacySetting>
                                               {
                                                    #region OperatingSystem => TelemetryAndTelemetryHostsConfiguration => DisableTelemetryServices
                                                    new PrivacySetting
                                                    {
                                                        // The last OperatingSystem subgroup gets Id 8 and
                                                        // Order 5. Its first setting, Id 25 with Order 1,
                                                        // consists only of the two service Start entries
                                                        // that also appear in setting 1.
                                                        Id= ++privacySettingIndex,
                                                        Order= privacySettingOrder = 1,
                                                        Title = "sysprivacy_setting_DisableTelemetryServices",
                                                        HelpText = "sysprivacy_setting_Windows10UsesTelemetryTo_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // DiagTrack Start, 4 on and 2 off, matches the fifth
                                                                                    // entry of setting 1. The dmwappushservice entry
                                                                                    // that follows matches the sixth.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SYSTEM\CurrentControlSet\Services\DiagTrack",
                                                                                    Key = "Start",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 4,
                                                                                    OffValue = 2
                                                                                },
                                                                          new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SYSTEM\CurrentControlSet\Services\dmwappushservice",
                                                                                    Key = "Start",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 4,
                                                                                    OffValue = 2
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                    #region OperatingSystem => TelemetryAndTelemetryHostsConfiguration => DisableApplicationTelemetry
                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DisableApplicationTelemetry",
                                                        HelpText = "sysprivacy_setting_Windows10UsesTelemetryTo_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 26, Order 2. Its four entries are the
                                                                                    // first four entries of setting 1 in the same order,
                                                                                    // so the two settings overlap on all four values.
                                                                                    // Setting 1 also carries the service and Spynet
                                                                                    // entries.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\DataCollection",
                                                                                    Key = "AllowTelemetry",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1,
                                                                                    OffValue = 3
                                                                                },
                                                                            new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\DataCollection",
                                                                                    Key = "MaxTelemetryAllowed",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1,
                                                                                    OffValue = 3
                                                                                },
                                                                        new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path =@"SOFTWARE\Policies\Microsoft\Windows\AppCompat",
                                                                                    Key = "AITEnable",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 0
                                                                                },
                                                                        new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SOFTWARE\Policies\Microsoft\Windows\DataCollection",
                                                                                    Key = "AllowTelemetry",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 0
                                                                                }
                                                                        }
                                                    },
                                                    #endregion
                                                    #region OperatingSystem => TelemetryAndTelemetryHostsConfiguration => DisableOffice15Telemetry

                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DisableOffice15Telemetry",
                                                        HelpText = "sysprivacy_setting_Windows10UsesTelemetryTo_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Policies\Microsoft\office\15.0\osm",
                                                                                    Key = "enablefileobfuscation",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1
                                                                                },
                                                                                new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Policies\Microsoft\office\15.0\osm",
                                                                                    Key = "enablelogging",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 0
                                                                                },
                                                                                new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Policies\Microsoft\office\15.0\osm",
                                                                                    Key = "enableupload",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 0
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                    #region OperatingSystem => TelemetryAndTelemetryHostsConfiguration => DisableOffice16Telemetry

                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DisableOffice16Telemetry",
                                                        HelpText = "sysprivacy_setting_Windows10UsesTelemetryTo_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 28, Order 4. It has the same three value
                                                                                    // names and on values as setting 27, under the 16.0
                                                                                    // key instead, so the two settings differ only in
                                                                                    // that path segment. The next setting, Id 29 with
                                                                                    // Order 5, is the only task-based one in
                                                                                    // OperatingSystem: it gets officeTasks, or null when
                                                                                    // pruning left none.
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Policies\Microsoft\office\16.0\osm",
                                                                                    Key = "enablefileobfuscation",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1
                                                                                },
                                                                                new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Policies\Microsoft\office\16.0\osm",
                                                                                    Key = "enablelogging",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 0
                                                                                },
                                                                                new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Policies\Microsoft\office\16.0\osm",
                                                                                    Key = "enableupload",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 0
                                                                                }
                                                                        }
                                                    },
                                                    #endregion


                                                   #region OperatingSystem => TelemetryAndTelemetryHostsConfiguration =>  DisableOfficeTelemetryScheduledTasks

                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DisableOfficeTelemetryScheduledTasks",
                                                        HelpText = "sysprivacy_setting_Windows10UsesTelemetryTo_hover",
                                                        Tasks = officeTasks.Any()? officeTasks : null
                                                    },

                                                    #endregion
                                              }
                            }
                            #endregion

                        }
                    },

                    #endregion

                    #region Network

                    new PrivacyGroup
                    {
                        Id = ++privacyGroupIndex,
                        Order = ++privacyOrder,
                        Title = "sysprivacy_group_Network",
                        Icon = "../velrarenImages/network.png",
                        Subgroups = new System.Collections.ObjectModel.ObservableCollection<PrivacySubgroup>
                        {
                            #region Network => NetworkDeviceVisibilityAndTracking

                            new PrivacySubgroup
                            {
                                // The Network group has Id 3. Its first subgroup gets Id 9 from
                                // the global subgroup counter, and Order 1 from the per-group
                                // reset.
                                Id = ++privacySubgroupIndex,
                                Order = privacySubgroupOrder = 1,
                                Title = "sysprivacy_subgroup_NetworkDeviceVisibilityAndTracking",
                                Settings = new System.Collections.ObjectModel.ObservableCollection<PrivacySetting>
                                               {
                                                    #region Network => NetworkDeviceVisibilityAndTracking => DontGenerateLanManagerHashes
                                                        new PrivacySetting
                                                        {
                                                            // Setting 30, Order 1, the only setting in this
                                                            // subgroup. Its Title, HelpText and registry entry
                                                            // all repeat setting 8 from the Recommended group.
                                                            Id= ++privacySettingIndex,
                                                            Order= privacySettingOrder = 1,
                                                            Title = "sysprivacy_setting_DontGenerateLanManagerHashes",
                                                            HelpText = "sysprivacy_setting_LanManagerHashesAreMeant_hover",
                                                           Registries = new List<RegistryInfo>
                                                                            {
                                                                                new RegistryInfo
                                                                                    {
                                                                                        // NoLmHash under the Lsa key is 1 on and 0 off.
                                                                                        // Setting 34's restrictanonymous is in the same key,
                                                                                        // though that path is spelled System rather than
                                                                                        // SYSTEM; the registry treats both spellings as the
                                                                                        // same key.
                                                                                        RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                        Path = @"SYSTEM\CurrentControlSet\Control\Lsa",
                                                                                        Key = "NoLmHash",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 1,
                                                                                        OffValue = 0
                                                                                    }
                                                                            }
                                                        }
                                                    #endregion
                                               }
                            },

                            #endregion

                            #region Network => Network

                            new PrivacySubgroup
                            {
                                Id = ++privacySubgroupIndex,
                                Order = ++privacySubgroupOrder,
                                Title = "sysprivacy_subgroup_Network",
                                Settings = new System.Collections.ObjectModel.ObservableCollection<PrivacySetting>
                                               {
                                                    #region Network => Network => DontUseAutomaticLinksInLocalNetwork
                                                    new PrivacySetting
                                                    {
                                                        // The Network subgroup gets Id 10 and Order 2. Its
                                                        // first setting is Id 31, with Order reset to 1.
                                                        Id= ++privacySettingIndex,
                                                        Order= privacySettingOrder = 1,
                                                        Title = "sysprivacy_setting_DontUseAutomaticLinksIn",
                                                        HelpText = "sysprivacy_setting_PreventsAutomaticFileSharingWith_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // NoRecentDocsNetHood is a per-user Explorer policy
                                                                                    // value with an on value only. The same key also
                                                                                    // receives NoRecentDocsHistory and NoRecentDocsMenu
                                                                                    // (setting 44) and ClearRecentDocsOnExit (setting
                                                                                    // 45).
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer",
                                                                                    Key = "NoRecentDocsNetHood",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1
                                                                                },
                                                                        }
                                                    },
                                                    #endregion

                                                    #region Network => Network => DisableUniversalPlugAndPlay
                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DisableUniversalPlugAndPlay",
                                                        HelpText = "sysprivacy_setting_WithUpnpADeviceCan_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 32, Order 2. The upnphost service's Start
                                                                                    // value uses the usual 4 on and 2 off pair.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"System\CurrentControlSet\Services\upnphost",
                                                                                    Key = "Start",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 4,
                                                                                    OffValue = 2
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                    #region Network => Network => DisableNetworkConnectivityStatusIndicator
                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DisableNetworkConnectivityStatusIndicator",
                                                        HelpText = "sysprivacy_setting_DisablingThisFeatureWillPreventYouBeingNotified_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 33, Order 3, mixes entry types.
                                                                                    // EnableActiveProbing, a non-policy value, has both
                                                                                    // sides (0 on, 1 off). NoActiveProbe and
                                                                                    // DisablePassivePolling are policy values with on
                                                                                    // values only, both 1.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"System\CurrentControlSet\Services\NlaSvc\Parameters\Internet",
                                                                                    Key = "EnableActiveProbing",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 0,
                                                                                    OffValue = 1
                                                                                },
                                                                        new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"Software\Policies\Microsoft\Windows\NetworkConnectivityStatusIndicator",
                                                                                    Key = "NoActiveProbe",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1
                                                                                },
                                                                        new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"Software\Policies\Microsoft\Windows\NetworkConnectivityStatusIndicator",
                                                                                    Key = "DisablePassivePolling",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1
                                                                                }
                                                                        }
                                                    }
                                                    #endregion
                                               }
                            },

                            #endregion

                            #region Network => RemoteAccessibility

                            new PrivacySubgroup
                            {
                                Id = ++privacySubgroupIndex,
                                Order = ++privacySubgroupOrder,
                                Title = "sysprivacy_subgroup_RemoteAccessibility",
                                Settings = new System.Collections.ObjectModel.ObservableCollection<PrivacySetting>
                                               {
                                                    #region Network => RemoteAccessibility =>  DontAllowAnonymousNetworkAccess
                                                   new PrivacySetting
                                                    {
                                                        // RemoteAccessibility, the last subgroup in Network,
                                                        // gets Id 11 and Order 3. Its first setting is Id
                                                        // 34, with Order reset to 1.
                                                        Id= ++privacySettingIndex,
                                                        Order= privacySettingOrder = 1,
                                                        Title = "sysprivacy_setting_DontAllowAnonymousNetworkAccess",
                                                        HelpText = "sysprivacy_setting_ThisWillPreventUnauthenticatedDevices_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // restrictanonymous is 2 on and 0 off. It is the
                                                                                    // only entry in the tree that pairs an on value of 2
                                                                                    // with an explicit off value.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"System\CurrentControlSet\Control\Lsa",
                                                                                    Key = "restrictanonymous",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 2,
                                                                                    OffValue = 0
                                                                                }
                                                                        }
                                                    },

                                                    #endregion
                                                    #region Network => RemoteAccessibility =>  DisableTheRemoteRegistryService
                                                     new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DisableTheRemoteRegistryService",
                                                        HelpText = "sysprivacy_setting_DisablesUsersAbilityToAlter_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 35, Order 2, the last in Network. The
                                                                                    // RemoteRegistry service's Start value is 4 on and 2
                                                                                    // off.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SYSTEM\CurrentControlSet\Services\RemoteRegistry",
                                                                                    Key = "Start",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 4,
                                                                                    OffValue = 2
                                                                                }
                                                                        }
                                                    }
                                                    #endregion
                                               }
                            }

                            #endregion
                        }
                    },

                    #endregion

                    #region MyPrivacy

                    new PrivacyGroup
                    {
                        Id = ++privacyGroupIndex,
                        Order = ++privacyOrder,
                        Icon = "../velrarenImages/my-privacy.png",
                        Title =  "sysprivacy_group_MyPrivacy",
                        Subgroups = new System.Collections.ObjectModel.ObservableCollection<PrivacySubgroup>
                        {
                            #region MyPrivacy => Media

                            new PrivacySubgroup
                            {
                                // The MyPrivacy group has Id 4. Its first subgroup, Media, gets Id
                                // 12 and Order 1.
                                Id = ++privacySubgroupIndex,
                                Order = privacySubgroupOrder = 1,
                                Title = "sysprivacy_subgroup_Media",
                                Settings = new System.Collections.ObjectModel.ObservableCollection<PrivacySetting>
                                               {
                                                    #region MyPrivacy => Media  =>  DontAutomaticallyDownloadMediaLicenses
                                                    new PrivacySetting
                                                    {
                                                        // Setting 36, Order 1, the first of eight Media
                                                        // settings, which take Ids 36 to 43.
                                                        Id= ++privacySettingIndex,
                                                        Order= privacySettingOrder = 1,
                                                        Title = "sysprivacy_setting_DontAutomaticallyDownloadMediaLicenses",
                                                        HelpText = "sysprivacy_setting_PreventsThirdPartyMediaServices_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // SilentAcquisition in the per-user MediaPlayer
                                                                                    // Preferences key is 0 on and 1 off. Four more
                                                                                    // settings in this subgroup write other values in
                                                                                    // the same key: SendUserGUID, AutoAddMusicToLibrary,
                                                                                    // MetadataRetrieval and UsageTracking.
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Microsoft\MediaPlayer\Preferences",
                                                                                    Key = "SilentAcquisition",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 0,
                                                                                    OffValue = 1
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                   #region MyPrivacy => Media  =>  DontAllowWebsitesToIdentifyMyLocalLanguageAndLocation
                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DontAllowWebsitesToIdentify",
                                                        HelpText = "sysprivacy_setting_ThisWillPreventWebsitesFrom_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 37, Order 2. Its Title, HelpText and
                                                                                    // REG_BINARY entry are identical to setting 4 in the
                                                                                    // Recommended group.
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Microsoft\MediaPlayer\Preferences",
                                                                                    Key = "SendUserGUID",
                                                                                    KeyType = KeyTypes.REG_BINARY,
                                                                                    OnValue = "00",
                                                                                    OffValue = "01"
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                   #region MyPrivacy => Media  => DontAddMediaDataToTheMediaPlayerLibrary
                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DontAddMediaDataTo",
                                                        HelpText = "sysprivacy_setting_ThisPreventsTheMediaPlayer_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 38, Order 3. AutoAddMusicToLibrary is 0 on
                                                                                    // and 1 off, and this is the only entry in the tree
                                                                                    // for that value.
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Microsoft\MediaPlayer\Preferences",
                                                                                    Key = "AutoAddMusicToLibrary",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 0,
                                                                                    OffValue = 1
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                   #region MyPrivacy => Media  => DontGetMetDataFromTheInternet
                                                        new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DontGetMetDataFrom",
                                                        HelpText = "sysprivacy_setting_PreventsMicrosoftAndOtherThirdPartyApplications_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 39, Order 4. Its Title, HelpText and entry
                                                                                    // are the same as setting 5.
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Microsoft\MediaPlayer\Preferences",
                                                                                    Key = "MetadataRetrieval",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1,
                                                                                    OffValue = 3
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                   #region MyPrivacy => Media  => DontSendPlayerDataToMicrosoft
                                                        new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DontSendInformationAboutPlayerToMicrosoft",
                                                        HelpText = "sysprivacy_setting_PreventsMicrosoftFromCollectingInformation_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 40, Order 5. Its Title, HelpText and entry
                                                                                    // are the same as setting 6.
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Microsoft\MediaPlayer\Preferences",
                                                                                    Key = "UsageTracking",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 0,
                                                                                    OffValue = 1
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                   #region MyPrivacy => Media  => DontShareMyMediaLibrary
                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DontShareMyMediaLibrary",
                                                        HelpText = "sysprivacy_setting_StopsMicrosoftFromSharingYour_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 41, Order 6, has two machine-wide entries.
                                                                                    // PreventLibrarySharing is a policy value that has
                                                                                    // an off value, 0. The WMPNetworkSvc Start value
                                                                                    // pairs 4 on with 3 off, unlike the 4 and 2 pair
                                                                                    // used by every other service Start entry, so this
                                                                                    // entry's off value differs from theirs.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SOFTWARE\Policies\Microsoft\WindowsMediaPlayer",
                                                                                     Key = "PreventLibrarySharing",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1,
                                                                                    OffValue = 0
                                                                                },
                                                                        new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SYSTEM\CurrentControlSet\Services\WMPNetworkSvc",
                                                                                    Key = "Start",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 4,
                                                                                    OffValue = 3
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                   #region MyPrivacy => Media  => DontUseAutoplay

                                                        new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DontUseAutoplay",
                                                        HelpText = "sysprivacy_setting_BlocksMicrosoftsAbilityToPlay_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 42, Order 7. DisableAutoplay in the
                                                                                    // per-user AutoplayHandlers key has an on value of 1
                                                                                    // and no off value.
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Microsoft\Windows\CurrentVersion\Explorer\AutoplayHandlers",
                                                                                    Key = "DisableAutoplay",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                   #region MyPrivacy => Media  => DisableInternetAccessForWindowsMediaDIgitalRightsManagement

                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DisableInternetAccessForWindows",
                                                        HelpText = "sysprivacy_setting_DisablingThisFeatureWillPreventWindowsMedia_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 43, Order 8, the last in Media.
                                                                                    // DisableOnline under the WMDRM policy key has an on
                                                                                    // value only.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SOFTWARE\Policies\Microsoft\WMDRM",
                                                                                    Key = "DisableOnline",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1
                                                                                }
                                                                        }
                                                    }
                                                    #endregion
                                               }
                            },

                            #endregion

                            #region MyPrivacy => UserActivity

                            new PrivacySubgroup
                            {
                                Id = ++privacySubgroupIndex,
                                Order = ++privacySubgroupOrder,
                                Title = "sysprivacy_subgroup_UserActivity",
                                Settings = new System.Collections.ObjectModel.ObservableCollection<PrivacySetting>
                                               {
                                                    #region MyPrivacy => UserActivity =>  DontKeepHistoryOfRecentlyOpenedDocuments
                                                    new PrivacySetting
                                                {
                                                    // The UserActivity subgroup gets Id 13 and Order 2.
                                                    // Its first setting, Id 44 with Order 1, has two
                                                    // per-user Explorer policy values, both 1 on with no
                                                    // off value.
                                                    Id= ++privacySettingIndex,
                                                    Order= privacySettingOrder = 1,
                                                    Title = "sysprivacy_setting_DontKeepHistoryOfRecently",
                                                    HelpText = "sysprivacy_setting_PreventsMicrosoftFromRecordingChanges_hover",
                                                    Registries = new List<RegistryInfo>
                                                            {
                                                                new RegistryInfo
                                                                    {
                                                                        // NoRecentDocsHistory and NoRecentDocsMenu share
                                                                        // this Explorer policy key with NoRecentDocsNetHood
                                                                        // from setting 31.
                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                        Path = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer",
                                                                        Key = "NoRecentDocsHistory",
                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                        OnValue = 1
                                                                    },
                                                                new RegistryInfo
                                                                    {
                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                        Path = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer",
                                                                        Key = "NoRecentDocsMenu",
                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                        OnValue = 1
                                                                    }
                                                            }
                                                },
                                                    #endregion

                                                    #region MyPrivacy => UserActivity => ClearRecentlyUsedDocumentsHistory

                                                       new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_ClearRecentlyUsedDocumentsHistory",
                                                        HelpText = "sysprivacy_setting_PreventsMicrosoftFromRecordingYour_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 45, Order 2. This path starts with
                                                                                    // SOFTWARE where setting 44's starts with Software.
                                                                                    // Registry key names are case-insensitive, so
                                                                                    // ClearRecentDocsOnExit lands in the same Explorer
                                                                                    // policy key.
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\Explorer",
                                                                                    Key = "ClearRecentDocsOnExit",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1
                                                                                }
                                                                        }
                                                    }
                                                    #endregion
                                               }
                            },

                            #endregion

                            #region MyPrivacy => WindowsSearch

                            new PrivacySubgroup
                            {
                                Id = ++privacySubgroupIndex,
                                Order = ++privacySubgroupOrder,
                                Title = "sysprivacy_subgroup_WindowsSearch",
                                Settings = new System.Collections.ObjectModel.ObservableCollection<PrivacySetting>
                                               {
                                                    #region MyPrivacy => WindowsSearch => TurnOffAutomaticLearning
                                                       new PrivacySetting
                                                        {
                                                            // The WindowsSearch subgroup gets Id 14 and Order 3.
                                                            // Its first setting, Id 46 with Order 1, repeats
                                                            // setting 3's four entries exactly, under different
                                                            // Title and HelpText keys.
                                                            Id= ++privacySettingIndex,
                                                            Order= privacySettingOrder = 1,
                                                            Title = "sysprivacy_setting_TurnOffAutomaticLearning",
                                                            HelpText = "sysprivacy_setting_AutomaticLearningEnablesTheCollection_hover",
                                                           Registries = new List<RegistryInfo>
                                                                            {
                                                                                new RegistryInfo
                                                                                    {
                                                                                        // RestrictImplicitTextCollection is 1 on and 0 off.
                                                                                        // The two entries below it, HarvestContacts and
                                                                                        // AcceptedPrivacyPolicy, run the other way, 0 on and
                                                                                        // 1 off.
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"SOFTWARE\Microsoft\InputPersonalization",
                                                                                        Key = "RestrictImplicitTextCollection",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 1,
                                                                                        OffValue = 0
                                                                                    },
                                                                                new RegistryInfo
                                                                                    {
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"SOFTWARE\Microsoft\InputPersonalization",
                                                                                        Key = "RestrictImplicitInkCollection",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 1,
                                                                                        OffValue = 0
                                                                                    },
                                                                                new RegistryInfo
                                                                                    {
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"Software\Microsoft\InputPersonalization\TrainedDataStore",
                                                                                        Key = "HarvestContacts",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 0,
                                                                                        OffValue = 1
                                                                                    },
                                                                                new RegistryInfo
                                                                                    {
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"Software\Microsoft\Personalization\Settings",
                                                                                        Key = "AcceptedPrivacyPolicy",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 0,
                                                                                        OffValue = 1
                                                                                    },
                                                                            }
                                                        },

                                                        #endregion

                                                    #region MyPrivacy => WindowsSearch =>  DisableWindowsSearchService
                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DisableWindowsSearchService",
                                                        HelpText = "sysprivacy_setting_TurningThisOffWillPrevent_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 47, Order 2. The WSearch service's Start
                                                                                    // value is 4 on and 2 off.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SYSTEM\CurrentControlSet\Services\WSearch",
                                                                                    Key = "Start",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 4,
                                                                                    OffValue = 2
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                    #region MyPrivacy => WindowsSearch => PreventClientsFromQueryingTheWindowsIndex
                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_PreventClientsFromQueryingThe",
                                                        HelpText = "sysprivacy_setting_TurningThisOffWillPreven_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 48, Order 3. Its Title, HelpText and entry
                                                                                    // are the same as setting 7, so both settings target
                                                                                    // PreventRemoteQueries.
                                                                                    RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                    Path = @"SOFTWARE\Policies\Microsoft\Windows\Windows Search",
                                                                                    Key = "PreventRemoteQueries",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1
                                                                                }
                                                                        }
                                                    }
                                                    #endregion

                                               }
                            },

                            #endregion

                            #region MyPrivacy => CustomerDataSharing

                            new PrivacySubgroup
                            {
                                Id = ++privacySubgroupIndex,
                                Order = ++privacySubgroupOrder,
                                Title = "sysprivacy_subgroup_CustomerDataSharing",
                                Settings = new System.Collections.ObjectModel.ObservableCollection<PrivacySetting>
                                               {
                                                    #region MyPrivacy => CustomerDataSharing =>  DisableConsumerExperienceImprovementProgram
                                                       new PrivacySetting
                                                        {
                                                            // CustomerDataSharing, the last subgroup in
                                                            // MyPrivacy, gets Id 15 and Order 4. Setting 49,
                                                            // Order 1, is task-based: it takes the pruned
                                                            // sysTasks list, or null if none of the three tasks
                                                            // was found, and it sets no Registries. Setting 50,
                                                            // which follows, does the same with usbTasks.
                                                            Id= ++privacySettingIndex,
                                                            Order= privacySettingOrder = 1,
                                                            Title = "sysprivacy_setting_DisableConsumerExperienceImprovementProgram",
                                                            HelpText = "sysprivacy_setting_Windows10DevicesSendHardware_hover",
                                                            Tasks = sysTasks.Any()? sysTasks : null
                                                        },

                                                        #endregion

                                                    #region MyPrivacy => CustomerDataSharing => DontSendAdditionalSystemInformation
                                                     new PrivacySetting
                                                        {
                                                            Id= ++privacySettingIndex,
                                                            Order= ++privacySettingOrder,
                                                            Title = "sysprivacy_setting_DontSendAdditionalSystemInformation",
                                                            HelpText = "sysprivacy_setting_Windows10DevicesSendHardware_hover",
                                                            Tasks = usbTasks.Any()? usbTasks : null
                                                        }
                                                    #endregion

                                               }
                            }

                            #endregion

                        }
                    },

                    #endregion

                    #region InternetExplorer

                    new PrivacyGroup
                    {
                        Id = ++privacyGroupIndex,
                        Order = ++privacyOrder,
                        Icon = "../velrarenImages/internet-explorer.png",
                        Title =  "sysprivacy_group_InternetExplorer",
                        Subgroups = new System.Collections.ObjectModel.ObservableCollection<PrivacySubgroup>
                        {
                            #region InternetExplorer => BrowserCleanup

                            new PrivacySubgroup
                            {
                                // The InternetExplorer group has Id 5. Its first subgroup,
                                // BrowserCleanup, gets Id 16 and Order 1.
                                Id = ++privacySubgroupIndex,
                                Order = privacySubgroupOrder = 1,
                                Title = "sysprivacy_subgroup_BrowserCleanup",
                                Settings = new System.Collections.ObjectModel.ObservableCollection<PrivacySetting>
                                               {
                                                    #region InternetExplorer => BrowserCleanup => DisableIntegratedWindowsAuthentication

                                                    new PrivacySetting
                                                    {
                                                        // Setting 51, Order 1. It sets no HelpText, so that
                                                        // property keeps its default; settings 63 and 64
                                                        // also leave it unset.
                                                        Id= ++privacySettingIndex,
                                                        Order= privacySettingOrder = 1,
                                                        Title = "sysprivacy_setting_DisableIntegratedWindowsAuthentication",
                                                        Registries =    new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // EnableNegotiate, in the per-user Internet Settings
                                                                                    // key, is 0 on and 1 off. The same key also holds
                                                                                    // DisableCachingOfSSLPages (setting 55) and
                                                                                    // CertificateRevocation (setting 63).
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings",
                                                                                    Key = "EnableNegotiate",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 0,
                                                                                    OffValue = 1
                                                                                }
                                                                        }
                                                    },

                                                    #endregion

                                                    #region InternetExplorer => BrowserCleanup => DontSaveEntryForms
                                                       new PrivacySetting
                                                        {
                                                            Id= ++privacySettingIndex,
                                                            Order= ++privacySettingOrder,
                                                            Title = "sysprivacy_setting_DontSaveEntryForms",
                                                            HelpText = "sysprivacy_setting_DisablingThisSettingWillPreventAccessingInformation_hover",
                                                           Registries = new List<RegistryInfo>
                                                                            {
                                                                                new RegistryInfo
                                                                                    {
                                                                                        // Setting 52, Order 2. Value names may contain
                                                                                        // spaces, as "Use FormSuggest" does. The same value
                                                                                        // name is written under two different per-user keys,
                                                                                        // both as REG_SZ text with no on and yes off.
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"Software\Microsoft\Internet Explorer\Main",
                                                                                        Key = "Use FormSuggest",
                                                                                        KeyType = KeyTypes.REG_SZ,
                                                                                        OnValue = "no",
                                                                                        OffValue = "yes"
                                                                                    },
                                                                          new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppContainer\Storage\microsoft.microsoftedge_8wekyb3d8bbwe\MicrosoftEdge\Main",
                                                                                    Key = "Use FormSuggest",
                                                                                    KeyType = KeyTypes.REG_SZ,
                                                                                    OnValue = "no",
                                                                                    OffValue = "yes"
                                                                                }
                                                                            }
                                                        },
                                                        #endregion

                                                      #region InternetExplorer => BrowserCleanup => DontSavePasswords

                                                        new PrivacySetting
                                                        {
                                                            Id= ++privacySettingIndex,
                                                            Order= ++privacySettingOrder,
                                                            Title = "sysprivacy_setting_DontSavePasswords",
                                                            HelpText = "sysprivacy_setting_DisablingThisSettingWillPreventAccessingPasswords_hover",
                                                           Registries = new List<RegistryInfo>
                                                                            {
                                                                                new RegistryInfo
                                                                                    {
                                                                                        // Setting 53, Order 3. It has the same shape as
                                                                                        // setting 52: the value name FormSuggest Passwords
                                                                                        // under the same two keys, with the same no-on and
                                                                                        // yes-off text pair.
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"Software\Microsoft\Internet Explorer\Main",
                                                                                        Key = "FormSuggest Passwords",
                                                                                        KeyType = KeyTypes.REG_SZ,
                                                                                        OnValue = "no",
                                                                                        OffValue = "yes"
                                                                                    },
                                                                            new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppContainer\Storage\microsoft.microsoftedge_8wekyb3d8bbwe\MicrosoftEdge\Main",
                                                                                    Key = "FormSuggest Passwords",
                                                                                    KeyType = KeyTypes.REG_SZ,
                                                                                    OnValue = "no",
                                                                                    OffValue = "yes"
                                                                                }
                                                                            }
                                                        },

                                                        #endregion

                                                    #region InternetExplorer => BrowserCleanup => CleanWebsiteCacheWhenClosing
                                                        new PrivacySetting
                                                        {
                                                            Id= ++privacySettingIndex,
                                                            Order= ++privacySettingOrder,
                                                            Title = "sysprivacy_setting_CleanWebsiteCacheWhenClosing",
                                                            HelpText = "sysprivacy_setting_TurningThisFeatureOffWill_hover",
                                                           Registries = new List<RegistryInfo>
                                                                            {
                                                                                new RegistryInfo
                                                                                    {
                                                                                        // Setting 54, Order 4. Persistent, under the Cache
                                                                                        // subkey of Internet Settings, is 0 on and 1 off.
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Cache",
                                                                                        Key = "Persistent",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 0,
                                                                                        OffValue = 1
                                                                                    }
                                                                            }
                                                        },
                                                        #endregion

                                                    #region InternetExplorer => BrowserCleanup => DontCacheHttpsWebsites
                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DontCacheHttpsWebsites",
                                                        HelpText = "sysprivacy_setting_DisablingThisSettingWillPreventFromSaving_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 55, Order 5, the last in BrowserCleanup.
                                                                                    // DisableCachingOfSSLPages is 1 on and 0 off.
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings",
                                                                                    Key = "DisableCachingOfSSLPages",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 1,
                                                                                    OffValue = 0
                                                                                }
                                                                        }
                                                    }

                                                    #endregion
                                               }
                            },

                            #endregion

                            #region InternetExplorer => InternetExplorerConfigurations

                            new PrivacySubgroup
                            {
                                Id = ++privacySubgroupIndex,
                                Order = ++privacySubgroupOrder,
                                Title = "sysprivacy_subgroup_InternetExplorerConfigurations",
                                Settings = new System.Collections.ObjectModel.ObservableCollection<PrivacySetting>
                                               {
                                                    #region InternetExplorer => InternetExplorerConfigurations => BlockPopUps
                                                       new PrivacySetting
                                                        {
                                                            // InternetExplorerConfigurations gets subgroup Id 17
                                                            // and Order 2. Its first setting is Id 56, with
                                                            // Order reset to 1.
                                                            Id= ++privacySettingIndex,
                                                            Order= privacySettingOrder = 1,
                                                            Title = "sysprivacy_setting_BlockPopUps",
                                                            HelpText = "sysprivacy_setting_ThisSettingTurnsOnPopup_hover",
                                                           Registries = new List<RegistryInfo>
                                                                            {
                                                                                new RegistryInfo
                                                                                    {
                                                                                        // PopupMgr, under the per-user New Windows key, is 1
                                                                                        // on and 0 off.
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"Software\Microsoft\Internet Explorer\New Windows",
                                                                                        Key = "PopupMgr",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 1,
                                                                                        OffValue = 0
                                                                                    }
                                                                            }
                                                        },
                                                        #endregion

                                                    #region InternetExplorer => InternetExplorerConfigurations => DontSendEdgeErrorsReports
                                                     new PrivacySetting
                                                        {
                                                            Id= ++privacySettingIndex,
                                                            Order= ++privacySettingOrder,
                                                            Title = "sysprivacy_setting_DontSendEdgeErrorsReports",
                                                            HelpText = "sysprivacy_setting_WhenThisSettingIsTurnedOnItWillStop_hover",
                                                           Registries = new List<RegistryInfo>
                                                                            {
                                                                                new RegistryInfo
                                                                                    {
                                                                                        // Setting 57, Order 2. IEWatsonDisabled has an on
                                                                                        // value only. The same per-user Main key also
                                                                                        // receives the FormSuggest values from settings 52
                                                                                        // and 53.
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"Software\Microsoft\Internet Explorer\Main",
                                                                                        Key = "IEWatsonDisabled",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 1
                                                                                    }
                                                                            }
                                                        },
                                                        #endregion

                                                    #region InternetExplorer => InternetExplorerConfigurations => DontShowSuggestedSitesInTheAddressBar
                                                    new PrivacySetting
                                                    {
                                                        Id= ++privacySettingIndex,
                                                        Order= ++privacySettingOrder,
                                                        Title = "sysprivacy_setting_DontShowSuggestedSitesIn",
                                                        HelpText = "sysprivacy_setting_AsYouTypeInTheAddressBar_hover",
                                                       Registries = new List<RegistryInfo>
                                                                        {
                                                                            new RegistryInfo
                                                                                {
                                                                                    // Setting 58, Order 3, has two per-user DWORD
                                                                                    // entries, both 0 on and 1 off. The second one
                                                                                    // targets a ServiceUI subkey under the same storage
                                                                                    // path.
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppContainer\Storage\microsoft.microsoftedge_8wekyb3d8bbwe\MicrosoftEdge\Main",
                                                                                    Key = "ShowSearchSuggestionsGlobal",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 0,
                                                                                    OffValue = 1
                                                                                },
                                                                            new RegistryInfo
                                                                                {
                                                                                    RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                    Path = @"Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppContainer\Storage\microsoft.microsoftedge_8wekyb3d8bbwe\MicrosoftEdge\ServiceUI\ShowSearchHistory",
                                                                                    Key = "",
                                                                                    KeyType = KeyTypes.REG_DWORD,
                                                                                    OnValue = 0,
                                                                                    OffValue = 1
                                                                                }
                                                                        }
                                                    },
                                                    #endregion

                                                    #region InternetExplorer => InternetExplorerConfigurations => DisableInprivateFilteringInEdge

                                                    new PrivacySetting
                                                        {
                                                            Id= ++privacySettingIndex,
                                                            Order= ++privacySettingOrder,
                                                            Title = "sysprivacy_setting_DisableInprivateFilteringInEdge",
                                                            HelpText = "sysprivacy_setting_InPrivateFilteringHelpsUsersControl_hover",
                                                           Registries = new List<RegistryInfo>
                                                                            {
                                                                                new RegistryInfo
                                                                                    {
                                                                                        // Setting 59, Order 4. DisableInPrivateBlocking sits
                                                                                        // under a per-user policy key and, unlike most
                                                                                        // policy-path entries here, also has an off value,
                                                                                        // 0.
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"Software\Policies\Microsoft\Internet Explorer\Safety\PrivacIE",
                                                                                        Key = "DisableInPrivateBlocking",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 1,
                                                                                        OffValue = 0
                                                                                    }
                                                                            }
                                                        },
                                                        #endregion

                                                    #region InternetExplorer => InternetExplorerConfigurations => DisableSearchAndWebsiteSuggestions

                                                    new PrivacySetting
                                                        {
                                                            Id= ++privacySettingIndex,
                                                            Order= ++privacySettingOrder,
                                                            Title = "sysprivacy_setting_DisableSearchAndWebsiteSuggestions",
                                                            HelpText = "sysprivacy_setting_ThisSettingAllowsYouToPreventWindowsSearch_hover",
                                                           Registries = new List<RegistryInfo>
                                                                            {
                                                                                new RegistryInfo
                                                                                    {
                                                                                        // Setting 60, Order 5. AutoSuggest is REG_SZ text,
                                                                                        // no on and yes off, the same text pair used by the
                                                                                        // FormSuggest entries.
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"Software\Microsoft\Windows\CurrentVersion\Explorer\AutoComplete",
                                                                                        Key = "AutoSuggest",
                                                                                        KeyType = KeyTypes.REG_SZ,
                                                                                        OnValue = "no",
                                                                                        OffValue = "yes"
                                                                                    },
                                                                            }
                                                        },
                                                        #endregion

                                                    #region InternetExplorer => InternetExplorerConfigurations => DisableGeolocationSupport

                                                    new PrivacySetting
                                                        {
                                                            Id= ++privacySettingIndex,
                                                            Order= ++privacySettingOrder,
                                                            Title = "sysprivacy_setting_DisableGeolocationSupport",
                                                            HelpText = "sysprivacy_setting_TurningThisSettingOnWillPrevent_hover",
                                                           Registries = new List<RegistryInfo>
                                                                            {
                                                                                new RegistryInfo
                                                                                    {
                                                                                        // Setting 61, Order 6, the last in this subgroup,
                                                                                        // writes under both root keys. BlockAllWebsites is
                                                                                        // per-user. PolicyDisableGeolocation and
                                                                                        // SensorPermissionState are machine-wide, and
                                                                                        // PolicyDisableGeolocation has an on value only.
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"Software\Microsoft\Internet Explorer\Geolocation",
                                                                                        Key = "BlockAllWebsites",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 1,
                                                                                        OffValue = 0
                                                                                    },
                                                                 new RegistryInfo
                                                                                    {
                                                                                        RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                        Path = @"SOFTWARE\Policies\Microsoft\Internet Explorer\Geolocation",
                                                                                        Key = "PolicyDisableGeolocation",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 1
                                                                                    },
                                                                                new RegistryInfo
                                                                                    {
                                                                                          RootKey = RootKeys.HKEY_LOCAL_MACHINE,
                                                                                        Path = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Sensor\Overrides\{BFA794E4-F964-4FDB-90F6-51056BFE4B44}",
                                                                                        Key = "SensorPermissionState",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 0,
                                                                                        OffValue = 1
                                                                                    }
                                                                            }
                                                        }
                                                    #endregion
                                               }
                            },

                            #endregion

                            #region InternetExplorer => Security

                            new PrivacySubgroup
                            {
                                Id = ++privacySubgroupIndex,
                                Order = ++privacySubgroupOrder,
                                Title = "sysprivacy_subgroup_Security",
                                Settings = new System.Collections.ObjectModel.ObservableCollection<PrivacySetting>
                                               {
                                                    #region InternetExplorer => Security => DisableActivexControls
                                                         new PrivacySetting
                                                        {
                                                            // InternetExplorer's Security subgroup gets Id 18
                                                            // and Order 3. It shares its Title key with
                                                            // OperatingSystem's Security subgroup (Id 6), so
                                                            // only the Ids tell them apart. Its first setting is
                                                            // Id 62, with Order reset to 1.
                                                            Id= ++privacySettingIndex,
                                                            Order= privacySettingOrder = 1,
                                                            Title = "sysprivacy_setting_DisableActivexControls",
                                                            HelpText = "sysprivacy_setting_StopsActiveXControlsFromWorkingOnline_hover",
                                                           Registries = new List<RegistryInfo>
                                                                            {
                                                                                new RegistryInfo
                                                                                    {
                                                                                        // Value names under Zones\3 are strings made of
                                                                                        // digits, passed as string Keys rather than numbers.
                                                                                        // All three entries are 3 on. The off values differ:
                                                                                        // 1 for the first entry and 0 for the other two.
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\3",
                                                                                        Key = "1001",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 3,
                                                                                        OffValue = 1
                                                                                    },
                                                                                new RegistryInfo
                                                                                    {
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\3",
                                                                                        Key = "1200",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 3,
                                                                                        OffValue = 0
                                                                                    },
                                                                                 new RegistryInfo
                                                                                    {
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\3",
                                                                                        Key = "1405",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 3,
                                                                                        OffValue = 0
                                                                                    }
                                                                            }
                                                        },
                                                        #endregion

                                                    #region InternetExplorer => Security =>  CheckForRevokedServerCertificates
                                                        new PrivacySetting
                                                        {
                                                            Id= ++privacySettingIndex,
                                                            Order= ++privacySettingOrder,
                                                            Title = "sysprivacy_setting_CheckForRevokedServerCertificates",
                                                           Registries = new List<RegistryInfo>
                                                                            {
                                                                                new RegistryInfo
                                                                                    {
                                                                                        // Setting 63, Order 2, has no HelpText.
                                                                                        // CertificateRevocation is 1 on and 0 off, in the
                                                                                        // same Internet Settings key as EnableNegotiate.
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings",
                                                                                        Key = "CertificateRevocation",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 1,
                                                                                        OffValue = 0
                                                                                    }
                                                                            }
                                                        },
                                                        #endregion

                                                    #region InternetExplorer => Security => CheckForPublishersCertificateRevocation
                                                        new PrivacySetting
                                                        {
                                                            Id= ++privacySettingIndex,
                                                            Order= ++privacySettingOrder,
                                                            Title = "sysprivacy_setting_CheckForPublishersCertificateRevocation",
                                                           Registries = new List<RegistryInfo>
                                                                            {
                                                                                new RegistryInfo
                                                                                    {
                                                                                        // Setting 64, Order 3, the last in InternetExplorer,
                                                                                        // has no HelpText. Both State values are decimal
                                                                                        // integer literals for a REG_DWORD entry, and they
                                                                                        // differ from each other.
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"Software\Microsoft\Windows\CurrentVersion\WinTrust\Trust Providers\Software Publishing",
                                                                                        Key = "State",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 146432,
                                                                                        OffValue = 146944
                                                                                    }
                                                                            }
                                                        }
                                                        #endregion
                                               }
                            }

                            #endregion
                        }
                    },

                    #endregion

                    #region Apps

                    new PrivacyGroup
                    {
                        Id = ++privacyGroupIndex,
                        Order = ++privacyOrder,
                        Icon = "../velrarenImages/apps.png",
                        Title =  "sysprivacy_group_Apps",
                        Subgroups = new System.Collections.ObjectModel.ObservableCollection<PrivacySubgroup>
                        {
                            #region Apps => WindowsExplorer

                            new PrivacySubgroup
                            {
                                // The Apps group, Id 6, is the last group. Its only subgroup gets
                                // Id 19 and Order 1, leaving the subgroup counter at 19 when the
                                // tree is finished.
                                Id = ++privacySubgroupIndex,
                                Order = privacySubgroupOrder = 1,
                                Title = "sysprivacy_subgroup_WindowsExplorer",
                                Settings = new System.Collections.ObjectModel.ObservableCollection<PrivacySetting>
                                               {
                                                    #region Apps => WindowsExplorer => ShowHiddenFilesFoldersOrDrives
                                                       new PrivacySetting
                                                        {
                                                            // Setting 65, Order 1, the first of four. Hidden,
                                                            // under Explorer Advanced, is 1 on and 2 off, and no
                                                            // other entry in the tree uses that pair.
                                                            Id= ++privacySettingIndex,
                                                            Order= privacySettingOrder = 1,
                                                            Title = "sysprivacy_setting_ShowHiddenFilesFoldersOr",
                                                            HelpText = "sysprivacy_setting_LetsYouAccessHiddenFiles_hover",
                                                           Registries = new List<RegistryInfo>
                                                                            {
                                                                                new RegistryInfo
                                                                                    {
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
                                                                                        Key = "Hidden",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 1,
                                                                                        OffValue = 2
                                                                                    }
                                                                            }
                                                        },
                                                        #endregion

                                                    #region Apps => WindowsExplorer => DontCacheThumbnailPictures
                                                      new PrivacySetting
                                                        {
                                                            Id= ++privacySettingIndex,
                                                            Order= ++privacySettingOrder,
                                                            Title = "sysprivacy_setting_DontCacheThumbnailPictures",
                                                            HelpText = "sysprivacy_setting_IfYouTurnOnThisSettingFileExplorer_hover",
                                                           Registries = new List<RegistryInfo>
                                                                            {
                                                                                new RegistryInfo
                                                                                    {
                                                                                        // Setting 66, Order 2. IconsOnly, in the same
                                                                                        // Advanced key, is 1 on and 0 off.
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
                                                                                        Key = "IconsOnly",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 1,
                                                                                        OffValue = 0
                                                                                    }
                                                                            }
                                                        },
                                                        #endregion

                                                    #region Apps => WindowsExplorer => DontShowSearchSuggestionsInTheSearchBox
                                                        new PrivacySetting
                                                        {
                                                            Id= ++privacySettingIndex,
                                                            Order= ++privacySettingOrder,
                                                            Title = "sysprivacy_setting_DontShowSearchSuggestionsIn",
                                                            HelpText = "sysprivacy_setting_DisablesSuggestingRecentQueriesFor_hover",
                                                           Registries = new List<RegistryInfo>
                                                                            {
                                                                                  new RegistryInfo
                                                                                    {
                                                                                        // Setting 67, Order 3. DisableSearchBoxSuggestions
                                                                                        // sits under a per-user policy key and has an on
                                                                                        // value only.
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"SOFTWARE\Policies\Microsoft\Windows\Explorer",
                                                                                        Key = "DisableSearchBoxSuggestions",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 1
                                                                                    }
                                                                            }
                                                        },
                                                        #endregion

                                                    #region Apps => WindowsExplorer =>  StopCollectingInformationAboutRunningPrograms
                                                            new PrivacySetting
                                                        {
                                                            Id= ++privacySettingIndex,
                                                            Order= ++privacySettingOrder,
                                                            Title = "sysprivacy_setting_StopCollectingInformationAboutRunning",
                                                            HelpText = "sysprivacy_setting_IfYouTurnOnThisSettingTheSystem_hover",
                                                           Registries = new List<RegistryInfo>
                                                                            {
                                                                                new RegistryInfo
                                                                                    {
                                                                                        // Setting 68, Order 4, the last in the tree, leaves
                                                                                        // privacySettingIndex at 68. Start_TrackDocs is 0 on
                                                                                        // and 1 off, in the same Advanced key as settings 65
                                                                                        // and 66.
                                                                                        RootKey = RootKeys.HKEY_CURRENT_USER,
                                                                                        Path = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
                                                                                        Key = "Start_TrackDocs",
                                                                                        KeyType = KeyTypes.REG_DWORD,
                                                                                        OnValue = 0,
                                                                                        OffValue = 1
                                                                                    }
                                                                            }
                                                        }
                                                        #endregion

                                               }
                            },

                            #endregion

                        }
                    }
                #endregion
                };

                // Reached only when every lookup and initializer succeeded. The caller gets the
                // full six-group tree; a task-based setting holds null Tasks wherever pruning
                // emptied its list.
                return privacyParameters;

            }
            catch (Exception ex)
            {
                // Catches any exception thrown in the try, whether from a scheduler lookup or from
                // an initializer. It passes the exception, with a label naming this class and
                // method, to the shared log helper.
                velraren.SDK.Helper.Helper.WriteLogEntries(ex, "PrivacyDBHelper => InitializePrivacyParameters ");
                // Returns an empty, non-null collection instead of rethrowing, so callers get zero
                // groups rather than an exception or null. Nothing from the partly built tree is
                // returned.
                return new System.Collections.ObjectModel.ObservableCollection<PrivacyGroup>();
            }
        }
    }
}
