// Stand-in for the task base classes of the maker's UI library (Sage.UI.AppShell): BaseTask
// (names, XML form, conversion of in-process web pages to the out-of-process window),
// SingleInstanceTask (one content window per task, closed when the shell closes) and
// TaskReference (a catalogue or favourites entry that points at a task).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Xml;
using Sage.Messaging;

namespace Sage.UI.AppShell
{
    public abstract class BaseTask : ITask
    {
        private const string InProcessWebWindow = "Sage.UI.AppShell.WebBrowserContentWindow";
        private const string OutOfProcessWebWindow = "Sage.UI.AppShell.ProxyWebBrowserContentWindow";

        protected IAppShell _appShell;
        protected int _iconIndex = -1;
        protected string _iconFile;
        /// <summary>TaskInfo attributes read from XML, kept so that Xml writes them back.</summary>
        private readonly List<KeyValuePair<string, string>> _info = new List<KeyValuePair<string, string>>();
        private readonly ArrayList _disabledReasons = new ArrayList();

        protected BaseTask()
        {
            ID = Guid.NewGuid().ToString().ToUpperInvariant();
        }

        public string ID { get; set; }
        public string ShortName { get; set; }
        public string LongName { get; set; }
        public TaskType TaskType { get; set; }
        public abstract string TypeDescription { get; }

        public bool Enabled
        {
            get { return _disabledReasons.Count == 0; }
        }

        public bool Visible
        {
            get { return true; }
        }

        public bool IsTopLevelMenuItem
        {
            get { return string.Equals(Info("IsTopLevelMenuItem"), "true", StringComparison.OrdinalIgnoreCase); }
        }

        public bool IsPrimaryApplication
        {
            get { return string.Equals(Info("IsPrimaryApplication"), "true", StringComparison.OrdinalIgnoreCase); }
        }

        public IList DisabledReasons
        {
            get { return _disabledReasons; }
        }

        public event EventHandler EnabledChanged;
        public event EventHandler VisibleChanged;

        /// <summary>Type name of the window the task opens (the TaskInfo Type attribute).</summary>
        protected abstract string WindowType { get; }

        public virtual void Initialize(IAppShell appShell)
        {
            _appShell = appShell;
        }

        public virtual void InitializeFromXml(IAppShell appShell, string xml)
        {
            Initialize(appShell);
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            _info.Clear();
            foreach (XmlAttribute attribute in document.DocumentElement.Attributes)
            {
                _info.Add(new KeyValuePair<string, string>(attribute.Name, attribute.Value));
            }
            ID = Info("ID") ?? ID;
            ShortName = Info("ShortName");
            LongName = Info("LongName");
            ReadInfo(document.DocumentElement);
        }

        public string Xml
        {
            get
            {
                string assembly = GetType().Assembly.GetName().Name;
                List<KeyValuePair<string, string>> info = new List<KeyValuePair<string, string>>
                {
                    Pair("ID", ID), Pair("ShortName", ShortName), Pair("LongName", LongName), Pair("ActivationType", "DOT_NET"),
                    Pair("Assembly", Info("Assembly") ?? assembly), Pair("Type", WindowType)
                };
                WriteInfo(info);
                foreach (KeyValuePair<string, string> kept in _info)
                {
                    if (!info.Exists(p => p.Key == kept.Key))
                    {
                        info.Add(kept);
                    }
                }
                StringBuilder xml = new StringBuilder();
                xml.AppendFormat("<Task ActivationType=\"DOT_NET\" Assembly=\"{0}\" Type=\"{1}\"><TaskInfo", assembly, GetType().FullName);
                foreach (KeyValuePair<string, string> pair in info)
                {
                    xml.AppendFormat(" {0}=\"{1}\"", pair.Key, SecurityElement.Escape(pair.Value ?? string.Empty));
                }
                return xml.Append(" /></Task>").ToString();
            }
        }

        public abstract void Execute();

        /// <summary>
        /// Returns the task XML (root or descendants named elementName) with every TaskInfo that
        /// names the in-process web browser window pointed at the out-of-process one.
        /// </summary>
        public static string ConvertWebPageTaskXMLToOutOfProcess(string taskXml, string elementName)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(taskXml);
            foreach (XmlElement info in document.SelectNodes("descendant-or-self::" + elementName + "/TaskInfo[@Type='" + InProcessWebWindow + "']"))
            {
                info.SetAttribute("Type", OutOfProcessWebWindow);
            }
            return document.DocumentElement.OuterXml;
        }

