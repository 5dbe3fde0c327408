using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace velraren.SDK.Helper
{
    /// <summary>
    /// Full executable paths of the running processes, and their file names ("chrome.exe"), which the
    /// dashboard's browser checks look for; processes whose image cannot be read are skipped.
    /// </summary>
    public static class ProcessFileNameFinderClass
    {
        public static HashSet<string> GetAllRunningProcessFilePaths()
        {
            var paths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    string fileName = process.MainModule?.FileName;
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        paths.Add(fileName);
                        paths.Add(Path.GetFileName(fileName));
                    }
                }
                catch (Exception)
                {
                    // Another user's or an exited process: its image is not readable.
                }
                finally
                {
                    process.Dispose();
                }
            }
            return paths;
        }
    }
}
