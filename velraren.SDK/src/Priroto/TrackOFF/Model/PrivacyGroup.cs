using System.Collections.ObjectModel;

namespace Priroto.TrackOFF.Model
{
    /// <summary>
    /// A catalogue group: its own settings and its subgroups (each null when there are none), whether
    /// it is the open tab of the preferences list, and its counts of settings and checked settings.
    /// </summary>
    public class PrivacyGroup : PrivacyGroupBase
    {
        public ObservableCollection<PrivacySetting> Settings { get; set; }

        public ObservableCollection<PrivacySubgroup> Subgroups { get; set; }

        public bool IsSelectedTab { get; set; }

        public int TotalSettingsCount { get; set; }

        public int CheckedSettingsCount { get; set; }
    }
}
