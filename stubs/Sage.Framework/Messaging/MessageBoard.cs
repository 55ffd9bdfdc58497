// Stand-in for the message board of the maker's messaging library (Sage.Messaging):
// a board delivers a message, given as descriptor XML, to every target registered for its
// message ID in this process and returns the targets' responses as one XML document.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Xml;

namespace Sage.Messaging
{
    public interface IMessageBoard
    {
        string SendMessage(string messageXml, object attachment);
        void PostMessage(string messageXml, object attachment, IPostMessageReturn replyTo);
    }

    public interface IPostMessageReturn
    {
        string MessageResponse { set; }
    }

    /// <summary>A message target: returns the response element XML, or null for plain success.</summary>
    public delegate string MessageTarget(string messageXml, object attachment);

    public class MessageBoard : IMessageBoard
    {
        private readonly List<KeyValuePair<string, MessageTarget>> _targets = new List<KeyValuePair<string, MessageTarget>>();

        public void Register(string messageId, MessageTarget target)
        {
            lock (_targets)
            {
                _targets.Add(new KeyValuePair<string, MessageTarget>(messageId, target));
            }
        }

        public void Unregister(string messageId, MessageTarget target)
        {
            lock (_targets)
            {
                _targets.Remove(new KeyValuePair<string, MessageTarget>(messageId, target));
            }
        }

        public string SendMessage(string messageXml, object attachment)
        {
            string messageId = MessageTypeDescriptor.GetMessageId(messageXml);
            List<MessageTarget> targets = new List<MessageTarget>();
            lock (_targets)
            {
                foreach (KeyValuePair<string, MessageTarget> pair in _targets)
                {
                    if (pair.Key == messageId)
                    {
                        targets.Add(pair.Value);
                    }
                }
            }

            StringBuilder responses = new StringBuilder("<Responses>");
            foreach (MessageTarget target in targets)
            {
                try
                {
                    responses.Append(MessageResponseCollection.ToResponseXml(target(messageXml, attachment)));
                }
                catch (Exception ex)
                {
                    responses.Append(new ErrorResponse(ex.Message).Xml);
                }
            }
            return responses.Append("</Responses>").ToString();
        }

        public void PostMessage(string messageXml, object attachment, IPostMessageReturn replyTo)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                string response = SendMessage(messageXml, attachment);
                if (replyTo != null)
                {
                    replyTo.MessageResponse = response;
                }
            });
        }
    }
}
