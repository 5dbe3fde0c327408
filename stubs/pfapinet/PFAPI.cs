// Stand-in for pfapinet, the C# wrapper of the ProtocolFilters library (native, not available
// here). Written from the calls in PFNetFilterCS Filter.cs. No traffic reaches it: it keeps the filters
// attached to each connection, parses and writes headers in real stream bytes, and keeps what is
// posted in PostedObjects (the stand-in's outgoing side). It makes no certificates and writes
// nothing to the certificate store folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using nfapinet;

namespace pfapinet
{
    [Flags]
    public enum PF_FilterFlags
    {
        FF_DEFAULT = 0,
        FF_READ_ONLY_IN = 1,
        FF_READ_ONLY_OUT = 2,
        FF_SSL_TLS = 4,
        FF_SSL_VERIFY = 8,
        FF_IGNORE_TLS_1_0 = 16,
        FF_IGNORE_TLS_1_1 = 32
    }

    public enum PF_FilterType { FT_NONE, FT_PROXY, FT_SSL, FT_HTTP, FT_SMTP, FT_POP3, FT_NNTP, FT_FTP, FT_ICQ, FT_XMPP, FT_RAW }

    public enum PF_OpTarget { OT_FIRST, OT_LAST }

    public enum PF_DATA_PART_CHECK_RESULT { DPCR_FILTER, DPCR_FILTER_READ_ONLY, DPCR_BYPASS, DPCR_BLOCK, DPCR_MORE_DATA_REQUIRED }

    [Flags]
    public enum PF_SSLCertImportFlags { PFCIF_NONE = 0, PFCIF_REPLACE_OLD = 1 }

    /// <summary>Receives the events of filtered connections; the defaults pass everything on.</summary>
    public class PFEventsDefault
    {
        public virtual void tcpConnected(ulong id, NF_TCP_CONN_INFO pConnInfo) { }

        public virtual void tcpClosed(ulong id, NF_TCP_CONN_INFO pConnInfo) { }

        public virtual void dataAvailable(ulong id, ref PFObject pObject)
        {
            PFAPI.pf_postObject(id, ref pObject);
        }

        public virtual PF_DATA_PART_CHECK_RESULT dataPartAvailable(ulong id, ref PFObject pObject)
        {
            return PF_DATA_PART_CHECK_RESULT.DPCR_BYPASS;
        }
    }

    /// <summary>Header fields in order; names compare without case.</summary>
    public class PFHeader
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void Add(string name, string value)
        {
            fields.Add(new KeyValuePair<string, string>(name, value));
        }

        public void Remove(string name)
        {
            fields.RemoveAll(f => string.Equals(f.Key, name, StringComparison.OrdinalIgnoreCase));
        }

        public string this[string name]
        {
            get { return fields.FirstOrDefault(f => string.Equals(f.Key, name, StringComparison.OrdinalIgnoreCase)).Value; }
            set
            {
                int i = fields.FindIndex(f => string.Equals(f.Key, name, StringComparison.OrdinalIgnoreCase));
                if (i == -1)
                    Add(name, value);
                else
                    fields[i] = new KeyValuePair<string, string>(name, value);
            }
        }

