using System;

namespace SoltaVo.Windows.Framework.HostController
{
    /// <summary>
    /// The class a plug-in assembly derives from. The host creates it with its public
    /// parameterless constructor, sets pluginInfo, shows what Open returns in its content area,
    /// asks IsExecuteWork / CanClose before closing it and calls Close when it goes.
    /// </summary>
    public abstract class AbstractPlugin
    {
        /// <summary>
        /// Raised by the plug-in when it meets an error it cannot carry on after; the host
        /// reports it and closes the plug-in.
        /// </summary>
        public event EventHandler<PluginErrorEventArgs> PluginError;

        public PluginBaseInfo pluginInfo { get; set; }

        /// <summary>
        /// True while the plug-in runs work that must not be broken off (for example flashing a phone).
        /// </summary>
        public virtual bool IsExecuteWork
        {
            get { return false; }
        }

        /// <summary>
        /// Whether the host may close the plug-in now.
        /// </summary>
        public virtual bool CanClose
        {
            get { return !IsExecuteWork; }
        }

        /// <summary>
        /// Gives the element (a WPF UIElement) the host shows in its content area.
        /// </summary>
        public abstract object Open();

        /// <summary>
        /// Releases what the plug-in holds; the host drops it afterwards.
        /// </summary>
        public virtual void Close()
        {
        }

        protected void FirePluginError(Exception exception)
        {
            EventHandler<PluginErrorEventArgs> handler = PluginError;
            if (handler != null)
            {
                handler(this, new PluginErrorEventArgs(this, exception));
            }
        }
    }
}