        /// <summary>Reads the task's own TaskInfo attributes.</summary>
        protected virtual void ReadInfo(XmlElement info)
        {
        }

        /// <summary>Adds the task's own TaskInfo attributes.</summary>
        protected virtual void WriteInfo(List<KeyValuePair<string, string>> info)
        {
        }

        protected string Info(string name)
        {
            KeyValuePair<string, string> pair = _info.Find(p => p.Key == name);
            return pair.Key == null ? null : pair.Value;
        }

        protected static KeyValuePair<string, string> Pair(string name, string value)
        {
            return new KeyValuePair<string, string>(name, value);
        }
    }

    /// <summary>
    /// A task with at most one content window, whose ID is the task's ID: executing it again shows
    /// that window. The window is closed when the shell sends APPSHELL_CLOSE.
    /// </summary>
    public abstract class SingleInstanceTask : BaseTask
    {
        private MessageTargetDispatcher _dispatcher;
        private IContentWindow _window;

        public override void Initialize(IAppShell appShell)
        {
            UnregisterForMessages();
            base.Initialize(appShell);
            if (appShell != null && appShell.LocalMessageBoard is MessageBoard)
            {
                _dispatcher = new MessageTargetDispatcher(appShell.LocalMessageBoard);
                _dispatcher.RegisterMessageTargetDelegate(tsAppShellMessages.APPSHELL_CLOSE, this, "OnShellClose");
            }
        }

        public void UnregisterForMessages()
        {
            if (_dispatcher != null)
            {
                _dispatcher.Dispose();
                _dispatcher = null;
            }
        }

        public override void Execute()
        {
            IContentWindows windows = _appShell == null ? null : _appShell.ContentWindows;
            if (windows == null)
            {
                throw new InvalidOperationException("The shell has no content windows to show the task in.");
            }
            if (_window != null && windows.Contains(_window.ID))
            {
                windows.ShowWindow(_window.ID);
                return;
            }
            _window = CreateWindow();
            windows.AddWindow(this, _window);
        }

        protected abstract IContentWindow CreateWindow();

        private void OnShellClose(string messageXml, object attachment)
        {
            if (_window != null)
            {
                _window.Close();
                _window = null;
            }
        }
    }

    /// <summary>An entry that points at a task; every member passes through to it.</summary>
    public class TaskReference : ITask
    {
        public TaskReference(ITask referencedTask)
        {
            if (referencedTask == null)
            {
                throw new ArgumentNullException("referencedTask");
            }
            ReferencedTask = referencedTask;
        }

        public ITask ReferencedTask { get; private set; }

        public string ID
        {
            get { return ReferencedTask.ID; }
            set { ReferencedTask.ID = value; }
        }

        public string ShortName
        {
            get { return ReferencedTask.ShortName; }
            set { ReferencedTask.ShortName = value; }
        }

        public string LongName
        {
            get { return ReferencedTask.LongName; }
            set { ReferencedTask.LongName = value; }
        }

        public TaskType TaskType
        {
            get { return ReferencedTask.TaskType; }
            set { ReferencedTask.TaskType = value; }
        }

        public string TypeDescription
        {
            get { return ReferencedTask.TypeDescription; }
        }

        public string Xml
        {
            get { return ReferencedTask.Xml; }
        }

        public bool Enabled
        {
            get { return ReferencedTask.Enabled; }
        }

        public bool Visible
        {
            get { return ReferencedTask.Visible; }
        }

        public bool IsTopLevelMenuItem
        {
            get { return ReferencedTask.IsTopLevelMenuItem; }
        }

        public bool IsPrimaryApplication
        {
            get { return ReferencedTask.IsPrimaryApplication; }
        }

        public IList DisabledReasons
        {
            get { return ReferencedTask.DisabledReasons; }
        }

        public event EventHandler EnabledChanged
        {
            add { ReferencedTask.EnabledChanged += value; }
            remove { ReferencedTask.EnabledChanged -= value; }
        }

        public event EventHandler VisibleChanged
        {
            add { ReferencedTask.VisibleChanged += value; }
            remove { ReferencedTask.VisibleChanged -= value; }
        }

        public void InitializeFromXml(IAppShell appShell, string xml)
        {
            ReferencedTask.InitializeFromXml(appShell, xml);
        }

        public void Execute()
        {
            ReferencedTask.Execute();
        }
    }
}
