using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Unity;
using Sage.STO.Core.Reporting;
using Sage.UI.AppShell;
using Sage.LANRENO.Desktop.Core.Entities;
using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
using Sage.Activation;

namespace Sage.LANRENO.Desktop.Infrastructure.Services.TaskServices
{
    /// <summary>
    /// Task Service
    /// </summary>
    public class TaskService : ITaskService
    {
        /// <summary>
        /// TaskService Constructor
        /// </summary>
        public TaskService(UnityContainer container)
        {
            // The container is checked for null before anything is resolved from it.
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            _appShell = container.Resolve<IDesktopServicesManager>();
            this.ConfigurationService = container.Resolve<IConfigurationService>();
        }

        /// <summary>
        /// Get the AppShell
        /// </summary>
        public IAppShell AppShell => _appShell;

        /// <summary>
        /// Get the top folders
        /// </summary>
        public IEnumerable<TaskFolderInfo> TopLevelTaskFolders
        {
            get
            {
                // TaskProvider is built on first use, so the first enumeration can throw if the
                // catalog provider info is missing or not valid XML.
                foreach (ITaskElement taskElement in TaskProvider.Tasks)
                {
                    // Only top-level elements that are folders are yielded; nested elements are
                    // not walked.
                    if (taskElement is ITaskFolder)
                        yield return new TaskFolderInfo(taskElement as ITaskFolder);
                }
            }
        }

        /// <summary>
        /// Get the top tasks
        /// </summary>
        public IEnumerable<TaskInfo> TopLevelTasks
        {
            get
            {
                foreach (ITaskElement taskElement in TaskProvider.Tasks)
                {
                    if (taskElement is ITask)
                        yield return new TaskInfo(taskElement as ITask);
                }
            }
        }

        #region Public

        /// <summary>
        /// Kill orphaned Desktop Plugin host processes
        /// </summary>
        public static void KillOrphanedChildProcesses()
        {
            try
            {
                // Scanning processes through WMI can be slow, so it runs on its own thread and
                // this call returns at once; errors on that thread are caught there, not here.
                var taskStartThread = new Thread(() => { try { PrivateKillOrphanedChildProcesses(); } catch { } });

                taskStartThread.Start();
            }
            catch
            {
                // do nothing as this is not critical.
            }
        }

        /// <summary>
        /// Reset Top Level Tasks and Folders
        /// </summary>
        public void ResetTopLevelTasksAndFolders()
        {
            // The next read of TaskProvider rebuilds it from the current application info.
            _iTaskProvider = null;
        }

        /// <summary>
        /// Launches the <see cref="TaskInfo"/> UI
        /// </summary>
        /// <param name="taskInfo"></param>
        /// <returns></returns>
        public Tuple<bool, string> Launch(TaskInfo taskInfo)
        {
            if (taskInfo == null)
            {
                throw new ArgumentNullException("taskInfo");
            }
            // Always reports success; exceptions from Execute propagate to the caller.
            taskInfo.SourceTask.Execute();

            return new Tuple<bool, string>(true, string.Empty);
        }

        /// <summary>
        /// Launch Default Web Page
        /// </summary>
        public void LaunchDefaultWebPageTask()
        {
            var defaultWebPageUrl = ConfigurationService.DesktopSettings.DefaultWebPage;
            var defaultWebPageTask = new WebLinkTask();
            defaultWebPageTask.Initialize(AppShell, defaultWebPageUrl);
            defaultWebPageTask.LongName = defaultWebPageUrl;
            defaultWebPageTask.ShortName = defaultWebPageUrl;
            defaultWebPageTask.Execute();
        }

        /// <summary>
        /// Launch Web Link Task 
        /// </summary>
        /// <param name="webPage">Web page to launch</param>
        /// <param name="shortName">Task short name</param>
        /// <param name="longName">Task long name</param>
        public void LaunchWebLinkTask(string webPage, string shortName, string longName)
        {
            if (string.IsNullOrEmpty(webPage))
            {
                throw new ArgumentNullException("webPage");
            }

            var webLinkTask = new WebLinkTask();
            webLinkTask.Initialize(AppShell, webPage);
            webLinkTask.LongName = longName;
            webLinkTask.ShortName = shortName;
            webLinkTask.Execute();
        }

