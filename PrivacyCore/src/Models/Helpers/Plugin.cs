/*
 * Holds seven string properties, ID and six abbreviated fields, with no behavior.
 */
namespace PrivacyCore.Models.Helpers
{
    public class Plugin
    {
        public string ID { get; set; }
        public string PN { get; set; }
        public string PFN { get; set; }
        public string PD { get; set; }
        public string MD { get; set; }
        public string MS { get; set; }
        public string MT { get; set; }
    }
}
