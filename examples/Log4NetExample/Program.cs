using System;
using System.Collections.Generic;
using SoltaVo.Windows.Framework.Log4Net;

namespace Log4NetExample
{
    /// <summary>
    /// Usage: Log4NetExample.exe [Debug|Info|Warn|Error|Fatal]
    /// Logs at every level to the console and to logs/yyyy-MM-dd.log beside the program; lines below the chosen level are dropped.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var level = args.Length > 0 ? (LogLevel)Enum.Parse(typeof(LogLevel), args[0], true) : LogLevel.Info;
            // First use reads the config's log4net section, which replaces the root's outputs: so it comes before the appenders.
            var configured = LogHelper.LogInstance;
            SoltaVoLogManager.Instance.logAppenders = new List<AbstractLog4Net> { new LogConsoleAppender(level), new LogFileAppender(level) };
            SoltaVoLogManager.Instance.InitLogAppender();

            configured.Debug("LogHelper.LogInstance: debug");
            configured.Info("LogHelper.LogInstance: info");
            configured.Warn("LogHelper.LogInstance: warn");
            configured.Error("LogHelper.LogInstance: error");

            var managed = SoltaVoLogManager.Instance.LoggerInstance;
            managed.Debug<SoltaVoLogManager>("SoltaVoLogManager logger: debug");
            managed.Info<SoltaVoLogManager>("SoltaVoLogManager logger: info");
            managed.Warn<SoltaVoLogManager>("SoltaVoLogManager logger: warn");
            managed.Error<SoltaVoLogManager>("SoltaVoLogManager logger: error", new InvalidOperationException("an example exception"));
            SoltaVoLogManager.Instance.Dispose();
        }
    }
}
