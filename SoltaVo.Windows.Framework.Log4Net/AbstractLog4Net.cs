/*
 * Sets the base for log4net appender setups: each subclass builds and registers its own appender
 * in InitAppender. ConvertLogLevel2Level translates the framework's LogLevel into the matching
 * log4net Level so subclasses can use it as a threshold.
 */
using SoltaVo.Windows.Framework.Services;
using log4net;
using log4net.Config;
using log4net.Util;
using log4net.Core;
using log4net.Appender;
using log4net.Repository;
using System.Security.Principal;

namespace SoltaVo.Windows.Framework.Log4Net
{
    public abstract class AbstractLog4Net
    {
        /// <summary>
        /// Init Log Appender
        /// </summary>
        public abstract void InitAppender();

        /// <summary>
        /// Convert LogLevel
        /// </summary>
        /// <param name="logLevel"></param>
        protected virtual Level ConvertLogLevel2Level(LogLevel logLevel)
        {
            switch (logLevel)
            {
                case LogLevel.Debug:
                    return log4net.Core.Level.Debug;
                case LogLevel.Info:
                    return log4net.Core.Level.Info;
                case LogLevel.Warn:
                    return log4net.Core.Level.Warn;
                case LogLevel.Error:
                    return log4net.Core.Level.Error;
                case LogLevel.Fatal:
                    return log4net.Core.Level.Fatal;

            }
            // Any value outside the five named members, such as an out-of-range cast, falls
            // through to Debug, the most permissive threshold.
            return log4net.Core.Level.Debug;
        }
    }
}
