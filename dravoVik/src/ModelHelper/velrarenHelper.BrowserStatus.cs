using System;
using dravoVik.Models;

namespace dravoVik.ModelHelper
{
    public partial class velrarenHelper
    {
        /// <summary>
        /// Which of the five supported browsers are installed (read through the SDK).
        /// </summary>
        public BrowserStatus GetBrowserInstallationStatus()
        {
            var status = new BrowserStatus();
            try
            {
                status.Chrome = bfp.IsChromeBrowserInstalled();
                status.Firefox = bfp.IsFirefoxBrowserInstalled();
                status.Opera = bfp.IsOperaBrowserInstalled();
                status.IE = bfp.IsIEBrowserInstalled();
                status.Edge = bfp.IsMicrosoftEdgeBrowserInstalled();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => GetBrowserInstallationStatus");
            }
            return status;
        }

        /// <summary>
        /// Once fingerprint protection is turned off for a browser, a fingerprint command still
        /// waiting in Config CommandArgs (change...fp / switch...on from the browser extension)
        /// is dropped, so the next start does not replay it and turn protection back on.
        /// </summary>
        public void CleanUpFaileddFPCommands()
        {
            try
            {
                string commandArgs = configKeyHelper.GetAppValue(Constants.ConfigKey.CommandArgs);
                if (!string.IsNullOrWhiteSpace(commandArgs)
                    && (commandArgs.IndexOf("fp", StringComparison.OrdinalIgnoreCase) >= 0
                        || commandArgs.IndexOf("-action=switch", StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    configKeyHelper.Update(Constants.ConfigKey.CommandArgs, string.Empty);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "velrarenHelper => CleanUpFaileddFPCommands");
            }
        }
    }
}