        /// <summary>
        /// Launch defined default report from Configuration, if it is set.
        /// </summary>
        public void LaunchDefaultCrystalReportTask()
        {
            string defaultReport = string.Empty;
            if (ConfigurationService.DesktopSettings.DefaultCrystalReport != null)
            {
                defaultReport = ConfigurationService.DesktopSettings.DefaultCrystalReport.TypeDescription;
                // The "Crystal Report: " prefix is 16 characters, so "Crystal Report: C:\r\a.rpt"
                // becomes "C:\r\a.rpt".
                if (defaultReport.StartsWith("Crystal Report: ", StringComparison.OrdinalIgnoreCase))
                {
                    defaultReport = defaultReport.Substring(16);
                }
            }

            // When no default report is configured, or only the prefix is left, the user is asked
            // to pick a file.
            if (!string.IsNullOrEmpty(defaultReport))
            {
                this.LaunchReportTask(defaultReport);
                return;
            }

            this.LaunchASelectedCrystalReportTask();
        }

        /// <summary>
        /// Launch Crystal Report based on Selected Report
        /// </summary>
        public void LaunchASelectedCrystalReportTask()
        {
            //Get the LastCrystalReportLocation value from the HostedAppSettings.
            var appSettings = new HostedAppSettings(AppShell);
            using (var openReportDialog = new OpenFileDialog())
            {
                openReportDialog.Title = "Select report to show in new tab";
                openReportDialog.Filter = "Crystal Report (*.rpt)|*.rpt";
                openReportDialog.InitialDirectory = appSettings.LastCrystalReportLocation;
                openReportDialog.CheckFileExists = true;
                if (openReportDialog.ShowDialog() == DialogResult.OK)
                {
                    var strReportFilename = openReportDialog.FileName;
                    // Reports that need an upgrade, or that fail the check, are not opened; the
                    // user is told why.
                    if (IsValidReport(strReportFilename, true))
                    {
                        this.LaunchReportTask(strReportFilename);
                    }
                }
            }
        }

        /// <summary>
        /// Create File Task
        /// </summary>
        /// <param name="shortName"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public TaskInfo CreateFileTask (string shortName, string fileName)
        {
            var fileTaskFactory = new FileExtensionTaskFactory();
            fileTaskFactory.Initialize(_appShell);

            // The task type is chosen from the file name by the factory.
            var fileTask = fileTaskFactory.CreateTaskReference(fileName);
            fileTask.ShortName = shortName;
            return new TaskInfo(fileTask);
        }

        /// <summary>
        /// Create Web Task
        /// </summary>
        /// <param name="shortName"></param>
        /// <param name="webAddress"></param>
        /// <returns></returns>
        public TaskInfo CreateWebTask (string shortName, string webAddress)
        {
            var webTask = new WebLinkTask();
            webTask.Initialize(_appShell, webAddress);
            webTask.ShortName = shortName;
            return new TaskInfo(webTask);
        }

        /// <summary>
        /// Create a Crystal report Task
        /// </summary>
        /// <param name="strReportFilename">fileName of report</param>
        /// <returns></returns>
        public TaskInfo CreateReportTask(string strReportFilename)
        {
            if (string.IsNullOrEmpty(strReportFilename))
            {
                throw new ArgumentNullException("strReportFilename");
            }
            var crystalReportTask = new CrystalReportTask();
            crystalReportTask.Initialize(_appShell, strReportFilename);
            return new TaskInfo(crystalReportTask);
        }

        /// <summary>
        /// Launches a Crystal report task
        /// </summary>
        /// <param name="strReportFilename">filename of report</param>
        /// <returns></returns>
        public void LaunchReportTask(string strReportFilename)
        {
            if (string.IsNullOrEmpty(strReportFilename))
            {
                throw new ArgumentNullException("strReportFilename");
            }
            var crystalReportTask = new CrystalReportTask();
            crystalReportTask.Initialize(AppShell, strReportFilename);
            crystalReportTask.Execute();
        }

        #endregion

        #region Private

