/*
 * Hooks outbound TCP connections through the nfapinet driver and the pfapinet protocol filter,
 * picks for each connection which protocol filters to attach, and then rewrites, records or blocks
 * the objects those filters produce. start installs the driver rules and this object as the event
 * sink, and tcpConnected attaches filters by the owning process. dataPartAvailable decides from
 * the first part of an object whether it must be seen whole, and dataAvailable sends whole objects
 * to the HTTP, mail and ICQ handlers and forwards them unless one blocked them. HTTP requests
 * store the user agent and referer under their connection id in AppHelper.RequestTracker, and
 * responses on the same id read that record to inject a script into HTML, score scripts and apply
 * a stop word. Settings live in m_params, written by setParam and read under its lock, and the
 * callbacks also report connections and objects to the form.
 */
using nfapinet;
using pfapinet;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PFNetFilterCS.Helper;
using PrivacyCore.DBHelper;
using PrivacyCore.Models.Enum;
using PrivacyCore.Models.Helpers;

namespace PFNetFilterCS
{
    class Filter : PFEventsDefault
    {
        /// <summary>
        /// Pool for the extra Accept-Language entry that filterHTTPRequest appends; GetRandom picks
        /// one entry per request.
        /// </summary>
        private static string[] randomLanguage = new string[] { "gs", "sg", "in", "mr", "rg", "hi", "bh", "gr", "gt", "fr", "ga", "tg", "ag" };
        /// <summary>
        /// Pool for the q value paired with that extra entry, also picked by GetRandom.
        /// </summary>
        private static string[] priority = new string[] { "0.1", "0.001", "0.01", "0.0001" };

        /// <summary>
        /// Lower-case executable names matched exactly against the last path segment of the owning
        /// process; a match is required before the HTTP filter and the later filters are attached.
        /// </summary>
        private static readonly string[] AllowedHttpProcesses = new string[] { "chrome.exe", "firefox.exe", "opera.exe", "microsoftedgecp.exe", "iexplore.exe" };
        /// <summary>
        /// Same check for attaching the SSL filter; this list is the HTTP list without firefox.exe,
        /// so that process gets HTTP filtering but no SSL filter.
        /// </summary>
        private static readonly string[] AllowedHttpsProcesses = new string[] { "chrome.exe", "opera.exe", "microsoftedgecp.exe", "iexplore.exe" };
        /// <summary>
        /// Guards AppHelper.RequestTracker, which the callbacks of all connections share.
        /// </summary>
        private static readonly object requestTrackerLock = new object();
        
        /// <summary>
        /// Set in start before pf_init, because the callbacks that report sessions and objects
        /// dereference it.
        /// </summary>
        private Form1 m_form;
        /// <summary>
        /// Source of the per-browser user agent and plugin list used by both the request and the
        /// response handlers.
        /// </summary>
        private InterceptHelper interceptHelper = PrivacyCore.PrivacyCore.Instance.InterceptHelper;
        /// <summary>
        /// Settings keyed by ContentFilterParam; doubles as its own lock object. Values are unboxed
        /// with fixed casts when read, so each key must hold the expected type.
        /// </summary>
        private Hashtable m_params = new Hashtable();
        /// <summary>
        /// Filled by UpdateTLSFlag; only the 1.0 and 1.1 flags are read, in tcpConnected.
        /// </summary>
        private bool tls_1_0_disabled;
        private bool tls_1_1_disabled;
        private bool tls_1_2_disabled;
        private bool tls_1_3_disabled;

        /// <summary>
        /// Check Process is Allowed or not
        /// </summary>
        /// <param name="pName"></param>
        /// <param name="isHttps"></param>
        /// <returns></returns>
        private bool IsCurrentProcessAllowed(string pName, bool isHttps)
        {
            // Stays empty if the path has no final segment, and an empty name matches no list
            // entry.
            string pureProcessName = string.Empty;
            try
            {
                // A path with no backslash yields one element, the whole string, so a bare
                // executable name works too.
                string[] AllProcessPaths = pName.Split('\\');
                if (AllProcessPaths != null && AllProcessPaths.Length > 0)
                {
                    pureProcessName = AllProcessPaths[AllProcessPaths.Length - 1];
                }
                // Example: "C:\Tools\App.EXE" ends as "app.exe", which is then compared with
                // ordinary string equality.
                pureProcessName = string.IsNullOrEmpty(pureProcessName) ? string.Empty : pureProcessName.ToLower().Trim();
                if (isHttps)
                {
                    foreach (string pname in AllowedHttpsProcesses)
                    {
                        if (pname == pureProcessName)
                            return true;
                    }
                }
                else
                {
                    foreach (string pname in AllowedHttpProcesses)
                    {
                        if (pname == pureProcessName)
                            return true;
                    }
                }
            }
            catch (Exception exp)
            {
                // Any exception, such as a null name, is logged and counted as not allowed.
                AppHelper.WriteLogEntries(exp, "IsCurrentProcessAllowed");
            }
            return false;
        }

