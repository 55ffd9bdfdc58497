// Stand-in for the content windows of the maker's UI library (Sage.UI.AppShell): the window and
// window-collection contracts, and the two windows task XML names by type,
// ProxyWebBrowserContentWindow (a web page) and CrystalReportViewerWindow (a report file).
// The windows are plain WinForms panels showing the address or file they were given; settings are
// <Settings><IsUsable>true</IsUsable><DocumentTitle>…</DocumentTitle>[<URL>…</URL>]…</Settings>.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Sage.UI.AppShell
{
    public interface IContentWindow
    {
        string ID { get; }
        string GetDocumentName();
        void SetParent(IntPtr hwnd);
        void PositionWindow(int x, int y, int width, int height);
        void Show();
        bool CanClose();
        void Close();
    }

    public interface IContentWindows
    {
        int Count { get; }
        bool Contains(string id);
        IContentWindow ItemAt(int index);
        void AddWindow(ITask task, IContentWindow window);
        void AddWindow(ITask task, IContentWindow window, int index);
        void ShowWindow(string id);
        void ShowWindowAt(int index);
        void RemoveAt(int index);
    }

    /// <summary>A content window: a panel made when first needed, placed into the host control the shell names.</summary>
    public abstract class ContentWindow : IContentWindow, ISettings
    {
        private Panel _panel;
        private string _title;

        protected ContentWindow(string id, string title)
        {
            ID = id;
            _title = title;
            IsUsable = true;
        }

        public string ID { get; private set; }
        public bool IsUsable { get; set; }
        public bool IsActive { get; set; }

        public string DocumentTitle
        {
            get { return _title; }
            set { _title = value; }
        }

        public string XML
        {
            get
            {
                XElement settings = new XElement("Settings", new XElement("IsUsable", IsUsable ? "true" : "false"), new XElement("DocumentTitle", _title ?? string.Empty));
                WriteSettings(settings);
                return settings.ToString(SaveOptions.DisableFormatting);
            }
            set
            {
                XElement settings = XElement.Parse(value);
                XElement title = settings.Element("DocumentTitle");
                if (title != null)
                {
                    _title = title.Value;
                }
                ReadSettings(settings);
                EventHandler<SettingsChangedEventArguments> handler = SettingsChanged;
                if (handler != null)
                {
                    handler(this, new SettingsChangedEventArguments(XML));
                }
            }
        }

        public event EventHandler<SettingsChangedEventArguments> SettingsChanged;

        public abstract string GetDocumentName();

        public void SetParent(IntPtr hwnd)
        {
            Control host = Control.FromHandle(hwnd);
            if (host != null)
            {
                host.Controls.Add(Panel);
            }
        }

        public void PositionWindow(int x, int y, int width, int height)
        {
            Panel.SetBounds(x, y, width, height);
        }

        public void Show()
        {
            Panel.Show();
            Panel.BringToFront();
        }

        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {
            if (_panel != null)
            {
                _panel.Dispose();
                _panel = null;
            }
        }

        protected Panel Panel
        {
            get
            {
                if (_panel == null)
                {
                    _panel = new Panel();
                    Control content = CreateContent();
                    content.Dock = DockStyle.Fill;
                    _panel.Controls.Add(content);
                }
                return _panel;
            }
        }

        protected abstract Control CreateContent();

        protected virtual void WriteSettings(XElement settings)
        {
        }

        protected virtual void ReadSettings(XElement settings)
        {
        }
    }

    /// <summary>Shows a web address as a link that opens it in the system's browser.</summary>
    public class ProxyWebBrowserContentWindow : ContentWindow
    {
        public ProxyWebBrowserContentWindow(string id, string url, string title)
            : base(id, string.IsNullOrEmpty(title) ? url : title)
        {
            URL = url;
        }

        public string URL { get; private set; }
        public string HomeURL { get; private set; }

        public override string GetDocumentName()
        {
            return URL;
        }

        protected override Control CreateContent()
        {
            LinkLabel link = new LinkLabel();
            link.Text = URL;
            link.LinkClicked += delegate { Process.Start(URL); };
            return link;
        }

        protected override void WriteSettings(XElement settings)
        {
            settings.Add(new XElement("URL", URL));
            if (HomeURL != null)
            {
                settings.Add(new XElement("HomeURL", HomeURL));
            }
        }

        protected override void ReadSettings(XElement settings)
        {
            XElement url = settings.Element("URL");
            XElement home = settings.Element("HomeURL");
            URL = url == null ? URL : url.Value;
            HomeURL = home == null ? HomeURL : home.Value;
        }
    }

    /// <summary>Shows a report file's name; the settings XML it is given is kept and handed back.</summary>
    public class CrystalReportViewerWindow : ContentWindow
    {
        private XElement _kept;

        public CrystalReportViewerWindow(string id, string reportFile, string title)
            : base(id, string.IsNullOrEmpty(title) ? System.IO.Path.GetFileName(reportFile) : title)
        {
            ReportFile = reportFile;
        }

        public string ReportFile { get; private set; }

        public override string GetDocumentName()
        {
            return ReportFile;
        }

        protected override Control CreateContent()
        {
            Label label = new Label();
            label.Text = ReportFile;
            label.TextAlign = ContentAlignment.MiddleCenter;
            return label;
        }

        protected override void WriteSettings(XElement settings)
        {
            if (_kept != null)
            {
                foreach (XElement element in _kept.Elements())
                {
                    if (settings.Element(element.Name) == null)
                    {
                        settings.Add(new XElement(element));
                    }
                }
            }
        }

        protected override void ReadSettings(XElement settings)
        {
            _kept = settings;
        }
    }
}
