
/*
 * Data holder pairing a Browsers value with an ExtensionID string; it has no logic.
 */
namespace velraren.SDK.Model
{
    public class ObfuscationRequest
    {
        public Browsers Browser { get; set; }

        public string ExtensionID { get; set; }
    }
}
