/*
 * Carries the plug-in that raised PluginError and the exception it reported, set once in the
 * constructor and read-only afterwards.
 */
using System;

namespace SoltaVo.Windows.Framework.HostController
{
    public class PluginErrorEventArgs : EventArgs
    {
        public PluginErrorEventArgs(AbstractPlugin plugin, Exception exception)
        {
            Plugin = plugin;
            Exception = exception;
        }

        public AbstractPlugin Plugin { get; private set; }

        public Exception Exception { get; private set; }
    }
}
