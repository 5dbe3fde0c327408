using System;
using System.Diagnostics;
using System.IO;

namespace PrivacyAppHelper.Helper
{
    /// <summary>
    /// Closes the running application by starting CheckAppInstance.exe, installed beside this
    /// program, which signals the application's close event.
    /// </summary>
    public static class CheckappInstance
    {
        public static void CheckappInstanceToCloseApp()
        {
            try
            {
                string checkAppInstance = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CheckAppInstance.exe");
                using (Process process = Process.Start(checkAppInstance))
                {
                    process.WaitForExit();
                }
            }
            catch (Exception ex) { PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex); }
        }
    }
}