        public override void tcpConnected(UInt64 id, NF_TCP_CONN_INFO pConnInfo)
        {
            // Only outbound connections get filters; every connection, inbound or outbound, that
            // reaches the final line is reported to the form.
            if (pConnInfo.direction == (byte)NF_DIRECTION.NF_D_OUT)
            {
                bool isTargetedProcess = false, isSsl = false;
                PF_FilterFlags flags = PF_FilterFlags.FF_DEFAULT;
                try
                {

                    // Failure to read the process name leaves isTargetedProcess false, so the SSL
                    // filter is skipped rather than the callback failing.
                    string strProcessName = NFAPI.nf_getProcessName(pConnInfo.processId);
                    isTargetedProcess = IsCurrentProcessAllowed(strProcessName, true);
                }
                catch (Exception) { }

                Hashtable paramsLock;
                bool lockTaken;
                if (isTargetedProcess)
                {
                    paramsLock = this.m_params;
                    lockTaken = false;
                    try
                    {
                        // Same effect as a lock block on m_params; setParam and the other readers
                        // take the same monitor.
                        Monitor.Enter(paramsLock, ref lockTaken);
                        // The unboxing cast requires CFP_FILTER_SSL to have been set to a bool
                        // before connections arrive.
                        isSsl = (bool)this.m_params[ContentFilterParam.CFP_FILTER_SSL];
                        if (isSsl)
                        {
                            // Inside this branch isSsl is true, so every ternary below takes its
                            // FF_SSL_TLS form. Example: 1.0 disabled and 1.1 enabled gives
                            // FF_SSL_TLS with FF_IGNORE_TLS_1_0.
                            if (tls_1_0_disabled && tls_1_1_disabled)
                            {
                                flags = isSsl ? (PF_FilterFlags.FF_SSL_TLS | PF_FilterFlags.FF_IGNORE_TLS_1_0 | PF_FilterFlags.FF_IGNORE_TLS_1_1) : (PF_FilterFlags.FF_IGNORE_TLS_1_0 | PF_FilterFlags.FF_IGNORE_TLS_1_1);
                            }
                            else if (tls_1_0_disabled && !tls_1_1_disabled)
                            {
                                flags = isSsl ? (PF_FilterFlags.FF_SSL_TLS | PF_FilterFlags.FF_IGNORE_TLS_1_0) : (PF_FilterFlags.FF_IGNORE_TLS_1_0);
                            }
                            else if (!tls_1_0_disabled && tls_1_1_disabled)
                            {
                                flags = isSsl ? (PF_FilterFlags.FF_SSL_TLS | PF_FilterFlags.FF_IGNORE_TLS_1_1) : (PF_FilterFlags.FF_IGNORE_TLS_1_1);
                            }
                            else
                            {
                                flags = isSsl ? (PF_FilterFlags.FF_SSL_TLS) : PF_FilterFlags.FF_DEFAULT;
                            }

                            // Verification is added on top of whichever TLS combination was
                            // chosen.
                            flags |= PF_FilterFlags.FF_SSL_VERIFY;
                            PFAPI.pf_addFilter(id, PF_FilterType.FT_SSL, flags, PF_OpTarget.OT_LAST, PF_FilterType.FT_NONE);
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(paramsLock);
                        }
                    }
                }

                // Every outbound connection gets the proxy filter, whatever its process.
                PFAPI.pf_addFilter(id, PF_FilterType.FT_PROXY, PF_FilterFlags.FF_DEFAULT, PF_OpTarget.OT_LAST, PF_FilterType.FT_NONE);
                bool isHttpProcessAllowed = false;
                //  HTTP filters
                try
                {
                    // The process name is read again for the HTTP list check, independently of the
                    // HTTPS check above.
                    string strProcessName = NFAPI.nf_getProcessName(pConnInfo.processId);
                    isHttpProcessAllowed = IsCurrentProcessAllowed(strProcessName, false);
                }
                catch (Exception) { }
                // Processes outside the HTTP list stop here, so they get no mail, chat or raw
                // filters, and the return also skips the session list update at the end.
                if (isHttpProcessAllowed)
                    PFAPI.pf_addFilter(id, PF_FilterType.FT_HTTP, PF_FilterFlags.FF_SSL_VERIFY, PF_OpTarget.OT_LAST, PF_FilterType.FT_NONE);
                else return;

                //  SMTP/POP3/NNTP filters
                PFAPI.pf_addFilter(id, PF_FilterType.FT_SMTP, (isSsl ? (PF_FilterFlags.FF_SSL_TLS | PF_FilterFlags.FF_SSL_VERIFY) : PF_FilterFlags.FF_DEFAULT), PF_OpTarget.OT_LAST, PF_FilterType.FT_NONE);
                // isSsl is still false here for a process that passed the HTTP check but not the
                // HTTPS one, so its mail filters use default flags.
                PFAPI.pf_addFilter(id, PF_FilterType.FT_POP3, (isSsl ? (PF_FilterFlags.FF_SSL_TLS | PF_FilterFlags.FF_SSL_VERIFY) : PF_FilterFlags.FF_DEFAULT), PF_OpTarget.OT_LAST, PF_FilterType.FT_NONE);
                PFAPI.pf_addFilter(id, PF_FilterType.FT_NNTP, (isSsl ? (PF_FilterFlags.FF_SSL_TLS | PF_FilterFlags.FF_SSL_VERIFY) : PF_FilterFlags.FF_DEFAULT), PF_OpTarget.OT_LAST, PF_FilterType.FT_NONE);
                // FTP and XMPP are added read-only in both directions, so their data is passed
                // along unmodified.
                PFAPI.pf_addFilter(id, PF_FilterType.FT_FTP, (isSsl ? (PF_FilterFlags.FF_SSL_TLS | PF_FilterFlags.FF_SSL_VERIFY) : PF_FilterFlags.FF_DEFAULT) | PF_FilterFlags.FF_READ_ONLY_IN | PF_FilterFlags.FF_READ_ONLY_OUT, PF_OpTarget.OT_LAST, PF_FilterType.FT_NONE);
                PFAPI.pf_addFilter(id, PF_FilterType.FT_ICQ, PF_FilterFlags.FF_DEFAULT, PF_OpTarget.OT_LAST, PF_FilterType.FT_NONE);
                PFAPI.pf_addFilter(id, PF_FilterType.FT_XMPP, (isSsl ? (PF_FilterFlags.FF_SSL_TLS | PF_FilterFlags.FF_SSL_VERIFY) : PF_FilterFlags.FF_DEFAULT) | PF_FilterFlags.FF_READ_ONLY_IN | PF_FilterFlags.FF_READ_ONLY_OUT, PF_OpTarget.OT_LAST, PF_FilterType.FT_NONE);

                paramsLock = this.m_params;
                lockTaken = false;
                try
                {
                    Monitor.Enter(paramsLock, ref lockTaken);
                    // Like CFP_FILTER_SSL, this needs a bool stored under CFP_FILTER_RAW, or the
                    // cast throws inside the callback.
                    if ((bool)this.m_params[ContentFilterParam.CFP_FILTER_RAW])
                    {
                        PFAPI.pf_addFilter(id, PF_FilterType.FT_RAW, PF_FilterFlags.FF_SSL_VERIFY, PF_OpTarget.OT_LAST, PF_FilterType.FT_NONE);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(paramsLock);
                    }
                }
            }

            // Paired with tcpClosed, which reports the same id with false.
            m_form.updateSessionListSafe(id, pConnInfo, true);
        }

        public override void tcpClosed(UInt64 id, NF_TCP_CONN_INFO pConnInfo)
        {
            m_form.updateSessionListSafe(id, pConnInfo, false);
        }

        #region Filter functions

        /// <summary>
        /// Returns "" for a null or empty stream; otherwise reads the whole stream and widens each
        /// byte to one char, so byte 0xE9 becomes U+00E9. saveString writes back the low byte of
        /// each char, so the two round-trip text whose chars are at most U+00FF.
        /// </summary>
        public string loadString(PFStream pStream, bool seekToBegin)
        {
            if (pStream == null || pStream.size() == 0)
            {
                return "";
            }

            // One spare byte beyond the stream size; only readed bytes are converted.
            byte[] buffer = new byte[pStream.size() + 1];
            uint readed = 0;
            if (seekToBegin)
            {
                // Without seeking, the read starts at the stream's current position and can return
                // fewer bytes.
                pStream.seek(0, EPF_Stream_Seek.STREAM_SEEK_SET);
            }

            unsafe
            {
                fixed (byte* pBuf = buffer)
                {
                    readed = pStream.read((IntPtr)pBuf, (uint)pStream.size());
                    char[] chars = new char[readed];
                    for (int i = 0; i < readed; i++)
                        chars[i] = (char)buffer[i];
                    return new string(chars);
                }
            }
        }

