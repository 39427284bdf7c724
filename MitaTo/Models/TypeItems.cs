namespace MitaTo
{
    /// <summary>
    /// Kinds shared by the views.
    /// </summary>
    public class TypeItems
    {
        /// <summary>
        /// Buttons of MessageBox_Common; Cash_Wait shows only a waiting text and is closed by code.
        /// </summary>
        public enum MessageBoxType
        {
            OK,
            OKCancel,
            Cash_Wait
        }

        /// <summary>
        /// Force and InstallFirst offer no way to skip; Advice (the same as Recommend) can be
        /// cancelled.
        /// </summary>
        public enum PlugInsUpdateType
        {
            Force,
            Advice,
            Recommend = Advice,
            InstallFirst
        }
    }
}
