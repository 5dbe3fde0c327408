/*
 * Builds an NLog configuration with one file target for all levels, writing to PrivacyCore.log
 * under Generic.GetErrorLogLocation. It names the logger after the product's app name.
 */
using NLog;
using NLog.Config;
using NLog.Targets;

namespace PrivacyCore.Helper
{
    /// <summary>
    /// The product's log: PrivacyCore.log in the product's Log folder (Generic.GetErrorLogLocation).
    /// </summary>
    public class LogHelper
    {
        public Logger Logger { get; }

        public LogHelper(Generic generic)
        {
            var config = new LoggingConfiguration();
            config.AddRuleForAllLevels(new FileTarget("file")
            {
                FileName = generic.GetErrorLogLocation() + "\\PrivacyCore.log",
                Layout = "${longdate}|${level:uppercase=true}|${logger}|${message} ${exception:format=tostring}"
            });
            // This replaces the process-wide NLog configuration, so the last LogHelper constructed
            // decides where every logger writes.
            LogManager.Configuration = config;
            Logger = LogManager.GetLogger(generic.GetAppName());
        }
    }
}
