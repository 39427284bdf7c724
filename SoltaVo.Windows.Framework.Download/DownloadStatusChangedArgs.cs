using System;

namespace SoltaVo.Windows.Framework.Download
{
    /// <summary>
    /// Carries the download info whose status changed; readers cast Data to their own model.
    /// </summary>
    public class DownloadStatusChangedArgs : EventArgs
    {
        public DownloadStatusChangedArgs(object data)
        {
            Data = data;
        }

        public object Data { get; private set; }
    }
}
