using System.Collections.Generic;

namespace Priroto.TrackOFF.Model
{
    /// <summary>
    /// One system-privacy setting: the registry values and scheduled tasks it switches, and whether it
    /// is on now (IsChecked), was on when read (IsCheckedOriginal) and at the last timed check (IsCheckedTimer).
    /// </summary>
    public class PrivacySetting
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string HelpText { get; set; }

        public int Order { get; set; }

        public bool IsRestart { get; set; }

        public bool IsChecked { get; set; }

        public bool IsCheckedOriginal { get; set; }

        public bool IsCheckedTimer { get; set; }

        public List<RegistryInfo> Registries { get; set; }

        public List<TaskInfo> Tasks { get; set; }
    }
}
