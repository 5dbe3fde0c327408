/*
 * Launches an executable whose path is read from a registry value, unless the file is missing or a
 * process of that name is already running. Every outcome, including failure, is reported through
 * UpdateCodeAndDescription with a Status code rather than thrown.
 */
using System;
using velraren.SDK.Enum;
using velraren.SDK.Model;
using Microsoft.Win32.TaskScheduler;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
namespace velraren.SDK
{
    public partial class BrowserFingerprinting : IBrowserFingerprinting
    {
        /// <summary>
        /// This method execute anti track in background. 
        /// </summary>
        public void CheckVelrarenFilter()
        {
            try
            {
                string fileName = Helper.Helper.ReadRegistryKey(@"VelrarenAntiTrackPremiumFilter");
                // Trim removes surrounding double quotes so that File.Exists sees a plain path,
                // and a null or empty read becomes empty so the next check treats it as missing.
                fileName = string.IsNullOrEmpty(fileName) ? string.Empty : fileName.Trim('"');
                // Relative paths are rejected too, so the file is never looked up against the
                // current working directory.
                if (string.IsNullOrEmpty(fileName) || !Path.IsPathRooted(fileName) || !File.Exists(fileName))
                {
                    UpdateCodeAndDescription((int)Status.FilterNotExist, @"VelrarenAntiTrackPremiumFilter is missing.");
                    return;
                }

                // The match is by process name only, so any running process with this name counts,
                // not just one started from fileName.
                if (Process.GetProcessesByName("VelrarenAntiTrackPremiumFilter").Length > 0)
                {
                    UpdateCodeAndDescription((int)Status.FilterAlreadyRunning, @"VelrarenAntiTrackPremium filter is already running.");
                    return;
                }
                Process.Start(fileName);
                // The pause runs after Process.Start returns, and the Success status below does
                // not confirm that the started process is still alive.
                Thread.Sleep(100);

                UpdateCodeAndDescription((int)Status.Success, @"VelrarenAntiTrackPremiumFilter is started successfully.");
            }
            catch (Exception exception)
            {
                Helper.Helper.WriteLogEntries(exception, "BrowserFingerprinting => CheckVelrarenFilter");
                // An exception from the registry read or Process.Start is logged and reported as
                // Error, so callers read the result from the status instead of catching.
                UpdateCodeAndDescription((int)Status.Error, $"Exception Occurred: Code - {GetExceptionCode(exception)} | Message - {exception.Message}");
            }
        }
    }
}
