using System;

namespace UninstallExtension.UI
{
    /// <summary>
    /// Started as "UninstallExtension.UI.exe --ui=false --chrome=&lt;extension id&gt;" (or --opera=&lt;extension id&gt;,
    /// --firefox=&lt;extension file&gt;): closes that browser and removes the extension. There is no window, so --ui
    /// changes nothing. Exit code 0 when every removal succeeded, 1 otherwise.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            try
            {
                var removed = true;
                foreach (var arg in args)
                {
                    var value = arg.Substring(arg.IndexOf('=') + 1);
                    if (arg.StartsWith("--chrome="))
                    {
                        ExtensionHelper.ShutdownBrowserProcess("chrome.exe");
                        removed &= ExtensionHelper.ChromeRemoveExtension(value);
                    }
                    else if (arg.StartsWith("--opera="))
                    {
                        ExtensionHelper.ShutdownBrowserProcess("opera.exe");
                        removed &= ExtensionHelper.OperaRemoveExtension(value);
                    }
                    else if (arg.StartsWith("--firefox="))
                    {
                        ExtensionHelper.ShutdownBrowserProcess("firefox.exe");
                        removed &= ExtensionHelper.FirefoxRemoveExtension(value);
                    }
                }

                return removed ? 0 : 1;
            }
            catch (Exception)
            {
                return 1;
            }
        }
    }
}