        /// <summary>
        /// Decodes little-endian UTF-16. Example: bytes 41 00 42 00 give 'A' then 'B'; the char
        /// array is readed+1 long, so positions after readed/2 remain '\0' in the returned string.
        /// </summary>
        public string loadUnicodeString(PFStream pStream, bool seekToBegin)
        {
            if (pStream == null || pStream.size() == 0)
            {
                return "";
            }

            // Two spare bytes so both zeroing writes past the data stay inside the array.
            byte[] readBuf = new byte[pStream.size() + 2];
            uint readed = 0;
            if (seekToBegin)
            {
                pStream.seek(0, EPF_Stream_Seek.STREAM_SEEK_SET);
            }

            unsafe
            {
                fixed (byte* pBuf = readBuf)
                {
                    readed = pStream.read((IntPtr)pBuf, (uint)pStream.size());
                    // With an odd byte count, the last pair reads one of these zeros as its high
                    // byte.
                    readBuf[readed] = readBuf[readed + 1] = 0;

                    char[] str = new char[readed + 1];
                    for (int i = 0; i < readed; i += 2)
                        str[i / 2] = (char)(readBuf[i] + 0x100 * readBuf[i + 1]);
                    return new string(str);
                }
            }
        }

        /// <summary>
        /// Decodes as UTF-8; because the whole buffer is decoded, the zero written after the data
        /// also becomes a trailing '\0' char.
        /// </summary>
        public string loadUTF8String(PFStream pStream, bool seekToBegin)
        {
            if (pStream == null || pStream.size() == 0)
            {
                return "";
            }

            byte[] buffer = new byte[pStream.size() + 1];
            uint readed = 0;
            if (seekToBegin)
            {
                pStream.seek(0, EPF_Stream_Seek.STREAM_SEEK_SET);
            }

            unsafe
            {
                fixed (byte* pBuf = buffer)
                {
                    readed = pStream.read((IntPtr)pBuf, (uint)pStream.size());
                    buffer[readed] = 0;

                    UTF8Encoding utf8 = new UTF8Encoding();
                    return utf8.GetString(buffer);
                }
            }
        }

        /// <summary>
        /// Copies up to four bytes straight into the int in machine byte order; val starts at 0, so
        /// a shorter stream leaves the remaining bytes zero. An empty or null stream gives 0.
        /// </summary>
        public int loadInt(PFStream pStream, bool seekToBegin)
        {
            if (pStream == null || pStream.size() == 0)
            {
                return 0;
            }

            int val = 0;
            if (seekToBegin)
            {
                pStream.seek(0, EPF_Stream_Seek.STREAM_SEEK_SET);
            }

            unsafe
            {
                pStream.read((IntPtr)(&val), sizeof(int));
            }

            return val;
        }

