// Stand-in for nfapinet, the C# wrapper of the NetFilter network driver (a device, not available
// here). Written from the calls in PFNetFilterCS Filter.cs. No traffic reaches it: it keeps the driver state
// (open driver, rules, TCP timeout) in memory, and names a connection's process from the process
// table below or, failing that, from the running process with that id.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace nfapinet
{
    public enum NF_STATUS { NF_STATUS_SUCCESS, NF_STATUS_FAIL }

    public enum NF_DIRECTION { NF_D_IN = 1, NF_D_OUT = 2, NF_D_BOTH = 3 }

    [Flags]
    public enum NF_FILTERING_FLAG { NF_ALLOW = 0, NF_BLOCK = 1, NF_FILTER = 2 }

    public struct NF_RULE
    {
        public byte protocol;
        public ushort remotePort;
        public ushort ip_family;
        public byte[] remoteIpAddress;
        public byte[] remoteIpAddressMask;
        public uint filteringFlag;
    }

    public struct NF_TCP_CONN_INFO
    {
        public uint processId;
        public byte direction;
    }

    /// <summary>What the driver reports connections to; the protocol layer hands one over.</summary>
    public interface NF_EventHandler
    {
        void tcpConnected(ulong id, NF_TCP_CONN_INFO pConnInfo);
        void tcpClosed(ulong id, NF_TCP_CONN_INFO pConnInfo);
    }

    public static class NFAPI
    {
        /// <summary>The open driver's name, null while closed.</summary>
        public static string DriverName { get; private set; }
        public static NF_EventHandler EventHandler { get; private set; }
        public static readonly List<NF_RULE> Rules = new List<NF_RULE>();
        public static uint TCPTimeout { get; private set; }
        /// <summary>Process paths by id, for connections whose process is not running here.</summary>
        public static readonly Dictionary<uint, string> ProcessNames = new Dictionary<uint, string>();

        public static NF_STATUS nf_init(string driverName, NF_EventHandler pHandler)
        {
            if (DriverName != null || pHandler == null)
                return NF_STATUS.NF_STATUS_FAIL;
            DriverName = driverName;
            EventHandler = pHandler;
            Console.Error.WriteLine("nfapinet: driver " + driverName + " opened");
            return NF_STATUS.NF_STATUS_SUCCESS;
        }

        public static void nf_free()
        {
            if (DriverName != null)
                Console.Error.WriteLine("nfapinet: driver " + DriverName + " closed, " + Rules.Count + " rules dropped");
            DriverName = null;
            EventHandler = null;
            Rules.Clear();
        }

        /// <summary>toHead != 0 puts the rule first, otherwise last.</summary>
        public static NF_STATUS nf_addRule(NF_RULE rule, int toHead)
        {
            if (DriverName == null)
                return NF_STATUS.NF_STATUS_FAIL;
            if (toHead != 0)
                Rules.Insert(0, rule);
            else
                Rules.Add(rule);
            return NF_STATUS.NF_STATUS_SUCCESS;
        }

        public static void nf_setTCPTimeout(uint timeout)
        {
            TCPTimeout = timeout;
        }

        public static string nf_getProcessName(uint processId)
        {
            if (ProcessNames.TryGetValue(processId, out string name))
                return name;
            try
            {
                return Process.GetProcessById((int)processId).MainModule.FileName;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
