using System;
using System.IO;

namespace TrackOffSupport
{
    public static class Helper
    {
        /// <summary>
        /// Appends the failure to ErrorLog.txt in the TrackOffSupport folder of the local
        /// application data. Callers decide whether a failure is worth logging (debugLogging).
        /// </summary>
        public static void WriteLogEntries(Exception ex, string method)
        {
            try
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TrackOffSupport");
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "ErrorLog.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + method + ": " + ex + Environment.NewLine);
            }
            catch
            {
                // Logging must never raise a failure of its own.
            }
        }
    }
}
