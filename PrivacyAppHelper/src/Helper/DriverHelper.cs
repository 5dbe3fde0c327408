/*
 * Installs or uninstalls helper drivers and scripts for each name in Program._param, adding
 * defaults when the list is empty. The constructor does all the work. For each entry it sets the
 * batchDriverName field and calls RunBatchFiles. RunBatchFiles reads that field and picks a path
 * from the install or uninstall lookup based on Program.Operation. It then launches the file
 * through CommonHelper.RunFile with Generic.UserName and Generic.Password. Only "netfilter"
 * entries need an administrator or credentials checked by a security dialog. Failures are logged
 * and never reach the caller.
 */
using PrivacyCore;
using PrivacyCore.Helper;
using System;
using System.IO;
using System.Linq;

namespace PrivacyAppHelper.Helper
{
    public class DriverHelper
    {
        /// <summary>
        /// These fields keep the values from the last entry processed. RunBatchFiles overwrites the
        /// path and argument only when batchDriverName is non-empty.
        /// </summary>
        string batchDriverName = string.Empty;
        string filePath = string.Empty;
        string argument = string.Empty;
        string scriptPath = string.Empty;
        public DriverHelper()
        {
            try
            {
                // With no parameters, netfilter always comes first, followed by the product's
                // scripts. EllaLio gets the VPN driver and the native helper, Velraren the native
                // helper, and any other product the Chrome, Opera and Firefox hosts.
                if (Program._param.Count == 0) { Program._param.Add("netfilter"); if (Program.AppName == Products.EllaLio) { Program._param.Add("vpndriver"); Program._param.Add("extensionnativebat"); } else if (Program.AppName == Products.Velraren) { Program._param.Add("extensionnativebat"); } else { Program._param.Add("chromenativebat"); Program._param.Add("operanativebat"); Program._param.Add("firefoxnativebat"); } }
                // An entry like "--param=VpnDriver" yields "vpndriver" from the text after its
                // last '='. Any other entry is trimmed and lowercased as a whole. The "--param"
                // test runs before Trim, so an entry with leading spaces takes the plain branch.
                foreach (var item in Program._param)
                {
                    if (item.StartsWith("--param"))
                    {
                        batchDriverName = item.Trim().Split('=').LastOrDefault().ToLower();
                    }
                    else { batchDriverName = item.Trim().ToLower(); }

                    // If the user is not an administrator and ValidateUser returns false, this
                    // entry is skipped without a log message.
                    if (batchDriverName == "netfilter")
                    {
                        if (PrivacyCore.PrivacyCore.Instance.CommonHelper.IsUserAdministrator())
                        {
                            RunBatchFiles();
                        }
                        else
                        {
                            WindowsSecurityDialog windowsSecurityDialog = new WindowsSecurityDialog()
                            {
                                CaptionText = "Enter your credentials",
                                MessageText = "These credentials will be used to install batch files"
                            };
                            if (windowsSecurityDialog.ValidateUser())
                            {
                                RunBatchFiles();
                            }
                        }
                    }
                    else
                    {
                        RunBatchFiles();
                    }

                }

            }
            catch (Exception ex){ PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex); }
        }
        private void RunBatchFiles()
        {
            try
            {
                if (!String.IsNullOrEmpty(batchDriverName))
                {
                    // For "installdriver", the script runs through cmd.exe with "/c" and the path
                    // in quotes, so a path containing spaces stays a single argument. Any other
                    // Operation value runs the uninstall file directly with no argument.
                    if (Program.Operation == "installdriver")
                    {
                        scriptPath = this.GetBatchFilePath_ToInstallDriver(batchDriverName);
                        argument = "/c \"" + scriptPath + "\"";
                        filePath = "cmd.exe";
                    }
                    else
                    {
                        filePath = this.GetBatchFilePath_ToUninstallDriver(batchDriverName);
                        scriptPath = filePath; argument = string.Empty;
                    }
                }

                // A path that is empty or does not exist returns without running anything or
                // logging.
                if (!(File.Exists(scriptPath))) { return; }

                if (!String.IsNullOrEmpty(filePath))
                {
                    PrivacyCore.PrivacyCore.Instance?.CommonHelper?.RunFile(filePath, Generic.UserName, Generic.Password, argument);
                }
            }
            catch (Exception ex) { PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex); }
        }

        private string GetBatchFilePath_ToInstallDriver(string drivertype)
        {
            string batchFilePath = string.Empty;

            try
            {
                switch (drivertype)
                {
                    // The base folder is the HKLM "InstallLocation" value with its quotes
                    // stripped. The file name depends on OS bitness and GetAppName. For example,
                    // app name X on a 64-bit OS gives
                    // "<InstallLocation>\NetFilter\BatchFiles\InstallXSupportDrivers_x64.exe".
                    case "netfilter": string PG_InstallationPath = PrivacyCore.PrivacyCore.Instance?.RegistryHelper?.GetHKLMKeyValue("InstallLocation").String().Replace("\"", "");
                        string fileName = !Environment.Is64BitOperatingSystem ? "Install" + PrivacyCore.PrivacyCore.Instance.GetAppName() + "SupportDrivers_x86.exe" : "Install" + PrivacyCore.PrivacyCore.Instance.GetAppName() + "SupportDrivers_x64.exe";
                        batchFilePath = String.Format(@"{0}\NetFilter\BatchFiles\{1}", PG_InstallationPath, fileName); break;
                    case "vpndriver": string PG_InstallationPath1 = PrivacyCore.PrivacyCore.Instance?.RegistryHelper?.GetHKLMKeyValue("InstallLocation").ToString().Replace("\"", "");
                        batchFilePath = PG_InstallationPath1 + "\\open_vpn_driver\\addtapellalio.bat"; break;
                    // The browser and native helper hosts live under the local app product folder
                    // rather than InstallLocation.
                    case "chromenativebat": batchFilePath = PrivacyCore.PrivacyCore.Instance?.GetLocalAppProductFolderPath() + "\\Support\\ChromeExtension\\install_host.bat"; break;
                    case "operanativebat": batchFilePath = PrivacyCore.PrivacyCore.Instance?.GetLocalAppProductFolderPath() + "\\Support\\OperaExtension\\install_host.bat"; break;
                    case "firefoxnativebat": batchFilePath = PrivacyCore.PrivacyCore.Instance?.GetLocalAppProductFolderPath() + "\\Support\\MozillaExtension\\install_host.bat"; break;
                    case "extensionnativebat": batchFilePath = PrivacyCore.PrivacyCore.Instance?.GetLocalAppProductFolderPath() + "\\Support\\NativeHelper\\install_host.bat"; break;
                    // An unknown name leaves the path empty, so RunBatchFiles stops at its
                    // File.Exists check.
                    default: break;
                }
            }
            catch (Exception ex) { PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex); }
            // Returns an empty string if building the path threw.
            return batchFilePath;
        }

        

        private string GetBatchFilePath_ToUninstallDriver(string drivertype)
        {
            string batchFilePath = string.Empty;
            try
            {
                switch (drivertype)
                {
                    case "netfilter": string PG_InstallationPath = PrivacyCore.PrivacyCore.Instance?.RegistryHelper?.GetHKLMKeyValue("InstallLocation").ToString().Replace("\"", "");
                        // Unlike the install lookup, the uninstall name uses Program.AppName.Value
                        // instead of GetAppName. For example, it gives
                        // "UninstallXDriversAndFiles_x86.exe" on a 32-bit OS.
                        string fileName = !Environment.Is64BitOperatingSystem ? String.Format("Uninstall{0}DriversAndFiles_x86.exe", Program.AppName.Value) : String.Format("Uninstall{0}DriversAndFiles_x64.exe", Program.AppName.Value);
                        batchFilePath = String.Format(@"{0}\NetFilter\BatchFiles\{1}", PG_InstallationPath, fileName);
                        break;
                    case "vpndriver": string PG_InstallationPath1 = PrivacyCore.PrivacyCore.Instance?.RegistryHelper?.GetHKLMKeyValue("InstallLocation").ToString().Replace("\"", "");
                        batchFilePath = PG_InstallationPath1 + "\\open_vpn_driver\\removetapellalio.bat"; break;
                    case "chromenativebat": batchFilePath = PrivacyCore.PrivacyCore.Instance?.GetLocalAppProductFolderPath() + "\\Support\\ChromeExtension\\uninstall_host.bat"; break;
                    case "operanativebat": batchFilePath = PrivacyCore.PrivacyCore.Instance?.GetLocalAppProductFolderPath() + "\\Support\\OperaExtension\\uninstall_host.bat"; break;
                    case "firefoxnativebat": batchFilePath = PrivacyCore.PrivacyCore.Instance?.GetLocalAppProductFolderPath() + "\\Support\\MozillaExtension\\uninstall_host.bat"; break;
                    case "extensionnativebat": batchFilePath = PrivacyCore.PrivacyCore.Instance?.GetLocalAppProductFolderPath() + "\\Support\\NativeHelper\\uninstall_host.bat"; break;
                    default: break;
                }
            }
            catch (Exception ex) { PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex); }
            // Here this string serves as both the file to run and the path checked for existence.
            return batchFilePath;
        }
    }
}
