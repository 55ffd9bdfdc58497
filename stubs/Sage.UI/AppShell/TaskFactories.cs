// Stand-in for the task factories and hosted-application settings of the maker's UI library
// (Sage.UI.AppShell): building tasks from task XML (one shared task per task ID until
// ClearActiveTasks) and from file names, and the last folder a report was opened from.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Sage.Activation;
using Sage.ApplicationServices.UI.Desktop;

namespace Sage.UI.AppShell
{
    public interface ITaskFactory
    {
        void Initialize(IAppShell appShell);
        ITask CreateTask(string taskXml);
    }

    /// <summary>
    /// Creates the task an element names (its type attributes, read by TypeFactory), initialises it
    /// from the element's TaskInfo child and returns a TaskReference to it. Tasks are shared by
    /// TaskInfo ID: a second element with the same ID refers to the task already made.
    /// </summary>
    public class TaskReferenceFactory : ITaskFactory
    {
        private static readonly Dictionary<string, ITask> _activeTasks = new Dictionary<string, ITask>();
        private IAppShell _appShell;

        public static void ClearActiveTasks()
        {
            lock (_activeTasks)
            {
                foreach (ITask task in _activeTasks.Values)
                {
                    SingleInstanceTask single = task as SingleInstanceTask;
                    if (single != null)
                    {
                        single.UnregisterForMessages();
                    }
                }
                _activeTasks.Clear();
            }
        }

        public void Initialize(IAppShell appShell)
        {
            _appShell = appShell;
        }

        public ITask CreateTask(string taskXml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(taskXml);
            XmlElement info = document.DocumentElement.SelectSingleNode("TaskInfo") as XmlElement;
            string id = info == null ? string.Empty : info.GetAttribute("ID");
            lock (_activeTasks)
            {
                ITask task;
                if (id.Length == 0 || !_activeTasks.TryGetValue(id, out task))
                {
                    task = (ITask)TypeFactory.CreateObject(document.DocumentElement);
                    if (info != null)
                    {
                        task.InitializeFromXml(_appShell, info.OuterXml);
                    }
                    if (id.Length > 0)
                    {
                        _activeTasks[id] = task;
                    }
                }
                return new TaskReference(task);
            }
        }
    }

    /// <summary>Makes a task for a file by its kind: .rpt opens the report, a web address the page, anything else the file's program.</summary>
    public class FileExtensionTaskFactory
    {
        private IAppShell _appShell;

        public void Initialize(IAppShell appShell)
        {
            _appShell = appShell;
        }

        public ITask CreateTaskReference(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }
            if (string.Equals(Path.GetExtension(fileName), ".rpt", StringComparison.OrdinalIgnoreCase))
            {
                CrystalReportTask report = new CrystalReportTask();
                report.Initialize(_appShell, fileName);
                return Named(report, fileName);
            }
            if (fileName.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || fileName.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                WebLinkTask web = new WebLinkTask();
                web.Initialize(_appShell, fileName);
                return Named(web, fileName);
            }
            ExternalTask program = new ExternalTask();
            program.Initialize(_appShell);
            program.Process = fileName;
            program.WorkingDirectory = Path.GetDirectoryName(fileName);
            return Named(program, fileName);
        }

        private static ITask Named(ITask task, string fileName)
        {
            task.LongName = fileName;
            task.ShortName = Path.GetFileName(fileName);
            return new TaskReference(task);
        }
    }

    /// <summary>Per-user settings of applications hosted by the shell.</summary>
    public class HostedAppSettings
    {
        /// <param name="appShell">The shell; this stand-in does not need it (the settings are per user).</param>
        public HostedAppSettings(IAppShell appShell)
        {
        }

        /// <summary>Folder of the last report opened; the user's documents folder before any.</summary>
        public string LastCrystalReportLocation
        {
            get
            {
                string folder = UserSettingsStore.Get("LastCrystalReportLocation");
                return string.IsNullOrEmpty(folder) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : folder;
            }
            set { UserSettingsStore.Set("LastCrystalReportLocation", value); }
        }
    }
}
