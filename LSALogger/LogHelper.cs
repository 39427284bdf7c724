namespace LSALogger
{
    using log4net;
    using log4net.Config;

    /// <summary>
    /// Shared log4net logger of the LSA web service layers; log4net settings come from the
    /// application config file on first use.
    /// </summary>
    public class LogHelper
    {
        private static readonly object locker = new object();
        private static ILog m_Instance;

        public static ILog Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    lock (locker)
                    {
                        if (m_Instance == null)
                        {
                            XmlConfigurator.Configure();
                            m_Instance = LogManager.GetLogger(typeof(LogHelper));
                        }
                    }
                }

                return m_Instance;
            }
        }
    }
}
