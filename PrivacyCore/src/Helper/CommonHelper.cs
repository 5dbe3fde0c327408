/*
 * Adds to Generic's product facts the calls that reach outside the process: the database
 * connection string, an SNTP query for the current time, an Administrators-role check and
 * launching a program, optionally under other credentials. The time, role and launch calls catch
 * their own failures, log them through PrivacyCore.Instance, and fall back to the local clock,
 * false or nothing.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Net.Sockets;
using System.Security;
using System.Security.Principal;
using PrivacyCore.Models.Enum;

namespace PrivacyCore.Helper
{
    /// <summary>
    /// The product facts of Generic plus the database connection, the network time and running
    /// installers.
    /// </summary>
    public class CommonHelper : Generic
    {
        public CommonHelper(Products product) : base(product)
        {
        }

        public string GetDBConnectionString()
        {
            // Path and key are taken from Generic on every call, so the string follows the product
            // PrivacyCore was built for.
            return "Data Source=" + GetDBPath() + ";Persist Security Info=True;Password=" + GetDBKey();
        }

        /// <summary>
        /// The time of the SNTP server named by the NtpServer application setting; the local clock
        /// when none is set or it does not answer.
        /// </summary>
        public DateTime GetNetworkTime()
        {
            string server = ConfigurationManager.AppSettings["NtpServer"];
            if (string.IsNullOrWhiteSpace(server))
            {
                return DateTime.Now;
            }
            try
            {
                var data = new byte[48];
                // An SNTP request is 48 bytes; 0x1B in the first byte sets leap indicator 0,
                // version 3 and mode 3 (client), and the rest stays zero.
                data[0] = 0x1B;
                using (var client = new UdpClient())
                {
                    // Without this, Receive could block forever; after 3 seconds it throws, and
                    // the catch returns the local clock.
                    client.Client.ReceiveTimeout = 3000;
                    client.Connect(server, 123);
                    client.Send(data, data.Length);
                    var remote = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
                    data = client.Receive(ref remote);
                }
                // Bytes 40 to 47 are the server's transmit timestamp, big-endian: 32 bits of whole
                // seconds since the NTP epoch, then 32 bits of binary fraction.
                ulong seconds = (ulong)data[40] << 24 | (ulong)data[41] << 16 | (ulong)data[42] << 8 | data[43];
                ulong fraction = (ulong)data[44] << 24 | (ulong)data[45] << 16 | (ulong)data[46] << 8 | data[47];
                // Multiplying before dividing keeps precision: a fraction of 0x80000000 gives
                // 0x80000000 * 1000 / 2^32 = 500 ms, and fraction * 1000 stays below 2^42.
                var milliseconds = seconds * 1000 + fraction * 1000 / 0x100000000UL;
                // The timestamp is UTC; converting it to local time matches the DateTime.Now
                // returned on the fallback paths.
                return new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds).ToLocalTime();
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex);
                return DateTime.Now;
            }
        }

        public bool IsUserAdministrator()
        {
            try
            {
                // Checks the current token, so an administrator's process that is not elevated
                // under UAC gets false.
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Runs the file and waits for it; as the given user when a user name is given. Errors are
        /// logged.
        /// </summary>
        public void RunFile(string filePath, string userName, string password, string arguments)
        {
            try
            {
                var startInfo = new ProcessStartInfo(filePath, arguments) { UseShellExecute = false, CreateNoWindow = true };
                // Credentials are set only when a user name is given; UseShellExecute must be
                // false for UserName and Password to be accepted.
                if (!string.IsNullOrEmpty(userName))
                {
                    startInfo.UserName = userName;
                    startInfo.Password = new SecureString();
                    // A null password becomes an empty SecureString instead of throwing.
                    foreach (char c in password ?? string.Empty)
                    {
                        startInfo.Password.AppendChar(c);
                    }
                }
                using (Process process = Process.Start(startInfo))
                {
                    // Blocks the caller until the program ends; the exit code is only logged,
                    // never returned.
                    process.WaitForExit();
                    PrivacyCore.Instance?.LogHelper?.Logger?.Info("{0} {1} exited with {2}", filePath, arguments, process.ExitCode);
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "RunFile " + filePath + " " + arguments);
            }
        }
    }
}
