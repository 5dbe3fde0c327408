// Stand-in for the Upd update-server client (outside code, its server cannot be had). Written from
// the main app's (dravoVik) calls: opening the service succeeds and reports, through the callback, that
// the running version is the newest one. It never finds, downloads or starts an update.
using System.Reflection;

namespace Upd
{
    public class ReturnStatus
    {
        public bool ErrorStatus { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class UpdateCheck
    {
        /// <summary>nMode: 0 nothing to do, 1 up to date, 2 new version found, 3 download complete, 6 close the app.</summary>
        public delegate void evResultProcUpd(int nType, int nMode, string strParameter);

        public const int ModeUpToDate = 1;

        public UpdateCheck() { }

        public UpdateCheck(uint productId, int moduleId, uint channelId)
        {
            ProductId = productId;
            ModuleId = moduleId;
            ChannelId = channelId;
        }

        public uint ProductId { get; }
        public int ModuleId { get; }
        public uint ChannelId { get; }

        /// <summary>The running program's title.</summary>
        public string Title { get; private set; } = string.Empty;

        /// <summary>The newest version known: the running one.</summary>
        public string VersionStr { get; private set; } = string.Empty;

        public string ReleaseDateStr { get; private set; } = string.Empty;

        /// <summary>The downloaded update file: none.</summary>
        public string UpdateFile { get; private set; } = string.Empty;

        public int Action { get; private set; }

        public ReturnStatus OpenUpdateSrv(evResultProcUpd callback)
        {
            Assembly running = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            Title = running.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? running.GetName().Name;
            VersionStr = running.GetName().Version?.ToString() ?? string.Empty;
            callback?.Invoke(0, ModeUpToDate, VersionStr);
            return new ReturnStatus { ErrorStatus = true, ErrorMessage = string.Empty };
        }

        public void SetAction(int action)
        {
            Action = action;
        }

        public void CloseUpdateSrv()
        {
            Action = 0;
        }
    }
}
