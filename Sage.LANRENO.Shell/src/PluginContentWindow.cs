using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Sage.LANRENO.Shell.ViewModels;
using Sage.UI.AppShell;
using Unity;

namespace Sage.LANRENO.Shell
{
    /// <summary>
    /// The desktop's window for a tab whose content runs as a plug-in in a plug-in host: it shows the
    /// view model's View in the tab's WinForms panel, passes the settings through to the view model
    /// (and so to the plug-in) and raises the view model's settings changes as its own. Close ends
    /// the plug-in's host.
    /// </summary>
    public abstract class PluginContentWindow : IContentWindow, ISettings
    {
        private readonly ISettings _settings;
        private readonly string _documentName;
        private readonly Action _windowClosed;
        private readonly ElementHost _host;

        protected PluginContentWindow(string id, string documentName, ISettings settings, FrameworkElement view, Action windowClosed)
        {
            ID = id;
            _documentName = documentName;
            _settings = settings;
            _windowClosed = windowClosed;
            _host = new ElementHost { Child = view };
            _settings.SettingsChanged += (sender, args) => SettingsChanged?.Invoke(this, args);
        }

        public string ID { get; private set; }

        public string GetDocumentName()
        {
            return _documentName;
        }

        public void SetParent(IntPtr hwnd)
        {
            Control parent = Control.FromHandle(hwnd);
            if (parent != null)
            {
                parent.Controls.Add(_host);
            }
        }

        public void PositionWindow(int x, int y, int width, int height)
        {
            _host.SetBounds(x, y, width, height);
        }

        public void Show()
        {
            _host.Show();
            _host.BringToFront();
        }

        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {
            _windowClosed();
            _host.Dispose();
        }

        public bool IsUsable
        {
            get { return _settings.IsUsable; }
            set { _settings.IsUsable = value; }
        }

        public bool IsActive
        {
            get { return _settings.IsActive; }
            set { _settings.IsActive = value; }
        }

        public string DocumentTitle
        {
            get { return _settings.DocumentTitle; }
            set { _settings.DocumentTitle = value; }
        }

        public string XML
        {
            get { return _settings.XML; }
            set { _settings.XML = value; }
        }

        public event EventHandler<SettingsChangedEventArguments> SettingsChanged;
    }

    /// <summary>
    /// A web page tab: the web browser plug-in at the page's address, with its home page.
    /// </summary>
    public class WebBrowserContentWindow : PluginContentWindow
    {
        public WebBrowserContentWindow(string id, string url, string homeURL)
            : this(id, url, new WebBrowserUserControlViewModel(url, homeURL))
        {
        }

        private WebBrowserContentWindow(string id, string url, WebBrowserUserControlViewModel viewModel)
            : base(id, url, viewModel, viewModel.View, viewModel.OnWindowClosed)
        {
        }
    }

    /// <summary>
    /// A Crystal report tab: the report plug-in for the report file on the given data folder.
    /// </summary>
    public class ReportContentWindow : PluginContentWindow
    {
        /// <exception cref="ArgumentNullException">As <see cref="ReportUserControlViewModel"/> refuses its arguments.</exception>
        public ReportContentWindow(string id, IUnityContainer container, string dataFolder, string userID, string password, string reportFilename, bool crystalReportsFromContentPaneAllowed)
            : this(id, reportFilename, new ReportUserControlViewModel(container, dataFolder, userID, password, reportFilename, crystalReportsFromContentPaneAllowed))
        {
        }

        private ReportContentWindow(string id, string reportFilename, ReportUserControlViewModel viewModel)
            : base(id, reportFilename, viewModel, viewModel.View, viewModel.OnWindowClosed)
        {
        }
    }
}
