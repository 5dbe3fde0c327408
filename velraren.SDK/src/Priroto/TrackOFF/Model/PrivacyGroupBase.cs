namespace Priroto.TrackOFF.Model
{
    /// <summary>
    /// What a privacy group and a subgroup share: keys of their title, help text and icon, and their place.
    /// </summary>
    public class PrivacyGroupBase
    {
        public enum PrivacyGroupEnums
        {
            RecommendationSettings = 1
        }

        public int Id { get; set; }

        public string Title { get; set; }

        public string HelpText { get; set; }

        public string Icon { get; set; }

        public int Order { get; set; }
    }
}
