/*
 * Builds a log4net console appender that writes only events at or above a chosen level. The
 * constructor converts the LogLevel once. InitAppender then uses it as the lower bound of a level
 * range filter and hands the appender to BasicConfigurator, which attaches it to the root logger.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using PatternLayout = log4net.Layout.PatternLayout;

namespace SoltaVo.Windows.Framework.Log4Net
{
    public class LogConsoleAppender : AbstractLog4Net
    {
        private log4net.Core.Level level { get; set; }

        /// <summary>
        /// With no argument the minimum is Debug, so every level is written.
        /// </summary>
        public LogConsoleAppender()
            : this(LogLevel.Debug)
        {
        }

        public LogConsoleAppender(LogLevel level)
        {
            this.level = ConvertLogLevel2Level(level);
        }

        public override void InitAppender()
        {
            LogManager.GetRepository();
            var consoleAppender = new ConsoleAppender();
            consoleAppender.Name = "ConsoleAppender";
            var patternLayout = new PatternLayout();
            patternLayout.ConversionPattern = "%d{yyyy-MM-dd HH:mm:ss} [%t] %-5p %c [%x] - %m%n";
            patternLayout.ActivateOptions();
            consoleAppender.Layout = patternLayout;

            var levelFilter = new log4net.Filter.LevelRangeFilter();
            // Only LevelMin is set, so there is no upper bound; with Warn as the minimum, Warn,
            // Error and Fatal events pass.
            levelFilter.LevelMin = level;
            levelFilter.ActivateOptions();

            consoleAppender.AddFilter(levelFilter);
            // This must come after the layout and filter are assigned, so the appender starts with
            // them in place.
            consoleAppender.ActivateOptions();
            BasicConfigurator.Configure(consoleAppender);
        }
    }
}