        /// <summary>
        /// Writes one byte per char, keeping only the low eight bits, so chars above U+00FF do not
        /// survive. Returns false for a null stream or at the first short write, leaving what was
        /// already written in place.
        /// </summary>
        private bool saveString(PFStream pStream, string s, bool clearStream)
        {
            if (pStream == null)
            {
                return false;
            }
            if (clearStream)
            {
                // Without clearing, the bytes are appended at the current position, which
                // filterIncomingMail relies on after rewriting headers.
                pStream.reset();
            }

            char[] chars = s.ToCharArray();
            unsafe
            {
                foreach (char c in chars)
                {
                    byte b = (byte)c;
                    if (pStream.write((IntPtr)(&b), 1) < 1)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// pObject - object of type OT_HTTP_REQUEST or OT_HTTP_RESPONSE
        /// </summary>
        public string getHttpUrl(UInt64 id, PFObject pObject)
        {
            // Empty result for other object types, for a first line without two spaces, and for
            // any exception such as a missing header.
            string url = "";
            if (pObject.getType() != PF_ObjectType.OT_HTTP_REQUEST &&
                pObject.getType() != PF_ObjectType.OT_HTTP_RESPONSE)
            {
                return "";
            }

            try
            {
                PFHeader headers = PFAPI.pf_readHeader(pObject.getStream(1));
                string host, firstLine;

                if (pObject.getType() == PF_ObjectType.OT_HTTP_REQUEST)
                {
                    host = headers["Host"];
                    // Requests carry the request line in stream 0 and headers in stream 1.
                    firstLine = loadString(pObject.getStream(0), true);
                }
                else
                {
                    // Responses carry the original request's host and request line in these extra
                    // headers.
                    host = headers["X-EXHDR-REQUEST-HOST"];
                    firstLine = headers["X-EXHDR-REQUEST"];
                }

                int p1 = firstLine.IndexOf(' ');
                if (p1 != -1)
                {
                    p1++;
                    int p2 = firstLine.IndexOf(' ', p1);
                    if (p2 != -1)
                    {
                        string resource = firstLine.Substring(p1, p2 - p1);
                        // An absolute-form target, in either scheme and any letter case, is used
                        // unchanged.
                        if (resource.ToLower()?.StartsWith("https://") == true || resource.ToLower()?.StartsWith("http://") == true)
                        {
                            url = resource;
                        }
                        else
                        {
                            url = (PFAPI.pf_isFilterActive(id, PF_FilterType.FT_SSL) ? "https://" : "http://") + host + resource;
                        }
                    }
                }
            }
            catch (Exception)
            {
                url = "";
            }

            return url;
        }

        /// <summary>
        /// Builds a three-stream response: status line, headers, and the configured block page as
        /// body.
        /// </summary>
        private void postBlockHttpResponse(UInt64 id)
        {
            string content;
            lock (m_params)
            {
                content = (string)m_params[ContentFilterParam.CFP_BLOCK_PAGE];
            }

            PFObject obj = PFObject.create(PF_ObjectType.OT_HTTP_RESPONSE, 3);
            saveString(obj.getStream(0), "HTTP/1.1 404 Not OK\r\n", true);

            PFHeader headers = new PFHeader();
            headers.Add("Content-Type", "text/html");
            // Content.Length counts chars while saveString writes one byte per char, so the
            // declared length matches the written body.
            headers.Add("Content-Length", Convert.ToString(content.Length));
            headers.Add("Connection", "close");
            PFAPI.pf_writeHeader(obj.getStream(1), headers);

            saveString(obj.getStream(2), content, true);
            PFAPI.pf_postObject(id, ref obj);
            // The object is freed after posting here; other posted objects in this class are not
            // freed this way.
            obj.free();
        }

        /// <summary>
        /// Runs both from dataPartAvailable on a partial response and from dataAvailable on the
        /// whole one. Returns true only when the stop word is found, after a block page has been
        /// posted.
        /// </summary>
        private bool filterHTTPResponse(UInt64 id, PFObject pObject)
        {
            bool block = false;
            RequestTrack tracker;
            // The record is keyed by connection id and was written by filterHTTPRequest for an
            // earlier request on the same connection; without a record or a user agent nothing is
            // done.
            lock (requestTrackerLock) tracker = AppHelper.RequestTracker?.FirstOrDefault(f => f.id == id);
            if (tracker == null || string.IsNullOrWhiteSpace(tracker.userAgent))
            {
                return false;
            }

            string matchBrowserName = AppHelper.GetBrowserFromUserAgent(tracker.userAgent);
            // Lower-cased and trimmed so it can match the case labels below; an unknown browser
            // leaves useIntercept false.
            matchBrowserName = !string.IsNullOrWhiteSpace(matchBrowserName) ? matchBrowserName.ToLower().Trim() : string.Empty;

            bool useIntercept = false;
            UAIntercept interceptValues = new UAIntercept();
            // Each supported browser has its own switch on the form; the intercept values are
            // fetched only when that switch is on.
            switch (matchBrowserName)
            {
                case "internetexplorer":
                    useIntercept = m_form.IE;
                    if (useIntercept)
                    {
                        interceptValues = interceptHelper.GetUAIntercept(Browsers.InternetExplorer);
                    }
                    break;
                case "googlechrome":
                    useIntercept = m_form.Chrome;
                    if (useIntercept)
                    {
                        interceptValues = interceptHelper.GetUAIntercept(Browsers.GoogleChrome);
                    }
                    break;
                case "mozillafirefox":
                    useIntercept = m_form.Firefox;
                    if (useIntercept)
                    {
                        interceptValues = interceptHelper.GetUAIntercept(Browsers.MozillaFirefox);
                    }
                    break;
                case "opera":
                    useIntercept = m_form.Opera;
                    if (useIntercept)
                    {
                        interceptValues = interceptHelper.GetUAIntercept(Browsers.Opera);
                    }
                    break;
                case "microsoftedge":
                    useIntercept = m_form.Edge;
                    if (useIntercept)
                    {
                        interceptValues = interceptHelper.GetUAIntercept(Browsers.MicrosoftEdge);
                    }
                    break;
                default:
                    break;
            }

            // The stop-word check further down also sits inside this condition, so with intercept
            // off no response is blocked.
            if (useIntercept && !string.IsNullOrWhiteSpace(interceptValues.UserAgent))
            {
                string url = this.getHttpUrl(id, pObject).ToLower();                
                
                PFStream stream = pObject.getStream(2);
                // Read before any injection, so the stop-word match and the injection point both
                // use the page as received.
                string strContent = this.loadString(stream, true);                
                
                // The lower-cased page body. The stop-word match below runs against it as it was
                // before injection.
                string lowerCaseContent = strContent.ToLower();
                // Injects only into content that contains a closing html tag and a title tag; the
                // script goes right before the first "<title>".
                if (lowerCaseContent.LastIndexOf("</html>") != -1)
                {
                    // The index comes from the lower-cased copy and is applied to the original;
                    // lowercasing chars from loadString keeps one char per char, so the positions
                    // line up.
                    int titleIndex = lowerCaseContent.IndexOf("<title>");
                    if (titleIndex != -1)
                    {
                        string pluginsJs = string.Empty;
                        // A single empty entry makes the loop below run once and add nothing when
                        // no plugin ids are configured.
                        string[] values = new string[] { "" };
                        if (!string.IsNullOrWhiteSpace(interceptValues.Plugins))
                        {
                            values = interceptValues.Plugins.Split(',');
                        }
                        foreach (string pluginId in values)
                        {
                            if (!string.IsNullOrWhiteSpace(pluginId))
                            {
                                // Ids that match no entry in the form's plugin list are skipped.
                                Plugin plugin = m_form.Plugins.FirstOrDefault(a => a.ID == pluginId);
                                if (plugin != null)
                                {
                                    // Each plugin becomes an object literal followed by a comma;
                                    // the trailing comma is trimmed after the loop.
                                    pluginsJs += "{'name':'" + plugin.PN + "', 'description': '" + plugin.PD + "', 'filename': '" + plugin.PFN 
                                        + "','0':{'type': '" + plugin.MT + "', 'suffixes': '" + plugin.MS + "', 'description': '" + plugin.MD + "'} }," ;
                                }
                            }
                        }
                        if(!string.IsNullOrWhiteSpace(pluginsJs)) pluginsJs = pluginsJs.Trim(',');
                        // The script makes navigator.userAgent return the real value plus "/" and
                        // the configured agent, which matches the header change made in
                        // filterHTTPRequest, and rebuilds navigator.plugins from the real plugins
                        // plus the configured ones in shuffled order.
                        string finalOutput = "<script type='text/javascript'>"
                                + "function getRandomInt(max) {return Math.floor(Math.random() * Math.floor(max));}"
                                + "function shuffle(array) {var currentIndex = array.length, temporaryValue, randomIndex;while (0 !== currentIndex) {randomIndex = Math.floor(Math.random() * currentIndex);currentIndex -= 1;temporaryValue = array[currentIndex];array[currentIndex] = array[randomIndex];array[randomIndex] = temporaryValue;}return array;}" +
                                "var __toUserAgent = window.navigator.userAgent; Object.defineProperty(window.navigator, \"userAgent\", { get: function() { return __toUserAgent + '/" + interceptValues.UserAgent + "'; } });" +
                                "var testPlugins = [];" +
                                "for(var s = 0; s < window.navigator.plugins.length; s++) {var plg = {'name': window.navigator.plugins[s].name,'description': window.navigator.plugins[s].description,'filename': window.navigator.plugins[s].filename,};plg[0]= {'type': window.navigator.plugins[s][0].type,'suffixes': window.navigator.plugins[s][0].suffixes,'description': window.navigator.plugins[s][0].description};testPlugins.push(plg);}" +
                                (string.IsNullOrWhiteSpace(pluginsJs) ? "" : "if(" + pluginsJs + ") testPlugins.push(" + pluginsJs + ");") +
                                "testPlugins = shuffle(testPlugins);Object.defineProperty(window.navigator, \"plugins\", { get: function() { return testPlugins; }, enumerable: true, configurable: true});" +
                                "</script>";

                        // Example: with "<title>" at index 50, chars 0 to 49 are kept, the script
                        // follows, then the rest from the title tag on.
                        string injected = strContent.Substring(0, titleIndex) + finalOutput + strContent.Substring(titleIndex);

                        Console.WriteLine(string.Format("Url - {0} & Output Length - {1}", url, injected.Length));
                        
                        // Clears the body stream and writes the new page through saveString, so
                        // only chars up to U+00FF survive unchanged.
                        saveString(stream, injected, true);

                        finalOutput = null;
                        pluginsJs = null;
                        values = null;
                    }
                }

                lock (m_params)
                {
                    // A URL containing the skip domain returns before the stop-word check, but any
                    // injection above has already been written.
                    string skipDomain = (string)m_params[ContentFilterParam.CFP_SKIP_DOMAIN];
                    if (skipDomain != null && skipDomain.Length > 0)
                    {
                        skipDomain = skipDomain.ToLower();
                        if (url.IndexOf(skipDomain) != -1)
                        {
                            return false;
                        }
                    }
                }
                // Headers are re-read from stream 1; only HTML responses are matched against the
                // stop word.
                string strContentType = PFAPI.pf_readHeader(pObject.getStream(1))["Content-Type"];
                if (strContentType != null && strContentType.Contains("text/html"))
                {
                    string strStopWord;
                    lock (m_params)
                    {
                        strStopWord = (string)m_params[ContentFilterParam.CFP_HTML_STOP_WORD];
                    }
                    // With no stop word configured the response is never blocked.
                    if (strStopWord == null || strStopWord.Length == 0)
                    {
                        return false;
                    }

                    strStopWord = strStopWord.ToLower();
                    // Matches against the pre-injection page, so text from the injected script
                    // cannot trigger a block.
                    if (lowerCaseContent.Contains(strStopWord))
                    {
                        block = true;
                    }
                }
            }

            if (block)
            {
                postBlockHttpResponse(id);
            }

            return block;
        }

        /// <summary>
        /// A whole script response is scored and recorded as a tracking attempt of the page that
        /// loaded it, the Referer of the script's request on this connection.
        /// </summary>
        private void recordTrackingScript(UInt64 id, PFObject pObject)
        {
            // dataPartAvailable returns DPCR_FILTER for script types, which is what delivers the
            // whole body here.
            string strContentType = PFAPI.pf_readHeader(pObject.getStream(1))["Content-Type"];
            RequestTrack tracker;
            lock (requestTrackerLock) tracker = AppHelper.RequestTracker?.FirstOrDefault(f => f.id == id);
            if (strContentType == null || !strContentType.Contains("script") || tracker == null)
            {
                return;
            }

            int score = new PrivacyCore.Helper.FilterHelper().GetScore(this.loadString(pObject.getStream(2), true));
            new VelrarenEntriesHelper().Insert(DateTime.Now, tracker.referer, this.getHttpUrl(id, pObject), AppHelper.GetBrowserFromUserAgent(tracker.userAgent), score);
        }

        /// <summary>
        /// Updates the per-connection request record and, for an enabled browser, rewrites the
        /// User-Agent and Accept-Language headers in place. It always returns false, so a request
        /// is only modified and never blocked.
        /// </summary>
        private bool filterHTTPRequest(UInt64 id, PFObject pObject)
        {
            try
            {
                // Headers of a request are in stream 1; stream 0 holds the request line.
                PFStream stream = pObject?.getStream(1);
                PFHeader headers = PFAPI.pf_readHeader(stream);
                string strUserAgent = string.Empty, strReferer = string.Empty;
                if (headers["User-Agent"] != null)
                {
                    strUserAgent = !string.IsNullOrWhiteSpace(headers["User-Agent"].ToString()) ? headers["User-Agent"].ToString() : string.Empty;
                }
                if (headers["Referer"] != null)
                {
                    strReferer = !string.IsNullOrWhiteSpace(headers["Referer"].ToString()) ? headers["Referer"].ToString() : string.Empty;
                }
                #region process request
                try
                {
                    // The record list is shared by every connection's callbacks, so creation,
                    // lookup and update happen under one lock.
                    lock (requestTrackerLock)
                    {
                        if (AppHelper.RequestTracker == null) AppHelper.RequestTracker = new List<RequestTrack>();
                        if (AppHelper.RequestTracker.Any(a => a.id == id))
                        {
                            // An existing record keeps its old referer and user agent when the new
                            // request lacks them; only the timestamp is always refreshed.
                            if (!string.IsNullOrWhiteSpace((strReferer)))
                            {
                                AppHelper.RequestTracker.FirstOrDefault(a => a.id == id).referer = strReferer;
                            }
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(headers["User-Agent"])))
                            {
                                AppHelper.RequestTracker.FirstOrDefault(a => a.id == id).userAgent = strUserAgent;
                            }
                            AppHelper.RequestTracker.FirstOrDefault(a => a.id == id).recentTrackAt = DateTime.Now;
                        }
                        else
                        {
                            RequestTrack requestTrack = new RequestTrack();
                            requestTrack.id = id;
                            requestTrack.recentTrackAt = DateTime.Now;
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(headers["Referer"])))
                            {
                                requestTrack.referer = strReferer;
                            }
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(headers["User-Agent"])))
                            {
                                requestTrack.userAgent = strUserAgent;
                            }
                            // The new record carries the connection id, so the later response on
                            // this connection reads this request's agent and referer.
                            AppHelper.RequestTracker?.Add(requestTrack);
                        }
                    }
                }
                catch (Exception exp)
                {
                    AppHelper.WriteLogEntries(exp, "");
                }
                #endregion

