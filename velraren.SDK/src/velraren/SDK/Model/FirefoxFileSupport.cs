/*
 * Data holder pairing UA with IsUAAuto, which is a string, not a bool.
 */
namespace velraren.SDK.Model
{
    public class FirefoxFileSupport
    {
        public string UA { get; set; }

        public string IsUAAuto { get; set; }
    }
}
