using System.Collections.ObjectModel;

namespace Priroto.TrackOFF.Model
{
    /// <summary>
    /// A catalogue group: its own settings and its subgroups (each null when there are none).
    /// </summary>
    public class PrivacyGroup : PrivacyGroupBase
    {
        public ObservableCollection<PrivacySetting> Settings { get; set; }

        public ObservableCollection<PrivacySubgroup> Subgroups { get; set; }
    }
}
