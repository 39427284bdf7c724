/*
 * Models a plugin catalog XML document for XmlSerializer: a root element holding a list of plugin
 * entries.
 */
using System.Xml.Serialization;

namespace MitaTo.Business
{
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PluginCatalog
    {
        private PluginCatalogPlugin[] pluginsField;

        /// <summary>
        /// XmlSerializer reads and writes this array as a Plugins element, with one Plugin child
        /// element per entry.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Plugin", IsNullable = false)]
        public PluginCatalogPlugin[] Plugins
        {
            get
            {
                return this.pluginsField;
            }
            set
            {
                this.pluginsField = value;
            }
        }
    }
}
