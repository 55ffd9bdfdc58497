// Stand-in for the XML helpers of the maker's XML library (Sage.Xml): a builder that adds
// elements, attributes and XML fragments to a document, required/optional attribute reads,
// string escaping, and a set of named properties written as XML.
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Xml;

namespace Sage.Xml
{
    public class XmlDocumentBuilder
    {
        public XmlDocumentBuilder(XmlDocument document)
        {
            Document = document;
        }

        public XmlDocument Document { get; private set; }

        /// <summary>Adds an element to parent; a null parent means the document itself (the root).</summary>
        public XmlNode CreateElement(XmlNode parent, string name)
        {
            XmlElement element = Document.CreateElement(name);
            (parent ?? Document).AppendChild(element);
            return element;
        }

        public void AddAttribute(XmlNode node, string name, string value)
        {
            XmlAttribute attribute = Document.CreateAttribute(name);
            attribute.Value = value;
            node.Attributes.SetNamedItem(attribute);
        }

        public void AddElementsFromXml(XmlNode parent, string xml)
        {
            XmlDocumentFragment fragment = Document.CreateDocumentFragment();
            fragment.InnerXml = xml;
            parent.AppendChild(fragment);
        }
    }

    public static class XmlHelper
    {
        public static bool AttributeExists(XmlNode node, string name)
        {
            return node.Attributes != null && node.Attributes[name] != null;
        }

        public static string GetRequiredAttribute(XmlNode node, string name)
        {
            if (!AttributeExists(node, name))
            {
                throw new XmlException(string.Format("Required attribute '{0}' is missing from element '{1}'.", name, node.Name));
            }
            return node.Attributes[name].Value;
        }
    }

    public static class XmlStringEscape
    {
        public static string UnEscape(string text)
        {
            if (text == null)
            {
                return null;
            }
            return text.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"")
                .Replace("&apos;", "'").Replace("&amp;", "&");
        }
    }

    /// <summary>Named values written as &lt;Properties&gt;&lt;Property Name="…"&gt;value&lt;/Property&gt;…&lt;/Properties&gt;.</summary>
    public class XmlAsNamedProperties
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly List<string> _order = new List<string>();

        public void SetPropertyValue(string name, object value)
        {
            if (!_values.ContainsKey(name))
            {
                _order.Add(name);
            }
            _values[name] = value;
        }

        public string Xml
        {
            get
            {
                StringBuilder xml = new StringBuilder("<Properties>");
                foreach (string name in _order)
                {
                    xml.AppendFormat("<Property Name=\"{0}\">{1}</Property>", SecurityElement.Escape(name),
                        SecurityElement.Escape(Convert.ToString(_values[name])));
                }
                return xml.Append("</Properties>").ToString();
            }
        }
    }
}