        /// <summary>
        ///     Kills orphaned Desktop plugin host processes
        /// </summary>
        private static void PrivateKillOrphanedChildProcesses()
        {
            // This snapshot is taken once, before the WMI query, so a desktop process started
            // after this point is not counted as a live parent.
            var desktopServicesProcesses = Process.GetProcessesByName("Desktop");

            using (var pluginHostClass = new ManagementClass("Win32_Process"))
            {
                var pluginHostInstances = pluginHostClass.GetInstances();
                foreach (ManagementObject pluginProcess in pluginHostInstances)
                {
                    // Process names are compared in lower case, so differences in case still
                    // match.
                    var nameKey = pluginProcess["Name"].ToString().ToLower();
                    // CommandLine can be null for processes whose details cannot be read; those
                    // are skipped.
                    var commandLine = pluginProcess["CommandLine"];
                    if (nameKey == "Sage.LANRENO.ShellPluginHost.exe".ToLower() && commandLine != null)
                    {
                        // we need to parse the Command line for the host to find out the
                        // Parent PID we need to do this as when a process has died any child process
                        // will siliently be re-parented to PID: 4 So we need to kill them off if they are not
                        // Valid
                        var commandParts = commandLine.ToString().Split(' ');
                        // The parent PID is taken as the third space-separated token; a path
                        // containing spaces shifts the tokens, the parse then fails, and the
                        // process is left alone.
                        if (commandParts.Length >= 3)
                        {
                            try
                            {
                                // A parse failure or a process that has already exited lands in
                                // the empty catch, and the loop carries on with the next process.
                                var parentProcessID = Int32.Parse(commandParts[2]);
                                var parentProcess = desktopServicesProcesses.Where(p => p.Id == parentProcessID).FirstOrDefault();
                                // A host is ended only when no process named Desktop has the PID
                                // given on its command line.
                                if (parentProcess == null)
                                {
                                    // WMI returns ProcessId as an unsigned 32-bit value, so it is
                                    // unboxed as UInt32 before the cast to int.
                                    var uprocessId = (UInt32)pluginProcess["ProcessId"];
                                    var p = Process.GetProcessById((int)uprocessId);
                                    p.Kill();
                                }
                            }
                            catch
                            {
                                // failed to do this do nothing
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Is Valid Report
        /// </summary>
        /// <param name="strReportFilename"></param>
        /// <param name="bDisplayErrors"></param>
        /// <returns></returns>
        private bool IsValidReport(string strReportFilename, bool bDisplayErrors)
        {
            try
            {
                ReportFactory factory = new ReportFactory();
                var needsUpgrade = factory.CreateReport().DoesReportNeedUpgrade(strReportFilename);
                // A report that needs no upgrade is valid; every other path, an upgrade being
                // needed or an exception, returns false.
                if (!needsUpgrade)
                {
                    return true;
                }

                if (bDisplayErrors)
                {
                    using (ReportNeedsUpgradingForm frm = new ReportNeedsUpgradingForm(
                                       strReportFilename))
                    {
                        frm.TopMost = true;
                        frm.ShowDialog();
                        // The form is set TopMost so it is not hidden behind the shell window.
                        frm.Activate();
                    }
                }
            }
            catch (Exception e)
            {
                if (bDisplayErrors)
                {
                    MessageBox.Show(
                              string.Format(Strings.CrystalReportInvalidErrorMessageFormat,
                                            strReportFilename, e.Message));
                }
            }
            return false;
        }

        private IConfigurationService ConfigurationService { get; set; }

        private readonly IAppShell _appShell;

        /// <summary>
        /// Create a Task provider from the information containing in the ApplicationInfo class.
        /// </summary>
        private ITaskProvider TaskProvider
        {
            get
            {
                if (_iTaskProvider == null)
                {
                    // create Catalog provider
                    string sCatalogProviderInfo = (string)AppShell.ApplicationInfo.GetPropertyValue("CatalogProviderInfo");
                    // The application info property must hold XML with a CatalogProvider element;
                    // if it is null or the XML is malformed, LoadXml throws, and if the element is
                    // missing, node is null when the provider is created.
                    XmlDocument catalogXML = new XmlDocument();
                    catalogXML.LoadXml(sCatalogProviderInfo);
                    XmlNode node = catalogXML.SelectSingleNode(@"//CatalogProvider");
                    // The provider type is created from the XML node, so the catalog
                    // implementation is chosen by configuration rather than by this code.
                    _iTaskProvider = (ITaskProvider)TypeFactory.CreateObject(node);
                    _iTaskProvider.Iniitialize(AppShell);
                }
                return _iTaskProvider;
            }
        }
        private ITaskProvider _iTaskProvider;

        #endregion
    }
}
