using System;

namespace SoltaVo.Windows.Framework.UpdateVersion
{
    /// <summary>
    /// Compares the available versions with the installed ones and reports the outcome.
    /// </summary>
    public interface IVersionCheck
    {
        event EventHandler<CheckVersionEventArgs> OnCheckVersionStatusChanged;

        void Check();
    }
}
