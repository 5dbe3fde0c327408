/*
 * Plain data holder with eight string properties and one bool property, IM; it has no logic and
 * sets no defaults.
 */
namespace velraren.SDK.Model
{
    public class ChromeInformation
    {
        public string UA { get; set; }

        public string PN { get; set; }

        public string PFN { get; set; }

        public string PD { get; set; }

        public string MD { get; set; }

        public string MS { get; set; }

        public string MT { get; set; }

        public string PR { get; set; }

        public bool IM { get; set; }
    }
}
