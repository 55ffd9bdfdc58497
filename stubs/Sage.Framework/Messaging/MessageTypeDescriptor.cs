// Stand-in for the message descriptors of the maker's messaging library (Sage.Messaging):
// a message is <MessageTypeDescriptor MessageID="…">[extended XML]</MessageTypeDescriptor>.
using System.Security;
using System.Xml;
using System.Xml.XPath;
using Sage.Xml;

namespace Sage.Messaging
{
    public interface IMessageTypeDescriptor
    {
        string Xml { get; }
        string ExtendedXml { get; set; }
    }

    public class MessageTypeDescriptor : IMessageTypeDescriptor
    {
        private readonly string _messageId;

        public MessageTypeDescriptor(string messageId)
        {
            _messageId = messageId;
        }

        public string ExtendedXml { get; set; }

        public string Xml
        {
            get
            {
                return string.Format("<MessageTypeDescriptor MessageID=\"{0}\">{1}</MessageTypeDescriptor>",
                    SecurityElement.Escape(_messageId), ExtendedXml);
            }
        }

        internal static string GetMessageId(string messageXml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(messageXml);
            return document.DocumentElement.GetAttribute("MessageID");
        }
    }

    /// <summary>Builds a message whose extended XML carries named properties.</summary>
    public static class MTDXmlProps
    {
        public static string MakeMessage(string messageId, XmlAsNamedProperties props)
        {
            MessageTypeDescriptor descriptor = new MessageTypeDescriptor(messageId);
            descriptor.ExtendedXml = props.Xml;
            return descriptor.Xml;
        }
    }

    public interface IMessageTypeDescriptorReader
    {
        MessageNodeIterator Select(string xpath);
    }

    public class MessageTypeDescriptorReader : IMessageTypeDescriptorReader
    {
        private readonly XPathNavigator _navigator;

        public MessageTypeDescriptorReader(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            _navigator = document.CreateNavigator();
        }

        public MessageNodeIterator Select(string xpath)
        {
            return new MessageNodeIterator(_navigator.Select(xpath));
        }
    }

    public class MessageNodeIterator
    {
        private readonly XPathNodeIterator _iterator;

        internal MessageNodeIterator(XPathNodeIterator iterator)
        {
            _iterator = iterator;
        }

        public bool MoveNext()
        {
            return _iterator.MoveNext();
        }

        public string GetAttribute(string name)
        {
            return _iterator.Current.GetAttribute(name, string.Empty);
        }
    }

    /// <summary>Lets a message target hand an object back to the sender through the attachment.</summary>
    public class ReferenceReturnContainer
    {
        public object ReferenceValue { get; set; }
    }
}
