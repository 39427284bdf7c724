/*
 * Holds one process-wide ILogger and makes sure log4net is configured from XML before its first
 * use. LogInstance creates a Logger lazily under a lock. If neither SetConfig overload ran first,
 * it loads the configuration from the application's config file. SetLogger swaps the instance
 * directly, without the lock or configuration. Also declares the LogLevel enum that appender
 * setups convert.
 */
using SoltaVo.Windows.Framework.Services;
using System.IO;
using log4net;
using log4net.Config;
using System.Diagnostics;
namespace SoltaVo.Windows.Framework.Log4Net
{
    public class LogHelper
    {
        /// <summary>
        /// Set by both SetConfig overloads, so LogInstance does not reload the default
        /// configuration over a file chosen by the caller.
        /// </summary>
        static bool clientInitialize = false;

        static object locker = new object();
        private static ILogger m_Instance;

        public static void SetConfig()
        {
            clientInitialize = true;
            XmlConfigurator.Configure();
        }

        /// <param name="configPath"></param>
        public static void SetConfig(string configPath)
        {
            clientInitialize = true;
            FileInfo configFile = new FileInfo(configPath);
            XmlConfigurator.Configure(configFile);
        }

        public static ILogger LogInstance
        {
            get
            {
                if (m_Instance == null)
                {
                    lock (locker)
                    {
                        // Checked again inside the lock because another thread may have created
                        // the instance while this one waited.
                        if (m_Instance == null)
                        {
                            if (!clientInitialize)
                            {
                                SetConfig();
                            }

                            m_Instance = new Logger();
                        }
                    }
                }

                return m_Instance;
            }
        }

        public static void SetLogger(ILogger logger)
        {
            m_Instance = logger;
        }
    }
    public enum LogLevel
    {
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}
