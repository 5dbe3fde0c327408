using velraren.SDK.Model;

namespace Priroto.TrackOFF.Model
{
    /// <summary>
    /// A registry value a setting writes: OnValue or OffValue, and Default (the value found before, null when absent).
    /// </summary>
    public class RegistryInfo
    {
        public RootKeys RootKey { get; set; }

        public string Path { get; set; }

        public string Key { get; set; }

        public KeyTypes KeyType { get; set; }

        public object OnValue { get; set; }

        public object OffValue { get; set; }

        public object Default { get; set; }
    }
}
