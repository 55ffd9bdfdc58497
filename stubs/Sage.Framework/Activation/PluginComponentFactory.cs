// Stand-in for the plug-in component factory of the maker's activation library (Sage.Activation):
// reads component XML from a contents reader and creates, through TypeFactory, one object for
// each child element of the element the components expression selects.
using System.Collections;
using System.Xml;
using Sage.IO;

namespace Sage.Activation
{
    public class PluginComponentFactory
    {
        private readonly IContentsReader _reader;
        private readonly bool _createInstances;
        private readonly ArrayList _pluginCache = new ArrayList();

        public PluginComponentFactory(IContentsReader reader, bool createInstances)
        {
            _reader = reader;
            _createInstances = createInstances;
            ComponentsExpression = "//Components";
        }

        public string ComponentsExpression { get; set; }

        /// <summary>The created objects, or the component elements when instances are not created.</summary>
        public IEnumerable PluginCache
        {
            get { return _pluginCache; }
        }

        public void Load()
        {
            _pluginCache.Clear();
            foreach (string contents in _reader.ReadContents())
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(contents);
                foreach (XmlNode components in document.SelectNodes(ComponentsExpression))
                {
                    foreach (XmlNode component in components.ChildNodes)
                    {
                        if (component.NodeType == XmlNodeType.Element)
                        {
                            _pluginCache.Add(_createInstances ? TypeFactory.CreateObject(component) : component);
                        }
                    }
                }
            }
        }
    }
}
