/*
 * A catalogue subgroup: the shared group fields plus its own settings.
 */
using System.Collections.ObjectModel;

namespace Priroto.TrackOFF.Model
{
    public class PrivacySubgroup : PrivacyGroupBase
    {
        public ObservableCollection<PrivacySetting> Settings { get; set; }
    }
}
