/*
 * Offers a shared manager that lazily creates a Logger and runs InitAppender on appender setups.
 * Callers assign logAppenders and then call InitLogAppender so each setup registers its appender
 * with log4net. The other overloads take a single setup or any sequence instead. Instance creates
 * the manager on first access without locking. Dispose drops the held logger and the static
 * instance, so the next Instance access builds a fresh manager.
 */
using SoltaVo.Windows.Framework.Services;
using System;
using System.Collections.Generic;

namespace SoltaVo.Windows.Framework.Log4Net
{
    public class SoltaVoLogManager : IDisposable
    {
        /// <summary>
        /// Static, so the lock is shared by every manager, not just one.
        /// </summary>
        private static readonly object locker = new object();
        private ILogger logger = null;


        public List<AbstractLog4Net> logAppenders { get; set; }

        public ILogger LoggerInstance
        {
            get
            {
                lock (locker)
                {
                    // Creates the Logger on the first read and returns that same object
                    // afterwards, until Dispose clears it.
                    return logger ?? (logger = new Logger());
                }
            }
        }

        public SoltaVoLogManager()
        {
        }

        private static SoltaVoLogManager _logManger;
        public static SoltaVoLogManager Instance
        {
            get
            {
                if (_logManger == null)
                {
                    _logManger = new SoltaVoLogManager();
                }
                return _logManger;
            }
        }


        public IEnumerable<AbstractLog4Net> GetLogAppender()
        {
            return logAppenders;
        }

        public void InitLogAppender()
        {
            // logAppenders starts out null, so it must be assigned before this overload is called.
            foreach (var logAppender in logAppenders)
            {
                logAppender.InitAppender();
            }
        }

        public void InitLogAppender(AbstractLog4Net logAppender)
        {
            logAppender.InitAppender();
        }

        public void InitLogAppender(IEnumerable<AbstractLog4Net> logAppenders)
        {
            foreach (var logAppender in logAppenders)
            {
                logAppender.InitAppender();
            }
        }

        public void Dispose()
        {
            if (logger != null)
            {
                logger = null;
            }

            // Clears the static instance even when Dispose runs on a manager other than Instance.
            if (_logManger != null)
            {
                _logManger = null;
            }
        }
    }
}
