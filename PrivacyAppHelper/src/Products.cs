namespace PrivacyAppHelper
{
    /// <summary>
    /// The product names this program is started with (first argument). Program.ToCoreProduct
    /// maps them to the PrivacyCore products.
    /// </summary>
    public enum Products
    {
        EllaLio,
        Velraren,
        MIDALIN,
        PrivacyGuardian,
        VelrarenSecureBrowser,
        MIDALINSecureBrowser,
        EvviriaSecureBrowser
    }
}
