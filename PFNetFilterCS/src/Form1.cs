using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using nfapinet;
using pfapinet;
using PFNetFilterCS.Helper;
using PrivacyCore.Models.Helpers;

namespace PFNetFilterCS
{
    /// <summary>
    /// The filter's window. When shown it reads the plugins, the default whitelist and the category
    /// thresholds, sets the filter parameters and starts the Filter (the per-browser switches,
    /// Config GlobalFGChanges*, are read when asked); closing it, or the main app's close event,
    /// stops the Filter. It lists the filtered connections and the objects passed through them.
    /// </summary>
    public class Form1 : Form
    {
        private readonly Filter filter = new Filter();
        private readonly ListView sessionList = new ListView { Dock = DockStyle.Top, Height = 180, View = View.Details, FullRowSelect = true };
        private readonly ListView objectList = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        private RegisteredWaitHandle closeWait;

        // Read on every request, as UA_Intercept is: the main app turns browsers on and off while
        // the filter runs.
        public bool IE => IsOn("GlobalFGChangesIE");
        public bool Chrome => IsOn("GlobalFGChangesCH");
        public bool Firefox => IsOn("GlobalFGChangesFF");
        public bool Opera => IsOn("GlobalFGChangesOPERA");
        public bool Edge => IsOn("GlobalFGChangesEDGE");
        public IEnumerable<Plugin> Plugins { get; private set; } = new List<Plugin>();

        public Form1()
        {
            Text = "PFNetFilterCS";
            Width = 640;
            Height = 480;
            sessionList.Columns.Add("Connection", 100);
            sessionList.Columns.Add("Process", 500);
            objectList.Columns.Add("Connection", 100);
            objectList.Columns.Add("Object", 400);
            objectList.Columns.Add("Blocked", 100);
            Controls.Add(objectList);
            Controls.Add(sessionList);
            Shown += (s, e) => StartFilter();
            FormClosed += (s, e) => StopFilter();
        }

        private void StartFilter()
        {
            Plugins = PrivacyCore.PrivacyCore.Instance.InterceptHelper.GetPlugins();
            VelrarenEntriesHelper.DefaultDomainWhitelist = PrivacyCore.PrivacyCore.Instance.WhitelistHelper.GetDefaultCookieWhitelist().ToList();
            AppHelper.CategoryThreshold = PrivacyCore.PrivacyCore.Instance.CommonHelper.GetCategoryThreshold();

            filter.setParam(ContentFilterParam.CFP_FILTER_SSL, true);
            filter.setParam(ContentFilterParam.CFP_FILTER_RAW, false);
            filter.setParam(ContentFilterParam.CFP_BLOCK_ICQ_FILE_TRANSFERS, false);
            if (!filter.start(this))
            {
                AppHelper.WriteLogEntries(new InvalidOperationException("The filter did not start."), "Form1 => StartFilter");
                return;
            }

            // The main app stops the filter by setting this event (StopVelrarenFilter); a set left
            // from the last stop is cleared.
            EventWaitHandle closeEvent = new EventWaitHandle(false, EventResetMode.ManualReset, PrivacyCore.PrivacyCore.Instance.CommonHelper.GetEventWaitForNFClose());
            closeEvent.Reset();
            closeWait = ThreadPool.RegisterWaitForSingleObject(closeEvent, (state, timedOut) => BeginInvoke(new Action(Close)), null, -1, true);
        }

        private static bool IsOn(string key)
        {
            Dictionary<string, string> config = new Dictionary<string, string> { { key, "" } };
            new ConfigKeyHelper().GetAppConfigItemValues(ref config, AppHelper.GetConnectionString());
            return config.TryGetValue(key, out string value) && value.Trim().ToLower() == "true";
        }

        private void StopFilter()
        {
            if (closeWait == null)
                return;
            closeWait.Unregister(null);
            filter.stop();
        }

        public void updateSessionListSafe(ulong id, NF_TCP_CONN_INFO pConnInfo, bool newItem)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => updateSessionListSafe(id, pConnInfo, newItem)));
                return;
            }
            if (newItem)
                sessionList.Items.Add(new ListViewItem(new[] { id.ToString(), NFAPI.nf_getProcessName(pConnInfo.processId) }) { Name = id.ToString() });
            else
                sessionList.Items.RemoveByKey(id.ToString());
        }

        public void addObjectSafe(ulong id, PFObject pObject, bool blocked)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => addObjectSafe(id, pObject, blocked)));
                return;
            }
            objectList.Items.Add(new ListViewItem(new[] { id.ToString(), pObject.getType().ToString(), blocked ? "blocked" : "" }));
        }
    }
}
