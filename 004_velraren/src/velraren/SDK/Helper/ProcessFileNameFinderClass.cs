using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace velraren.SDK.Helper
{
    /// <summary>
    /// Full executable paths of the running processes; processes whose image cannot be read are skipped.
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
