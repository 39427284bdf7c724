namespace SoltaVo.Windows.Framework.DeviceListener.AdbAdptor
{
    /// <summary>
    /// Sizes in bytes of the phone's internal and external storage, as Storage reads them.
    /// </summary>
    public class StorageInfo
    {
        public string InternalStoragePath { get; set; }

        public float InternalStorageTotal { get; set; }

        public float InternalStorageUsed { get; set; }

        public float InternalStorageFree { get; set; }

        public string ExternalStoragePath { get; set; }

        public float ExternalStorageTotal { get; set; }

        public float ExternalStorageUsed { get; set; }

        public float ExternalStorageFree { get; set; }
    }
}
