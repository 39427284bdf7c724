using System;

namespace SoltaVo.Windows.Framework.UpdateVersion
{
    public class CheckVersionEventArgs : EventArgs
    {
        public CheckVersionEventArgs(CheckVersionStatus status, object data)
        {
            Status = status;
            Data = data;
        }

        public CheckVersionStatus Status { get; private set; }

        /// <summary>What the checker hands on with this status (see CheckVersionStatus).</summary>
        public object Data { get; private set; }
    }
}