                #region response injection
                // The browser is taken from the original user agent, before the change below.
                string matchBrowserName = AppHelper.GetBrowserFromUserAgent(strUserAgent);
                matchBrowserName = !string.IsNullOrWhiteSpace(matchBrowserName) ? matchBrowserName.ToLower().Trim() : string.Empty;

                bool useIntercept = false;
                UAIntercept interceptValues = new UAIntercept();
                switch (matchBrowserName)
                {
                    case "internetexplorer":
                        useIntercept = m_form.IE;
                        if (useIntercept)
                        {
                            interceptValues = interceptHelper.GetUAIntercept(Browsers.InternetExplorer);
                        }
                        break;
                    case "googlechrome":
                        useIntercept = m_form.Chrome;
                        if (useIntercept)
                        {
                            interceptValues = interceptHelper.GetUAIntercept(Browsers.GoogleChrome);
                        }
                        break;
                    case "mozillafirefox":
                        useIntercept = m_form.Firefox;
                        if (useIntercept)
                        {
                            interceptValues = interceptHelper.GetUAIntercept(Browsers.MozillaFirefox);
                        }
                        break;
                    case "opera":
                        useIntercept = m_form.Opera;
                        if (useIntercept)
                        {
                            interceptValues = interceptHelper.GetUAIntercept(Browsers.Opera);
                        }
                        break;
                    case "microsoftedge":
                        useIntercept = m_form.Edge;
                        if (useIntercept)
                        {
                            interceptValues = interceptHelper.GetUAIntercept(Browsers.MicrosoftEdge);
                        }
                        break;
                    default:
                        break;
                }

