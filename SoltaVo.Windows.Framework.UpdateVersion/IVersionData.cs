namespace SoltaVo.Windows.Framework.UpdateVersion
{
    /// <summary>
    /// Where version records come from and where an updated list is saved.
    /// </summary>
    public interface IVersionData
    {
        object GetData();

        void UpdateData(object data);
    }
}
