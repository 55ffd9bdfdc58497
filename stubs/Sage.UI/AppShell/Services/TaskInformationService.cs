// Stand-in for the task information service of the maker's UI library
// (Sage.UI.AppShell.Services.TaskInformationService): writes what the desktop is running, and for
// which company, to the task information file <LibraryManager.UserConfigLocation>/Desktop/TaskInformation.xml.
using System;
using System.IO;
using System.Xml.Linq;
using Sage.Configuration;
using Sage.Data.CRE;

namespace Sage.UI.AppShell.Services.TaskInformationService
{
    public class TaskInformationService
    {
        private readonly IAppShell _appShell;
        private readonly string _companyDataFolder;

        public TaskInformationService(CRESessionService sessionService, IAppShell appShell)
        {
            _appShell = appShell;
            _companyDataFolder = sessionService == null || sessionService.Session == null ? string.Empty : sessionService.Session.CompanyDataFolder;
        }

        public static TaskInformationService GlobalInstance { get; set; }

        public static string TaskInformationFile
        {
            get { return Path.Combine(Path.Combine(LibraryManager.UserConfigLocation, "Desktop"), "TaskInformation.xml"); }
        }

        public void UpdateTaskInformation()
        {
            XElement tasks = new XElement("TaskInformation", new XAttribute("CompanyDataFolder", _companyDataFolder ?? string.Empty),
                new XAttribute("Updated", DateTime.Now.ToString("s")));
            foreach (ITask task in _appShell.ActiveTaskRegistry.RunningTasks)
            {
                tasks.Add(new XElement("Task", new XAttribute("ID", task.ID ?? string.Empty), new XAttribute("LongName", task.LongName ?? string.Empty)));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(TaskInformationFile));
            tasks.Save(TaskInformationFile);
        }
    }
}