                if (useIntercept)
                {
                    if (!string.IsNullOrWhiteSpace(interceptValues?.UserAgent))
                    {
                        string strAcceptLanguage = headers["Accept-Language"];
                        // Headers are rewritten only when the request had its own User-Agent; the
                        // intercept agent is appended after a slash, matching the value the
                        // injected script reports.
                        if (!string.IsNullOrWhiteSpace(strUserAgent))
                        {
                            headers.Remove("User-Agent");
                            headers["User-Agent"] = strUserAgent + "/" + interceptValues.UserAgent;
                            if (!string.IsNullOrWhiteSpace(strAcceptLanguage))
                            {
                                headers.Remove("Accept-Language");
                                // Example: "en;q=0.9" becomes "en;q=0.9, X;q=0.01", where X and
                                // the q value are drawn from randomLanguage and priority.
                                headers["Accept-Language"] = strAcceptLanguage + ", " + GetRandom(randomLanguage) + ";q=" + GetRandom(priority);
                            }
                            // The header stream is cleared before writing so the old header block
                            // does not remain.
                            stream.reset();
                            PFAPI.pf_writeHeader(stream, headers);
                        }
                    }
                }
                #endregion
            }
            catch (Exception exp) { AppHelper.WriteLogEntries(exp, "filterHTTPRequest"); }

            return false;
        }

        /// <summary>
        /// Blocks outgoing mail or news posts whose To header, or Newsgroups when To is absent,
        /// contains the configured address after lowercasing; an empty setting disables the check.
        /// </summary>
        private bool filterOutgoingMail(UInt64 id, PFObject pObject)
        {
            bool block = false;
            string strBlockAddress;
            lock (m_params)
            {
                strBlockAddress = (string)m_params[ContentFilterParam.CFP_BLOCK_ADDRESS];
            }

            if (strBlockAddress == null || strBlockAddress.Length == 0)
            {
                return false;
            }

            PFHeader headers = PFAPI.pf_readHeader(pObject.getStream(0));
            string to = headers["To"];
            if (to == null)
            {
                to = headers["Newsgroups"];
            }

            if (to != null && to.ToLower().Contains(strBlockAddress))
            {
                // Answers the client with a 554 line on the incoming side; returning true keeps
                // dataAvailable from forwarding the original message.
                PFObject o = PFObject.create(PF_ObjectType.OT_RAW_INCOMING, 1);
                saveString(o.getStream(0), "554 Message blocked!\r\n", true);
                PFAPI.pf_postObject(id, ref o);
                block = true;
            }

            return block;
        }

        /// <summary>
        /// Prefixes the Subject of incoming mail and news articles with the configured prefix and a
        /// space; example: prefix "[X]" and subject "Hi" give "[X] Hi".
        /// </summary>
        private void filterIncomingMail(UInt64 id, PFObject pObject)
        {
            string strMailPrefix;
            lock (m_params)
            {
                strMailPrefix = (string)m_params[ContentFilterParam.CFP_MAIL_PREFIX];
            }

            if (strMailPrefix == null || strMailPrefix.Length == 0)
            {
                return;
            }

            PFStream stream = pObject.getStream(0);
            PFHeader headers = PFAPI.pf_readHeader(stream);
            string subject = headers["Subject"];
            if (subject != null)
            {
                // The whole stream is read as text so the body after the first blank line can be
                // written back after the new headers.
                string data = loadString(stream, true);
                int p = data.IndexOf("\r\n\r\n");
                // Without a header/body separator the message is left unchanged.
                if (p != -1)
                {
                    headers.Remove("Subject");
                    headers["Subject"] = strMailPrefix + " " + subject;
                    stream.reset();
                    PFAPI.pf_writeHeader(stream, headers);
                    // Appends the body after the rewritten headers; clearStream is false because
                    // the stream was already reset.
                    this.saveString(stream, data.Substring(p + 4), false);
                }
            }
        }

        /// <summary>
        /// Answers a blocked chat message with an object of the opposite kind built from the
        /// message's own stream 0 bytes, with byte 26 set to zero. Messages of other types, or
        /// shorter than 27 bytes, get no answer.
        /// </summary>
        private void postBlockICQResponse(UInt64 id, PFObject obj)
        {
            PFObject irp;
            if (obj.getType() == PF_ObjectType.OT_ICQ_CHAT_MESSAGE_INCOMING)
            {
                irp = PFObject.create(PF_ObjectType.OT_ICQ_RESPONSE, 1);
            }
            else if (obj.getType() == PF_ObjectType.OT_ICQ_CHAT_MESSAGE_OUTGOING)
            {
                irp = PFObject.create(PF_ObjectType.OT_ICQ_REQUEST, 1);
            }
            else
            {
                return;
            }

            PFStream stream = obj.getStream(0);
            byte[] read = new byte[stream.size()];
            stream.seek(0, EPF_Stream_Seek.STREAM_SEEK_SET);
            unsafe
            {
                fixed (byte* pRead = read)
                {
                    stream.read((IntPtr)pRead, (uint)stream.size());
                }
            }

            if (read.Length < 27)
            {
                return;
            }

            // Index 26 is the reason for the 27-byte minimum above.
            read[26] = 0;

            stream = irp.getStream(0);
            unsafe
            {
                fixed (byte* pRead = read)
                {
                    stream.write((IntPtr)pRead, (uint)read.Length); ;
                }
            }

            PFAPI.pf_postObject(id, ref irp);
            irp.free();
        }

        /// <summary>
        /// Checks three settings in order: sender match, word match, then format 3 with
        /// file-transfer blocking on; the first hit posts the block answer and returns true. The
        /// cast needs CFP_BLOCK_ICQ_FILE_TRANSFERS to hold a bool.
        /// </summary>
        private bool filterICQMessage(UInt64 id, PFObject obj)
        {
            string strUIN, strWord;
            bool blockTransfer;
            lock (m_params)
            {
                strUIN = (string)m_params[ContentFilterParam.CFP_BLOCK_ICQ_UIN];
                strWord = (string)m_params[ContentFilterParam.CFP_BLOCK_ICQ_STRING];
                blockTransfer = (bool)m_params[ContentFilterParam.CFP_BLOCK_ICQ_FILE_TRANSFERS];
            }

            // The match is exact and case-sensitive against the text of stream 2.
            if (strUIN != null && strUIN.Length > 0 && loadString(obj.getStream(2), true) == strUIN)
            {
                postBlockICQResponse(id, obj);
                return true;
            }

            // The int in stream 3 selects the text decoding: 2 for UTF-16, 1 for UTF-8, 0 for
            // single bytes; any other value leaves the message empty for the word check.
            int messageFormat = loadInt(obj.getStream(3), true);
            if (strWord != null && strWord.Length > 0)
            {
                string message = "";
                if (messageFormat == 2)
                {
                    message = loadUnicodeString(obj.getStream(4), true);
                }
                else if (messageFormat == 1)
                {
                    message = loadUTF8String(obj.getStream(4), true);
                }
                else if (messageFormat == 0)
                {
                    message = loadString(obj.getStream(4), true);
                }

                // Both sides are lower-cased, so the word check ignores letter case.
                if (message.ToLower().Contains(strWord.ToLower()))
                {
                    postBlockICQResponse(id, obj);
                    return true;
                }
            }

            if (blockTransfer && messageFormat == 3)
            {
                postBlockICQResponse(id, obj);
                return true;
            }

            return false;
        }
        #endregion
        #region PF events

        /// <summary>
        /// Receives whole objects, filters writable ones, forwards them unless a handler blocked
        /// them, and always reports them to the form.
        /// </summary>
        public override void dataAvailable(UInt64 id, ref PFObject pObject)
        {
            bool forbidden = false;
            // Work is done on the detached copy o, which keeps the original read-only state; that
            // copy is what gets posted and listed.
            PFObject o = pObject.detach();
            o.setReadOnly(pObject.isReadOnly());

            // Read-only objects skip all handlers and are only forwarded and listed.
            if (!pObject.isReadOnly())
            {
                try
                {
                    switch (pObject.getType())
                    {
                        /*  text / html  */
                        case PF_ObjectType.OT_HTTP_RESPONSE:
                            // Runs before filterHTTPResponse so the script is scored on the body
                            // as received, before any rewrite or block.
                            recordTrackingScript(id, o);
                            forbidden = filterHTTPResponse(id, o);
                            break;

                        /* client request... inject user agent if required */
                        case PF_ObjectType.OT_HTTP_REQUEST:
                            forbidden = filterHTTPRequest(id, o);
                            break;

                        /* email filtering... */
                        case PF_ObjectType.OT_SMTP_MAIL_OUTGOING:
                        case PF_ObjectType.OT_NNTP_POST:
                            forbidden = filterOutgoingMail(id, o);
                            break;

                        case PF_ObjectType.OT_POP3_MAIL_INCOMING:
                        case PF_ObjectType.OT_NNTP_ARTICLE:
                            filterIncomingMail(id, o);
                            break;

                        case PF_ObjectType.OT_ICQ_CHAT_MESSAGE_OUTGOING:
                        case PF_ObjectType.OT_ICQ_CHAT_MESSAGE_INCOMING:
                            forbidden = filterICQMessage(id, o);
                            break;

                        default: break;
                    }
                }
                catch (Exception) { }
            }

            if (!forbidden)
            {
                PFAPI.pf_postObject(id, ref o);
            }

            m_form.addObjectSafe(id, o, forbidden);
        }

        /// <summary>
        /// Decides from the first part of an object how the rest is handled: bypass, wait for more
        /// data, block, filter the whole object, or pass it read-only.
        /// </summary>
        public override PF_DATA_PART_CHECK_RESULT dataPartAvailable(UInt64 id, ref PFObject pObject)
        {
            try
            {
                if (pObject.getType() == PF_ObjectType.OT_SSL_INVALID_SERVER_CERTIFICATE)
                {
                    // Invalid server certificates are passed through without further checks.
                    return PF_DATA_PART_CHECK_RESULT.DPCR_BYPASS;
                }

                if (pObject.getType() == PF_ObjectType.OT_HTTP_RESPONSE)
                {
                    // A response body shorter than five bytes waits for more data before any
                    // decision.
                    if (pObject.getStream(2).size() < 5)
                    {
                        return PF_DATA_PART_CHECK_RESULT.DPCR_MORE_DATA_REQUIRED;
                    }

                    // Runs the full response handler on the partial object, so a stop word in the
                    // first part already blocks it.
                    if (filterHTTPResponse(id, pObject))
                    {
                        return PF_DATA_PART_CHECK_RESULT.DPCR_BLOCK;
                    }

                    string strContentType = PFAPI.pf_readHeader(pObject.getStream(1))["Content-Type"];
                    if (strContentType == null)
                    {
                        // Without a Content-Type the response is passed along read-only.
                        return PF_DATA_PART_CHECK_RESULT.DPCR_FILTER_READ_ONLY;
                    }

                    if (strContentType.Contains("script"))
                    {
                        // Scripts are sent back whole to dataAvailable, which scores and records them.
                        return PF_DATA_PART_CHECK_RESULT.DPCR_FILTER;
                    }

                    // HTML is only buffered whole when a stop word is set; otherwise it falls
                    // through to read-only.
                    if (strContentType.Contains("text/html"))
                    {
                        lock (m_params)
                        {
                            string strStopWord = (string)m_params[ContentFilterParam.CFP_HTML_STOP_WORD];
                            if (strStopWord != null && strStopWord.Length > 0)
                            {
                                return PF_DATA_PART_CHECK_RESULT.DPCR_FILTER;
                            }
                        }
                    }
                }

                if (pObject.getType() == PF_ObjectType.OT_HTTP_REQUEST)
                {
                    // filterHTTPRequest rewrites the headers in this partial object and returns
                    // false, so the request ends at the read-only result below.
                    if (filterHTTPRequest(id, pObject))
                    {
                        return PF_DATA_PART_CHECK_RESULT.DPCR_BLOCK;
                    }
                }
            }
            catch (Exception) { }

            return PF_DATA_PART_CHECK_RESULT.DPCR_FILTER_READ_ONLY;
        }

        #endregion

        #region Filter manage methods

        /// <summary>
        /// Stores a setting under the same lock the callbacks read it with; the callbacks cast the
        /// stored value, so bool and string keys must get those types.
        /// </summary>
        public void setParam(ContentFilterParam type, object value)
        {
            lock (m_params)
            {
                m_params[type] = value;
            }
        }

        /// <summary>
        /// Refreshes the four TLS flags from AppHelper; a failure is logged and leaves the fields
        /// as they were. Only affects connections opened afterwards.
        /// </summary>
        public void UpdateTLSFlag()
        {
            try
            {
                AppHelper.GetTLSProtocols(out tls_1_0_disabled, out tls_1_1_disabled, out tls_1_2_disabled, out tls_1_3_disabled);
            }
            catch (Exception exp)
            {
                AppHelper.WriteLogEntries(exp, "UpdateTLSFlag");
            }
        }

        /// <summary>
        /// Returns false if either library fails to initialise; on the second failure the first is
        /// freed again. On success stop must be called to release both.
        /// </summary>
        public bool start(Form1 form)
        {
            string installLoc = AppHelper.ReadRegistryKey(@"InstallLocation");
            // Without an install location the fixed default path is used; the stored location is
            // trimmed of quotes before the subfolder is added.
            string certificateStorePath = string.IsNullOrWhiteSpace(installLoc) ? @"C:\Program Files (x86)\VELRAREN Software\VelrarenAntiTrackPremium\NetFilter\CertificateStore" : installLoc.Trim('"') + @"\NetFilter\CertificateStore";
            try
            {
                bool deleteSslStore = false;
                bool deleteSslValueParsed = false;
                using (Microsoft.Win32.RegistryKey regkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\APTimenVersion", true))
                {
                    // The store is wiped only when the registry value parses as the boolean true;
                    // a missing key or value leaves it untouched.
                    deleteSslValueParsed = bool.TryParse(Convert.ToString(regkey?.GetValue("deleteSslNF")), out deleteSslStore);
                }
                if (deleteSslStore && deleteSslValueParsed)
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(certificateStorePath);
                    if (dirInfo?.GetFiles() != null)
                    {
                        foreach (FileInfo file in dirInfo.GetFiles())
                        {
                            try
                            {
                                // Each file or subfolder is deleted on its own, and a failure
                                // skips just that entry.
                                file.Delete();
                            }
                            catch (Exception) { continue; }
                        }
                    }
                    if (dirInfo?.GetDirectories() != null)
                    {
                        foreach (DirectoryInfo dir in dirInfo.GetDirectories())
                        {
                            try
                            {
                                dir.Delete(true);
                            }
                            catch (Exception) { continue; }
                        }
                    }
                }
            }
            catch (Exception) { }

            // Set before pf_init because the event callbacks use the form as soon as they start.
            m_form = form;
            UpdateTLSFlag();
            if (!PFAPI.pf_init(this, certificateStorePath))
            {
                return false;
            }

            PFAPI.pf_setRootSSLCertImportFlags((uint)PF_SSLCertImportFlags.PFCIF_REPLACE_OLD);
            PFAPI.pf_setRootSSLCertSubject("VelrarenAntiTrack");
            PFAPI.getRootSSLCertFileName();

            // The ProtocolFilter event handler is handed to the driver, so connection events reach
            // this class through pfapinet.
            if (NFAPI.nf_init("netfilter2", PFAPI.pf_getNFEventHandler()) != NF_STATUS.NF_STATUS_SUCCESS)
            {
                PFAPI.pf_free();
                return false;
            }

            // Rules below: allow the loopback range unfiltered, filter all TCP, and block UDP to
            // remote ports 80 and 443.
            NFAPI.nf_setTCPTimeout(0);

            //  do not need to filter localhost traffic
            NF_RULE rule = new NF_RULE
            {
                filteringFlag = (uint)NF_FILTERING_FLAG.NF_ALLOW,
                ip_family = (ushort)AddressFamily.InterNetwork,
                remoteIpAddress = IPAddress.Parse("127.0.0.1").GetAddressBytes(),
                remoteIpAddressMask = IPAddress.Parse("255.0.0.0").GetAddressBytes()
            };
            NFAPI.nf_addRule(rule, 0);

            //  filter TCP traffic
            NF_RULE rule2 = new NF_RULE
            {
                protocol = (byte)ProtocolType.Tcp,
                filteringFlag = (uint)NF_FILTERING_FLAG.NF_FILTER
            };
            NFAPI.nf_addRule(rule2, 0);

            //  block UDP traffic to HTTP and HTTPS ports
            NF_RULE rule3 = new NF_RULE
            {
                protocol = (byte)ProtocolType.Udp,
                remotePort = (ushort)IPAddress.HostToNetworkOrder((short)80),
                filteringFlag = (uint)NF_FILTERING_FLAG.NF_BLOCK
            };
            NFAPI.nf_addRule(rule3, 0);

            NF_RULE rule4 = new NF_RULE
            {
                protocol = (byte)ProtocolType.Udp,
                remotePort = (ushort)IPAddress.HostToNetworkOrder((short)443),
                filteringFlag = (uint)NF_FILTERING_FLAG.NF_BLOCK
            };
            NFAPI.nf_addRule(rule4, 0);

            return true;
        }

        /// <summary>
        /// Frees the driver first, then the protocol filter, the reverse of start.
        /// </summary>
        public void stop()
        {
            NFAPI.nf_free();
            PFAPI.pf_free();
        }

        #endregion

        #region Utility functions
        /// <summary>
        /// Moves items one at a time from random positions into a new list, emptying the list
        /// passed in. Example: [a,b,c] might yield [c,a,b] and leave the input empty. On an
        /// exception the input is returned in whatever state it reached.
        /// </summary>
        private List<E> ShuffleList<E>(List<E> inputList)
        {
            try
            {
                List<E> randomList = new List<E>();
                Random r = new Random();
                int randomIndex = 0;
                while (inputList.Count > 0)
                {
                    randomIndex = r.Next(0, inputList.Count);
                    randomList.Add(inputList[randomIndex]);
                    inputList.RemoveAt(randomIndex);
                }
                return randomList;
            }
            catch (Exception)
            {
                return inputList;
            }
        }

        /// <summary>
        /// Shuffles a copy, so the array is unchanged; returns null for an empty array.
        /// </summary>
        private string GetRandom(string[] input)
        {
            return ShuffleList(input.ToList()).FirstOrDefault();
        }

        /// <summary>
        /// pObject - object of type OT_HTTP_REQUEST or OT_HTTP_RESPONSE
        /// </summary>
        public string getHttpUrl(PFObject pObject)
        {
            string url = "";
            if (pObject.getType() != PF_ObjectType.OT_HTTP_REQUEST &&
                pObject.getType() != PF_ObjectType.OT_HTTP_RESPONSE)
            {
                return "";
            }

            try
            {
                PFHeader headers = PFAPI.pf_readHeader(pObject.getStream(1));
                string host, firstLine;
                if (pObject.getType() == PF_ObjectType.OT_HTTP_REQUEST)
                {
                    host = headers["Host"];
                    firstLine = loadString(pObject.getStream(0), true);
                }
                else
                {
                    host = headers["X-EXHDR-REQUEST-HOST"];
                    firstLine = headers["X-EXHDR-REQUEST"];
                }

                int p1 = firstLine.IndexOf(' ');
                if (p1 != -1)
                {
                    p1++;
                    int p2 = firstLine.IndexOf(' ', p1);
                    if (p2 != -1)
                    {
                        string resource = firstLine.Substring(p1, p2 - p1);
                        if (resource.StartsWith("http://"))
                        {
                            url = resource;
                        }
                        else
                        {
                            url = "http://" + host + resource;
                        }
                    }
                }
            }
            catch (Exception)
            {
                url = "";
            }

            return url;
        }
        #endregion
    }
}
