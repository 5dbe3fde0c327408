using PrivacyCore.DBHelper;
using PrivacyCore.Helper;
using PrivacyCore.Models.Enum;

namespace PrivacyCore
{
    /// <summary>
    /// The helpers of one product, built once per process and reached through Instance. Instance is
    /// set before the helpers are built, because their constructors read it (the connection string,
    /// the whitelist, the product).
    /// </summary>
    public class PrivacyCore
    {
        public static PrivacyCore Instance { get; private set; }

        public Products Product { get; }
        public CommonHelper CommonHelper { get; }
        public LogHelper LogHelper { get; }
        public RegistryHelper RegistryHelper { get; }
        public WhitelistHelper WhitelistHelper { get; }
        public ConfigHelper ConfigHelper { get; }
        public TrackingHelper TrackingHelper { get; }
        public InterceptHelper InterceptHelper { get; }
        public DomainCategory DomainCategory { get; }
        public CommonDbHelper CommonDbHelper { get; }

        public PrivacyCore(Products product)
        {
            Instance = this;
            Product = product;
            CommonHelper = new CommonHelper(product);
            LogHelper = new LogHelper(CommonHelper);
            RegistryHelper = new RegistryHelper(CommonHelper);
            WhitelistHelper = new WhitelistHelper(CommonHelper);
            ConfigHelper = new ConfigHelper(CommonHelper);
            TrackingHelper = new TrackingHelper(CommonHelper);
            InterceptHelper = new InterceptHelper(CommonHelper);
            DomainCategory = new DomainCategory();
            CommonDbHelper = new CommonDbHelper(CommonHelper);
        }

        public string GetAppName()
        {
            return CommonHelper.GetAppName();
        }

        public string GetLocalAppProductFolderPath()
        {
            return CommonHelper.GetLocalAppDataPath();
        }
    }
}
