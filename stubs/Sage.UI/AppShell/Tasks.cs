// Stand-in for the task kinds of the maker's UI library (Sage.UI.AppShell): web link tasks and
// Crystal report tasks (each opening one content window) and external program tasks.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace Sage.UI.AppShell
{
    /// <summary>Opens a web address in a ProxyWebBrowserContentWindow (TaskInfo attribute URL).</summary>
    public class WebLinkTask : SingleInstanceTask
    {
        public string URL { get; set; }

        public override string TypeDescription
        {
            get { return "Web Address: " + URL; }
        }

        protected override string WindowType
        {
            get { return typeof(ProxyWebBrowserContentWindow).FullName; }
        }

        public void Initialize(IAppShell appShell, string url)
        {
            Initialize(appShell);
            URL = url;
        }

        protected override void ReadInfo(XmlElement info)
        {
            URL = info.GetAttribute("URL");
        }

        protected override void WriteInfo(List<KeyValuePair<string, string>> info)
        {
            info.Add(Pair("URL", URL));
        }

        protected override IContentWindow CreateWindow()
        {
            return new ProxyWebBrowserContentWindow(ID, URL, ShortName);
        }
    }

    /// <summary>Shows a report file in a CrystalReportViewerWindow (TaskInfo attribute ReportFile).</summary>
    public class CrystalReportTask : SingleInstanceTask, ISettings
    {
        private string _xml;

        public string ReportFile { get; set; }

        public override string TypeDescription
        {
            get { return "Crystal Report: " + ReportFile; }
        }

        protected override string WindowType
        {
            get { return typeof(CrystalReportViewerWindow).FullName; }
        }

        public bool IsUsable { get; set; }
        public bool IsActive { get; set; }
        public string DocumentTitle { get; set; }

        /// <summary>Settings handed to the report window when the task opens it.</summary>
        public string XML
        {
            get { return _xml; }
            set
            {
                _xml = value;
                EventHandler<SettingsChangedEventArguments> handler = SettingsChanged;
                if (handler != null)
                {
                    handler(this, new SettingsChangedEventArguments(value));
                }
            }
        }

        public event EventHandler<SettingsChangedEventArguments> SettingsChanged;

        public void Initialize(IAppShell appShell, string reportFile)
        {
            Initialize(appShell);
            ReportFile = reportFile;
            new HostedAppSettings(appShell).LastCrystalReportLocation = Path.GetDirectoryName(reportFile);
        }

        protected override void ReadInfo(XmlElement info)
        {
            ReportFile = info.GetAttribute("ReportFile");
        }

        protected override void WriteInfo(List<KeyValuePair<string, string>> info)
        {
            info.Add(Pair("ReportFile", ReportFile));
        }

        protected override IContentWindow CreateWindow()
        {
            CrystalReportViewerWindow window = new CrystalReportViewerWindow(ID, ReportFile, ShortName);
            if (!string.IsNullOrEmpty(_xml))
            {
                window.XML = _xml;
            }
            return window;
        }
    }

    /// <summary>Starts a program (TaskInfo attributes Process, Arguments, WorkingDirectory); it counts as active while it runs.</summary>
    public class ExternalTask : BaseTask
    {
        public string Process { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }

        public override string TypeDescription
        {
            get { return "Program: " + Process; }
        }

        protected override string WindowType
        {
            get { return string.Empty; }
        }

        protected override void ReadInfo(XmlElement info)
        {
            Process = info.GetAttribute("Process");
            Arguments = info.GetAttribute("Arguments");
            WorkingDirectory = info.GetAttribute("WorkingDirectory");
        }

        protected override void WriteInfo(List<KeyValuePair<string, string>> info)
        {
            info.Add(Pair("Process", Process));
            info.Add(Pair("Arguments", Arguments));
            info.Add(Pair("WorkingDirectory", WorkingDirectory));
        }

        public override void Execute()
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(Process, Arguments ?? string.Empty);
            startInfo.WorkingDirectory = WorkingDirectory ?? string.Empty;
            startInfo.UseShellExecute = true;
            System.Diagnostics.Process process = System.Diagnostics.Process.Start(startInfo);
            ActiveTaskRegistry registry = _appShell == null ? null : _appShell.ActiveTaskRegistry as ActiveTaskRegistry;
            if (process == null || registry == null)
            {
                return;
            }
            TaskInstance instance = new TaskInstance(this, process.Id, IntPtr.Zero, false);
            process.EnableRaisingEvents = true;
            process.Exited += delegate { registry.Remove(instance); };
            registry.Add(instance);
            if (process.HasExited)
            {
                registry.Remove(instance);
            }
        }
    }
}
