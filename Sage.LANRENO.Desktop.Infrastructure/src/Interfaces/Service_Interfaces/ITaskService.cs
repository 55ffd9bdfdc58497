/*
 * Declares the task service contract. It exposes the owning IAppShell and the top-level task
 * folders and tasks, along with methods that launch web, report and general tasks. It also
 * declares a reset of the top-level lists and factories that build TaskInfo objects for files, web
 * addresses and report files.
 */
using System;
using System.Collections.Generic;
using Sage.UI.AppShell;
using Sage.LANRENO.Desktop.Core.Entities;

namespace Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces
{
    public interface ITaskService
    {
        IAppShell AppShell { get; }

        IEnumerable<TaskFolderInfo> TopLevelTaskFolders { get; }
        IEnumerable<TaskInfo> TopLevelTasks { get; }

        // Launching
        Tuple<bool, string> Launch(TaskInfo taskInfo);

        void LaunchDefaultWebPageTask();
        void LaunchWebLinkTask(string webPage, string shortName, string longName);
        void LaunchDefaultCrystalReportTask();
        void LaunchASelectedCrystalReportTask();
        void LaunchReportTask(string strReportFilename);

        // Refreshing content
        void ResetTopLevelTasksAndFolders();

        // Task creators
        TaskInfo CreateFileTask(string shortName, string fileName);
        TaskInfo CreateWebTask(string shortName, string webAddress);
        TaskInfo CreateReportTask(string strReportFilename);
    }
}