        internal IEnumerable<KeyValuePair<string, string>> Fields
        {
            get { return fields; }
        }
    }

    public static class PFAPI
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
        private static readonly Dictionary<ulong, List<KeyValuePair<PF_FilterType, PF_FilterFlags>>> filters = new Dictionary<ulong, List<KeyValuePair<PF_FilterType, PF_FilterFlags>>>();

        public static PFEventsDefault EventHandler { get; private set; }
        public static string DataFolder { get; private set; }
        public static string RootSSLCertSubject { get; private set; }
        public static uint RootSSLCertImportFlags { get; private set; }
        /// <summary>Objects posted to connections, in order, each a copy taken when posted.</summary>
        public static readonly List<KeyValuePair<ulong, PFObject>> PostedObjects = new List<KeyValuePair<ulong, PFObject>>();

        public static bool pf_init(PFEventsDefault pHandler, string dataFolder)
        {
            if (EventHandler != null || pHandler == null)
                return false;
            EventHandler = pHandler;
            DataFolder = dataFolder;
            return true;
        }

        public static void pf_free()
        {
            EventHandler = null;
            lock (filters)
                filters.Clear();
        }

        /// <summary>The handler the driver reports connections to: it forwards them to pf_init's handler.</summary>
        public static NF_EventHandler pf_getNFEventHandler()
        {
            return new NFEvents();
        }

        private class NFEvents : NF_EventHandler
        {
            public void tcpConnected(ulong id, NF_TCP_CONN_INFO pConnInfo)
            {
                EventHandler?.tcpConnected(id, pConnInfo);
            }

            public void tcpClosed(ulong id, NF_TCP_CONN_INFO pConnInfo)
            {
                EventHandler?.tcpClosed(id, pConnInfo);
                lock (filters)
                    filters.Remove(id);
            }
        }

        public static bool pf_addFilter(ulong id, PF_FilterType type, PF_FilterFlags flags, PF_OpTarget target, PF_FilterType typeBase)
        {
            if (EventHandler == null)
                return false;
            lock (filters)
            {
                if (!filters.TryGetValue(id, out var list))
                    filters[id] = list = new List<KeyValuePair<PF_FilterType, PF_FilterFlags>>();
                list.Insert(target == PF_OpTarget.OT_FIRST ? 0 : list.Count, new KeyValuePair<PF_FilterType, PF_FilterFlags>(type, flags));
            }
            return true;
        }

        public static bool pf_isFilterActive(ulong id, PF_FilterType type)
        {
            lock (filters)
                return filters.TryGetValue(id, out var list) && list.Any(f => f.Key == type);
        }

        public static bool pf_postObject(ulong id, ref PFObject pObject)
        {
            lock (PostedObjects)
                PostedObjects.Add(new KeyValuePair<ulong, PFObject>(id, pObject.Copy()));
            return true;
        }

        /// <summary>Reads "Name: value" lines from the start of the stream up to the first empty line.</summary>
        public static PFHeader pf_readHeader(PFStream pStream)
        {
            PFHeader header = new PFHeader();
            string text = Latin1.GetString(pStream.ToArray());
            string name = null;
            foreach (string line in text.Split(new[] { "\r\n" }, StringSplitOptions.None))
            {
                if (line.Length == 0)
                    break;
                if ((line[0] == ' ' || line[0] == '\t') && name != null)
                {
                    header[name] = header[name] + " " + line.Trim();
                    continue;
                }
                int colon = line.IndexOf(':');
                if (colon <= 0)
                    continue;
                name = line.Substring(0, colon).Trim();
                header.Add(name, line.Substring(colon + 1).Trim());
            }
            return header;
        }

        /// <summary>Writes the fields and the empty line that ends them at the stream's position.</summary>
        public static bool pf_writeHeader(PFStream pStream, PFHeader pHeader)
        {
            StringBuilder text = new StringBuilder();
            foreach (var field in pHeader.Fields)
                text.Append(field.Key).Append(": ").Append(field.Value).Append("\r\n");
            byte[] bytes = Latin1.GetBytes(text.Append("\r\n").ToString());
            unsafe
            {
                fixed (byte* p = bytes)
                    return pStream.write((IntPtr)p, (uint)bytes.Length) == bytes.Length;
            }
        }

        public static void pf_setRootSSLCertImportFlags(uint flags)
        {
            RootSSLCertImportFlags = flags;
        }

        public static void pf_setRootSSLCertSubject(string subject)
        {
            RootSSLCertSubject = subject;
        }

        /// <summary>Where the root certificate of the store would be; the stand-in writes none.</summary>
        public static string getRootSSLCertFileName()
        {
            return Path.Combine(DataFolder ?? "", RootSSLCertSubject + ".cer");
        }
    }
}
