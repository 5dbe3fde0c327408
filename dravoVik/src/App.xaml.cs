using dravoVik;
using dravoVik.ModelHelper;
using lilNET;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Helper = dravoVik.ModelHelper.Helper;
using RegistryHelper = velraren.SDK.Helper.RegistryHelper;

namespace velraren
{
    /// <summary>
    /// The application: reads the language, loads its strings and shows the dashboard.
    /// Arguments: -minimizedBoot (started at logon), -action=... (see velrarenDashboard.ExecuteCommandArguments).
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The application's merged dictionaries, copied here by the dashboard.
        /// </summary>
        public static Collection<ResourceDictionary> styleResources = new Collection<ResourceDictionary>();

        /// <summary>
        /// The LCID of the language in use (velrarenLanguages).
        /// </summary>
        public static int languageInteger = (int)velrarenLanguages.English;

        public IEnumerable<string> Args { get; private set; } = new string[0];

        /// <summary>
        /// The language of the installation (HKLM uninstall key, InstallerLanguage).
        /// </summary>
        public velrarenLanguages Options { get; private set; } = velrarenLanguages.English;

        public ResourceDictionary languageDictionary = new ResourceDictionary();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Args = e.Args;
            try
            {
                int language;
                RegistryKey uninstallKey = RegistryHelper.InitializeRegistry();
                if (int.TryParse(Convert.ToString(uninstallKey?.GetValue(Constants.RegistryPath.InstallerLanguage)), out language)
                    && Enum.IsDefined(typeof(velrarenLanguages), language))
                {
                    Options = (velrarenLanguages)language;
                }
                uninstallKey?.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "App => OnStartup");
            }
            SetLanguageDictionary(Options);
            MainWindow = new velrarenDashboard();
            MainWindow.Show();
        }

        /// <summary>
        /// Loads the strings of the language. Only the English strings ship, so every language reads them.
        /// </summary>
        public void SetLanguageDictionary(velrarenLanguages language)
        {
            languageInteger = (int)language;
            languageDictionary = (ResourceDictionary)FindResource("LanguageEnglish");
        }

        /// <summary>
        /// Stores the language of the installation, read at the next start.
        /// </summary>
        public static void UpdateLanguageRegistryEntry(velrarenLanguages language)
        {
            try
            {
                RegistryKey uninstallKey = RegistryHelper.InitializeRegistry();
                uninstallKey?.SetValue(Constants.RegistryPath.InstallerLanguage, Convert.ToString((int)language));
                uninstallKey?.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "App => UpdateLanguageRegistryEntry");
            }
        }

        /// <summary>
        /// Creates the licence objects of lilNET that AlphaHelper works with. Called by the dashboard
        /// once the licence file and registry key are in place (MoveAlphaLicenseFromTest).
        /// </summary>
        public static void CreateAlphaLicensing()
        {
            try
            {
                AlphaHelper.settings = new LicenseLogicAndAccountSettings();
                AlphaHelper.callbacks = new LicenseLogicAndAccountCallbacks();
                AlphaHelper.cplSettings = new CrossProductLicensingSettingsImpl();
                AlphaHelper.cplCallbacks = new CrossProductLicensingCallbacks();
                AlphaHelper.licLogic = new LicenseLogic(AlphaHelper.settings, AlphaHelper.callbacks);
                AlphaHelper.account = new Account(AlphaHelper.settings, AlphaHelper.callbacks);
                AlphaHelper.crossProductLicensing = new CrossProductLicensing(AlphaHelper.cplSettings, AlphaHelper.cplCallbacks);
                AlphaHelper.evr = new EventRouting();
                AlphaHelper.ckHelper = new velraren.ModelHelper.ConfigKeyHelper();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "App => CreateAlphaLicensing");
            }
        }
    }
}
