// Stand-in for the enterprise message board of the maker's UI libraries: answers the company
// (data) folder messages. Plain rules: a folder is valid when it exists; the last folder and the
// "open the last folder at start" choice (default yes) are per-user settings; the dialogs ask
// through an IDataFolderDialog. Replies: <Responses><Success Result="OK|Cancel|None">
// <ReturnValue>escaped text</ReturnValue></Success></Responses>, or an <Error Message=…/>.
using System;
using System.Security;
using System.Windows.Forms;
using System.Xml;
using Interop.tsDataFolder;
using Sage.ApplicationServices.UI.Desktop;
using Sage.Messaging;
using Sage.UI.CommonDialogsInterfaces;

namespace Sage.UI.CommonDialogs
{
    public static class EnterpriseMessageIds
    {
        public const string CREATE_DATAFOLDER_DLG = "CREATE_DATAFOLDER_DLG";
        public const string SELECT_DATAFOLDER_DLG = "SELECT_DATAFOLDER_DLG";
        public const string DATAFOLDER_ISVALID = "DATAFOLDER_ISVALID";
        public const string DATAFOLDER_USELAST = "DATAFOLDER_USELAST";
        public const string DATAFOLDER_GETLAST = "DATAFOLDER_GETLAST";
        public const string DATAFOLDER_SETLAST = "DATAFOLDER_SETLAST";
        public const string DATAFOLDER_TYPE = "DATAFOLDER_TYPE";
    }

    public class EnterpriseMessageBoard : IMessageBoard
    {
        public const string DIALOG_TITLE = "DIALOG_TITLE";
        private readonly IDataFolderDialog _dialog = new DataFolderDialog();

        public string SendMessage(string messageXml, object attachment)
        {
            try
            {
                XmlDocument message = new XmlDocument();
                message.LoadXml(messageXml);
                return "<Responses>" + Answer(message, attachment) + "</Responses>";
            }
            catch (Exception ex)
            {
                return "<Responses>" + new ErrorResponse(ex.Message).Xml + "</Responses>";
            }
        }

        public void PostMessage(string messageXml, object attachment, IPostMessageReturn replyTo)
        {
            string response = SendMessage(messageXml, attachment);
            if (replyTo != null)
            {
                replyTo.MessageResponse = response;
            }
        }

        private string Answer(XmlDocument message, object attachment)
        {
            string id = message.DocumentElement.GetAttribute("MessageID");
            DataFolderClass dataFolders = new DataFolderClass();
            switch (id)
            {
                case EnterpriseMessageIds.DATAFOLDER_ISVALID:
                    return Reply(DialogResult.None, dataFolders.ValidDataFolder(Property(message, "Folder")) ? "true" : "false");
                case EnterpriseMessageIds.DATAFOLDER_USELAST:
                    return Reply(DialogResult.None, UserSettingsStore.Get("UseLastDataFolder") == "false" ? "false" : "true");
                case EnterpriseMessageIds.DATAFOLDER_GETLAST:
                    return Reply(DialogResult.None, UserSettingsStore.Get("LastDataFolder") ?? string.Empty);
                case EnterpriseMessageIds.DATAFOLDER_SETLAST:
                    UserSettingsStore.Set("LastDataFolder", Property(message, "Folder"));
                    return Reply(DialogResult.None, string.Empty);
                case EnterpriseMessageIds.DATAFOLDER_TYPE:
                    string alias, connectionAlias;
                    DataFolderType type;
                    dataFolders.GetDataFolderInformation((string)attachment, out alias, out connectionAlias, out type);
                    return Reply(DialogResult.None, type.ToString());
                case EnterpriseMessageIds.SELECT_DATAFOLDER_DLG:
                case EnterpriseMessageIds.CREATE_DATAFOLDER_DLG:
                    bool create = id == EnterpriseMessageIds.CREATE_DATAFOLDER_DLG;
                    string title = Property(message, DIALOG_TITLE) ?? (create ? "New Company" : "Open Company");
                    string folder;
                    DialogResult result = _dialog.Show(attachment is int ? new IntPtr((int)attachment) : IntPtr.Zero, title, create, out folder);
                    return Reply(result, result == DialogResult.OK ? folder : string.Empty);
                default:
                    throw new NotSupportedException(string.Format("The enterprise message board does not handle '{0}'.", id));
            }
        }

        private static string Property(XmlDocument message, string name)
        {
            foreach (XmlElement property in message.SelectNodes("//Properties/Property"))
            {
                if (property.GetAttribute("Name") == name)
                {
                    return property.InnerText;
                }
            }
            return null;
        }

        private static string Reply(DialogResult result, string value)
        {
            return string.Format("<Success Result=\"{0}\"><ReturnValue>{1}</ReturnValue></Success>", result, SecurityElement.Escape(value));
        }
    }

    public class EnterpriseMessageResponse
    {
        private readonly MessageResponseCollection _responses;

        public EnterpriseMessageResponse(string responseXml)
        {
            _responses = new MessageResponseCollection(responseXml);
            Result = DialogResult.None;
            ReturnValue = string.Empty;
            XmlDocument document = new XmlDocument();
            document.LoadXml(responseXml);
            XmlElement success = document.SelectSingleNode("//Success") as XmlElement;
            if (success != null)
            {
                if (success.HasAttribute("Result"))
                {
                    Result = (DialogResult)Enum.Parse(typeof(DialogResult), success.GetAttribute("Result"));
                }
                XmlNode value = success.SelectSingleNode("ReturnValue");
                ReturnValue = value == null ? string.Empty : value.InnerXml;
            }
        }

        public DialogResult Result { get; private set; }

        /// <summary>The reply text as sent, still escaped for XML.</summary>
        public string ReturnValue { get; private set; }

        public void ThrowExceptionIfErrorExists()
        {
            _responses.ThrowExceptionIfErrorExists();
        }
    }
}
