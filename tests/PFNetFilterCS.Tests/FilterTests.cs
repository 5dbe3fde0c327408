/*
 * Runs the network filter app through `FilterRun` and checks what reaches the traffic filter and
 * its callbacks. Each test opens a `FilterRun`, optionally seeded with SQL, connects fake
 * processes with `Connect` and feeds `PFObject`s to `Filter.dataPartAvailable` or
 * `Filter.dataAvailable`. It then reads the changed streams, the objects posted back through
 * `Posted`, the form's lists, the database via `Sql` and the registry. Parameters set with
 * `setParam` before a connection decide which filters that connection gets.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using nfapinet;
using pfapinet;
using PFNetFilterCS.Helper;
using Xunit;

namespace PFNetFilterCS.Tests
{
    public class FilterTests
    {
        /// <summary>
        /// Seeds the config so the `GlobalFGChangesCH` key is 'true', and adds a `UA_Intercept` row
        /// for GoogleChrome with tag 'TAG1' and plugins '1'. Tests that need the browser changes
        /// pass this SQL to `FilterRun`.
        /// </summary>
        private const string TagChrome = "UPDATE Config SET [Value] = 'true' WHERE [Key] = 'GlobalFGChangesCH';"
            + "INSERT INTO UA_Intercept (UserAgent, Plugins, BrowserFor) VALUES ('TAG1', '1', 'GoogleChrome');";

        /// <summary>
        /// Builds a request with the status line as stream 0 and the headers as stream 1. Tests
        /// read stream 1 back with `pf_readHeader` to see what the filter changed.
        /// </summary>
        private static PFObject Request(string agent) => FilterRun.Object(PF_ObjectType.OT_HTTP_REQUEST,
            "GET /page HTTP/1.1\r\n", "Host: example.com\r\nUser-Agent: " + agent + "\r\nAccept-Language: en-US,en;q=0.9\r\n\r\n");

        /// <summary>
        /// The response body is stream 2. The `X-EXHDR-REQUEST-HOST` and `X-EXHDR-REQUEST` headers
        /// carry the host and request line, so the filter can tell which page the response belongs
        /// to.
        /// </summary>
        private static PFObject Response(string body) => FilterRun.Object(PF_ObjectType.OT_HTTP_RESPONSE,
            "HTTP/1.1 200 OK\r\n", "Content-Type: text/html\r\nX-EXHDR-REQUEST-HOST: example.com\r\nX-EXHDR-REQUEST: GET /page HTTP/1.1\r\n\r\n", body);

        [Fact]
        public void TheFilterIsBuiltUnderTheNameTheAppStartsAndStops()
        {
            // The net filter app name reported by the shared helper must equal this assembly's
            // name.
            Assert.Equal(new PrivacyCore.Helper.Generic(PrivacyCore.Models.Enum.Products.VelrarenAntiTrack).GetNetFilterAppName(), typeof(Form1).Assembly.GetName().Name);
        }

        [Fact]
        public void ShowingTheFormStartsTheFilterAndTheCloseEventStopsIt()
        {
            using (var run = new FilterRun())
            {
                Assert.Equal("netfilter2", NFAPI.DriverName);
                // Four driver rules are expected, in this order: allow, filter, block, block.
                Assert.Equal(4, NFAPI.Rules.Count);
                Assert.Equal(new[] { NF_FILTERING_FLAG.NF_ALLOW, NF_FILTERING_FLAG.NF_FILTER, NF_FILTERING_FLAG.NF_BLOCK, NF_FILTERING_FLAG.NF_BLOCK }, NFAPI.Rules.Select(r => (NF_FILTERING_FLAG)r.filteringFlag).ToArray());
                // The certificate store must sit under the test environment root, not under a real
                // install path.
                Assert.Equal(run.Env.Root + @"\NetFilter\CertificateStore", PFAPI.DataFolder);

                // Sets the named global close event from outside, as another process would. The
                // loop then pumps messages for at most 100 × 20 ms = 2 s, so the form can close on
                // its own thread.
                new EventWaitHandle(false, EventResetMode.ManualReset, "AVATP_NF-GLOBAL_CloseApplication").Set();
                for (int i = 0; i < 100 && !run.Form.IsDisposed; i++)
                {
                    Thread.Sleep(20);
                    Application.DoEvents();
                }
                // Null driver name and null PFAPI handler show that closing detached both APIs.
                Assert.Null(NFAPI.DriverName);
                Assert.Null(PFAPI.EventHandler);
            }
        }

        [Fact]
        public void ParametersSetOnTheFilterDecideTheSslAndRawFilters()
        {
            using (var run = new FilterRun())
            {
                // The first connection opens before `CFP_FILTER_RAW` is set, so it gets SSL but no
                // RAW filter. Only the later connection gets RAW, which shows parameters apply to
                // connections made after they are set.
                ulong first = run.Connect(FilterRun.Chrome);
                run.Filter.setParam(ContentFilterParam.CFP_FILTER_RAW, true);
                ulong second = run.Connect(FilterRun.Chrome);

                Assert.True(PFAPI.pf_isFilterActive(first, PF_FilterType.FT_SSL));
                Assert.False(PFAPI.pf_isFilterActive(first, PF_FilterType.FT_RAW));
                Assert.True(PFAPI.pf_isFilterActive(second, PF_FilterType.FT_RAW));
            }
        }

        [Fact]
        public void AnAllowedBrowsersConnectionGetsTheProtocolFiltersAndIsListedWhileOpen()
        {
            using (var run = new FilterRun())
            {
                ulong browser = run.Connect(FilterRun.Chrome);
                // Any non-browser process works for the contrast; it gets only the proxy filter
                // and no HTTP filter.
                ulong other = run.Connect(@"C:\Windows\notepad.exe");

                Assert.True(PFAPI.pf_isFilterActive(browser, PF_FilterType.FT_HTTP));
                Assert.True(PFAPI.pf_isFilterActive(browser, PF_FilterType.FT_SMTP));
                Assert.True(PFAPI.pf_isFilterActive(other, PF_FilterType.FT_PROXY));
                Assert.False(PFAPI.pf_isFilterActive(other, PF_FilterType.FT_HTTP));
                // Open connections are listed in `List(0)` under their id as text. A `tcpClosed`
                // for that id removes the entry.
                Assert.NotNull(run.List(0).Items[browser.ToString()]);

                NFAPI.EventHandler.tcpClosed(browser, new NF_TCP_CONN_INFO { processId = (uint)browser });
                Assert.Null(run.List(0).Items[browser.ToString()]);
            }
        }

        [Fact]
        public void RequestHeadersOfAnEnabledBrowserGetTheTagAndALanguage()
        {
            using (var run = new FilterRun(TagChrome))
            {
                ulong id = run.Connect(FilterRun.Chrome);
                PFObject request = Request(FilterRun.ChromeAgent);

                // Requests are changed in place and reported as `DPCR_FILTER_READ_ONLY`, so the
                // filter does not wait for the response before passing the request on.
                Assert.Equal(PF_DATA_PART_CHECK_RESULT.DPCR_FILTER_READ_ONLY, run.Filter.dataPartAvailable(id, ref request));

                PFHeader headers = PFAPI.pf_readHeader(request.getStream(1));
                Assert.Equal(FilterRun.ChromeAgent + "/TAG1", headers["User-Agent"]);
                // The original language list stays, and one two-letter language is appended with a
                // q such as 0.01 or 0.001.
                Assert.Matches(@"^en-US,en;q=0\.9, [a-z]{2};q=0\.0*1$", headers["Accept-Language"]);
                Assert.Equal("example.com", headers["Host"]);
                // The tracker keeps the agent as it arrived, without the '/TAG1' suffix.
                Assert.Equal(FilterRun.ChromeAgent, AppHelper.RequestTracker.Single(t => t.id == id).userAgent);

                // The main app turns the browser off while the filter runs: the next request is left as it is.
                run.Sql("UPDATE Config SET [Value] = 'false' WHERE [Key] = 'GlobalFGChangesCH';");
                // A fresh request is needed because the earlier object already holds the tagged
                // header.
                request = Request(FilterRun.ChromeAgent);
                run.Filter.dataPartAvailable(id, ref request);
                Assert.Equal(FilterRun.ChromeAgent, PFAPI.pf_readHeader(request.getStream(1))["User-Agent"]);

                // Requests of many connections arrive on the driver's threads at once; each connection is tracked.
                ulong[] ids = Enumerable.Range(0, 400).Select(i => run.Connect(FilterRun.Chrome)).ToArray();
                // 400 connections are sent with up to 16 at a time, so tracking runs into
                // concurrent calls. Each id must still end up with exactly one tracker entry.
                System.Threading.Tasks.Parallel.ForEach(ids, new System.Threading.Tasks.ParallelOptions { MaxDegreeOfParallelism = 16 }, other =>
                {
                    PFObject otherRequest = Request(FilterRun.ChromeAgent);
                    run.Filter.dataPartAvailable(other, ref otherRequest);
                });
                Assert.All(ids, other => Assert.Equal(FilterRun.ChromeAgent, AppHelper.RequestTracker.Single(t => t.id == other).userAgent));
            }
        }

        [Fact]
        public void AnHtmlPageGetsTheDisguiseScriptWithTheConfiguredPlugins()
        {
            using (var run = new FilterRun(TagChrome))
            {
                ulong id = run.Connect(FilterRun.Chrome);
                PFObject request = Request(FilterRun.ChromeAgent);
                run.Filter.dataPartAvailable(id, ref request);
                PFObject response = Response("<html><head><title>X</title></head><body>hello</body></html>");

                run.Filter.dataPartAvailable(id, ref response);

                // The script is inserted right after `<head>`, and the rest of the page is kept
                // byte for byte.
                string body = FilterRun.Text(response.getStream(2));
                Assert.StartsWith("<html><head><script type='text/javascript'>", body);
                Assert.EndsWith("</script><title>X</title></head><body>hello</body></html>", body);
                Assert.Contains("return __toUserAgent + '/TAG1';", body);
                // Plugin '1' from the seed SQL turns into this plugin object inside the generated
                // condition.
                Assert.Contains("if({'name':'Document Viewer', 'description': 'Portable Document Format', 'filename': 'docview.dll','0':{'type': 'application/pdf', 'suffixes': 'pdf', 'description': 'Portable Document Format'} }) testPlugins.push(", body);
            }
        }

        [Fact]
        public void WithoutAConfiguredPluginTheScriptHasNoEmptyCondition()
        {
            // Overwrites the plugins value of the seeded row. The check is that the script is
            // still built without an empty `if()`.
            using (var run = new FilterRun(TagChrome + "UPDATE UA_Intercept SET Plugins = '70';"))
            {
                ulong id = run.Connect(FilterRun.Chrome);
                PFObject request = Request(FilterRun.ChromeAgent);
                run.Filter.dataPartAvailable(id, ref request);
                PFObject response = Response("<html><head><title>X</title></head></html>");

                run.Filter.dataPartAvailable(id, ref response);

                string body = FilterRun.Text(response.getStream(2));
                Assert.Contains("testPlugins = shuffle(testPlugins);", body);
                Assert.DoesNotContain("if()", body);
            }
        }

        [Fact]
        public void APageWithTheStopWordIsReplacedByTheBlockPageUnlessItsHttpsDomainIsSkipped()
        {
            using (var run = new FilterRun(TagChrome))
            {
                run.Filter.setParam(ContentFilterParam.CFP_HTML_STOP_WORD, "casino");
                run.Filter.setParam(ContentFilterParam.CFP_BLOCK_PAGE, "<h1>Blocked</h1>");
                ulong id = run.Connect(FilterRun.Chrome);
                PFObject request = Request(FilterRun.ChromeAgent);
                run.Filter.dataPartAvailable(id, ref request);
                PFObject response = Response("<html><body>Online Casino</body></html>");

                // The stop word matches the body "Online Casino" regardless of case. The response
                // is blocked, and a replacement is posted to the connection instead.
                Assert.Equal(PF_DATA_PART_CHECK_RESULT.DPCR_BLOCK, run.Filter.dataPartAvailable(id, ref response));
                PFObject block = run.Posted(id, PF_ObjectType.OT_HTTP_RESPONSE);
                Assert.Equal("HTTP/1.1 404 Not OK\r\n", FilterRun.Text(block.getStream(0)));
                // "<h1>Blocked</h1>" is 4 + 7 + 5 = 16 characters, so Content-Length is "16".
                Assert.Equal("16", PFAPI.pf_readHeader(block.getStream(1))["Content-Length"]);
                Assert.Equal("<h1>Blocked</h1>", FilterRun.Text(block.getStream(2)));

                // Once the response's host is listed as a skipped https domain, the same body is
                // passed with `DPCR_FILTER` instead of being blocked.
                run.Filter.setParam(ContentFilterParam.CFP_SKIP_DOMAIN, "https://example.com");
                response = Response("<html><body>Online Casino</body></html>");
                Assert.Equal(PF_DATA_PART_CHECK_RESULT.DPCR_FILTER, run.Filter.dataPartAvailable(id, ref response));
            }
        }

        [Fact]
        public void MailToABlockedAddressIsRefusedAndIncomingMailGetsThePrefix()
        {
            using (var run = new FilterRun())
            {
                run.Filter.setParam(ContentFilterParam.CFP_BLOCK_ADDRESS, "bad@example.com");
                run.Filter.setParam(ContentFilterParam.CFP_MAIL_PREFIX, "[X]");
                ulong id = run.Connect(FilterRun.Chrome);
                // The recipient's case differs from the blocked address, so the match must ignore
                // case.
                PFObject outgoing = FilterRun.Object(PF_ObjectType.OT_SMTP_MAIL_OUTGOING, "To: Bad@Example.com\r\nSubject: Hello\r\n\r\nBody\r\n");
                PFObject incoming = FilterRun.Object(PF_ObjectType.OT_POP3_MAIL_INCOMING, "From: a@example.com\r\nSubject: Hi\r\n\r\nBody\r\n");

                run.Filter.dataAvailable(id, ref outgoing);
                run.Filter.dataAvailable(id, ref incoming);

                // The refused mail is answered with a 554 reply posted as raw incoming data, and
                // the mail itself is never posted onward.
                Assert.Equal("554 Message blocked!\r\n", FilterRun.Text(run.Posted(id, PF_ObjectType.OT_RAW_INCOMING).getStream(0)));
                Assert.Null(run.Posted(id, PF_ObjectType.OT_SMTP_MAIL_OUTGOING));
                // Incoming mail gets the prefix and a space before its subject, and every other
                // byte stays the same.
                Assert.Equal("From: a@example.com\r\nSubject: [X] Hi\r\n\r\nBody\r\n", FilterRun.Text(run.Posted(id, PF_ObjectType.OT_POP3_MAIL_INCOMING).getStream(0)));
                // `List(1)` gets one row per mail in arrival order. Its third column reads
                // "blocked" for the refused mail and is empty for the passed one.
                Assert.Equal(new[] { "blocked", "" }, run.List(1).Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text));
            }
        }

        [Fact]
        public void AnIcqMessageWithTheBlockedWordIsAnsweredInsteadOfSent()
        {
            using (var run = new FilterRun())
            {
                run.Filter.setParam(ContentFilterParam.CFP_BLOCK_ICQ_STRING, "spam");
                ulong id = run.Connect(FilterRun.Chrome);
                // Stream 0 is 30 'm' characters. The other streams hold the message fields, with
                // "Buy SPAM now" as the text that matches "spam" regardless of case.
                PFObject message = FilterRun.Object(PF_ObjectType.OT_ICQ_CHAT_MESSAGE_OUTGOING, new string('m', 30), "", "123456", "\0\0\0\0", "Buy SPAM now");

                run.Filter.dataAvailable(id, ref message);

                Assert.Null(run.Posted(id, PF_ObjectType.OT_ICQ_CHAT_MESSAGE_OUTGOING));
                string reply = FilterRun.Text(run.Posted(id, PF_ObjectType.OT_ICQ_REQUEST).getStream(0));
                // The reply has the same 30 characters as stream 0, except that the character at
                // index 26 is set to zero.
                Assert.Equal(new string('m', 26) + "\0mmm", reply);
            }
        }

        [Fact]
        public void AFingerprintingScriptLoadedByAPageIsRecordedOnceAnHourWithCountersAndRegistry()
        {
            using (var run = new FilterRun("UPDATE Config SET [Value] = 'true' WHERE [Key] = 'GlobalFGChangesCH';"))
            {
                ulong id = run.Connect(FilterRun.Chrome);
                // The Referer gives the parent page. It becomes `ParentURL` in the stored row.
                PFObject request = FilterRun.Object(PF_ObjectType.OT_HTTP_REQUEST, "GET /t.js HTTP/1.1\r\n",
                    "Host: tracker.example.net\r\nUser-Agent: " + FilterRun.ChromeAgent + "\r\nReferer: https://www.cnn.com/world\r\n\r\n");
                run.Filter.dataPartAvailable(id, ref request);
                // The same script is delivered twice, but only one row is stored and the counters
                // each reach 1. Every response is still passed with `DPCR_FILTER`.
                for (int i = 0; i < 2; i++)
                {
                    PFObject script = FilterRun.Object(PF_ObjectType.OT_HTTP_RESPONSE, "HTTP/1.1 200 OK\r\n",
                        "Content-Type: application/javascript\r\nX-EXHDR-REQUEST-HOST: tracker.example.net\r\nX-EXHDR-REQUEST: GET /t.js HTTP/1.1\r\n\r\n",
                        "var a = navigator.userAgent, p = navigator.plugins, l = navigator.language;");
                    Assert.Equal(PF_DATA_PART_CHECK_RESULT.DPCR_FILTER, run.Filter.dataPartAvailable(id, ref script));
                    run.Filter.dataAvailable(id, ref script);
                }
                // Below its category's threshold a tracker is not recorded.
                Assert.False(new VelrarenEntriesHelper().Insert(DateTime.Now, "https://shop.example.org/", "https://tracker.example.net/t.js", "GoogleChrome", 45));

                // The stored row holds the referring page, the script URL, the category "news",
                // score 45, the blocked flag 1 and the browser.
                Assert.Equal("https://www.cnn.com/world|https://tracker.example.net/t.js|news|45|1|GoogleChrome", run.Sql("SELECT ParentURL, ChildURL, Category, TrackingScore, IsBlocked, BrowserFor FROM TrackOFFEntries;"));
                Assert.Equal("1|1|1", run.Sql("SELECT group_concat([Value], '|') FROM Config WHERE [Key] IN ('TrackingAttemptsBlocked', 'TrackingAttemptsBlocked_Today', 'TrackingAttemptsBlocked_Year');"));
                // Drops the first five characters of `UserKey` so the rest opens under
                // `CurrentUser`. The `p_atta` value there mirrors the counter.
                Assert.Equal("1", Registry.CurrentUser.OpenSubKey(FilterRun.UserKey.Substring(5)).GetValue("p_atta"));

                // The formatted copy of the date keeps afternoon hours apart from the morning ones.
                Assert.True(new VelrarenEntriesHelper().Insert(new DateTime(2026, 12, 17, 15, 30, 0), "https://www.cnn.com/us", "https://tracker.example.net/t.js", "GoogleChrome", 45));
                // The long date copy uses a 24-hour clock with milliseconds, so 15:30 is stored as
                // "15:30:00.000".
                Assert.Equal("2026/12/17 15:30:00.000", run.Sql("SELECT TrackOFFEntryDateLong FROM TrackOFFEntries WHERE ParentURL = 'https://www.cnn.com/us';"));
            }
        }
    }
}
