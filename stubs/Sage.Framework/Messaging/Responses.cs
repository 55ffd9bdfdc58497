// Stand-in for the message responses of the maker's messaging library (Sage.Messaging):
// <Responses> holds one <Success> (with optional <ReturnParams>/<ReturnValue>) or
// <Error Message="…"/> element per target that received the message.
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Xml;

namespace Sage.Messaging
{
    public class ReturnParam
    {
        public ReturnParam(string name, string value, string type)
        {
            Name = name;
            Value = value;
            Type = type;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
        public string Type { get; private set; }
    }

    public class SuccessResponse
    {
        private readonly List<ReturnParam> _returnParams = new List<ReturnParam>();

        public IList<ReturnParam> ReturnParams
        {
            get { return _returnParams; }
        }

        public string Xml
        {
            get
            {
                StringBuilder xml = new StringBuilder("<Success><ReturnParams>");
                foreach (ReturnParam param in _returnParams)
                {
                    xml.AppendFormat("<ReturnParam Name=\"{0}\" Value=\"{1}\" Type=\"{2}\" />",
                        SecurityElement.Escape(param.Name), SecurityElement.Escape(param.Value), SecurityElement.Escape(param.Type));
                }
                return xml.Append("</ReturnParams></Success>").ToString();
            }
        }
    }

    public class ErrorResponse
    {
        public ErrorResponse(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }

        public string Xml
        {
            get { return string.Format("<Error Message=\"{0}\" />", SecurityElement.Escape(Message)); }
        }
    }

    public class MessageResponseCollection
    {
        private readonly List<ErrorResponse> _errors = new List<ErrorResponse>();

        public MessageResponseCollection(string responsesXml)
        {
            if (string.IsNullOrEmpty(responsesXml))
            {
                return;
            }
            XmlDocument document = new XmlDocument();
            document.LoadXml(responsesXml);
            foreach (XmlElement error in document.SelectNodes("//Error"))
            {
                _errors.Add(new ErrorResponse(error.GetAttribute("Message")));
            }
        }

        public int ErrorCount
        {
            get { return _errors.Count; }
        }

        public IEnumerable<ErrorResponse> Errors
        {
            get { return _errors; }
        }

        public void ThrowExceptionIfErrorExists()
        {
            if (_errors.Count > 0)
            {
                throw new InvalidOperationException(_errors[0].Message);
            }
        }

        /// <summary>
        /// Turns what a target returned into one response element: null is plain success, a
        /// Success or Error element is kept, any other text becomes the success's return value.
        /// </summary>
        internal static string ToResponseXml(string targetResult)
        {
            if (targetResult == null)
            {
                return "<Success />";
            }
            try
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(targetResult);
                string name = document.DocumentElement.Name;
                if (name == "Success" || name == "Error")
                {
                    return document.DocumentElement.OuterXml;
                }
            }
            catch (XmlException)
            {
            }
            return "<Success><ReturnValue>" + SecurityElement.Escape(targetResult) + "</ReturnValue></Success>";
        }
    }
}
