/*
 * Abstract store for plugin version records: subclasses implement reading the list and writing a
 * list back.
 */
using System.Collections.Generic;
using MitaTo.UpdateVersion.Model;

namespace MitaTo.Business
{
    public abstract class AbstractDataBase
    {
        /// <summary>
        /// get
        /// </summary>
        public abstract List<PluginVersionModel> GetObject();
        /// <summary>
        /// update
        /// </summary>
        public abstract void UpdateObject(List<PluginVersionModel> records);
    }
}
