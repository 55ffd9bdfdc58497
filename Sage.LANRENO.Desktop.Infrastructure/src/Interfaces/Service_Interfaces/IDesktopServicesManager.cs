/*
 * Declares the desktop services manager contract, an extension of IAppShell. It exposes permission
 * flags for administration and configuration commands, the configuration service, help and theme
 * access, and startup and shutdown entry points. Startup members return a success flag paired with
 * a message string; two are asynchronous and two synchronous.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sage.UI.AppShell;
using Sage.LANRENO.Desktop.Core.Entities;
using System.Threading.Tasks;
using Sage.LANRENO.MvvmInfrastructure;
using System.Collections.ObjectModel;
using Sage.UI.CommonDialogs;

namespace Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces
{
    /// <summary>
    /// Has the same signature as EventHandler and is used only by OnResetApplicationsList.
    /// </summary>
    public delegate void ResetApplicationsListEventHandler(object sender, EventArgs e);

    public interface IDesktopServicesManager : IAppShell
    {
        event ResetApplicationsListEventHandler OnResetApplicationsList;

        //Properties
        bool DesktopSettingsAllowed { get; }
        bool SecurityAdminAllowed { get; }
        bool SystemAdministratorAllowed { get; }
        bool LicenseAdminAllowed { get; }
        bool NewConfigAllowed { get; }
        bool OpenConfigAllowed { get; }
        bool SaveConfigAllowed { get; }
        bool SaveConfigAsAllowed { get; }
        bool ManageFavoritesAllowed { get; }
        bool NewCompanyFolderAllowed { get; }
        bool OpenCompanyFolderAllowed { get; }
        bool CrystalReportsFromContentPaneAllowed { get; }
        bool UserPrefersDisabled { get; }
        string DesktopTitle { get; }
        IConfigurationService ConfigurationService { get; set; }
        SortedList ApplicationHelpMap { get; }
        IGetAboutBoxData GetAboutDialogData { get; }
        IThemeManager ThemeManager { get; }
        bool IsTaskFolderExpansionTrackingEnabled { get; set; }

        Task<Tuple<bool, string>> InitializeAsync();

        Task<Tuple<bool, string>> ActivateAsync();

        Tuple<bool, string> LoadAdditionalDrivers();

        Tuple<bool, string> FinishActivation();

        void ExecuteAdministerSecurityTask();

        void LaunchSystemAdministrator();
        void LaunchLicenseAdmin();
        bool NewDataFolderHandler();
        bool OpenDataFolderHandler();

        /// <summary>
        /// Initial startup tasks arrive as string triples, the same shape as
        /// IConfigurationService.StartupContentWindowsInfo.
        /// </summary>
        void LaunchInitialStartupTasks(Collection<Tuple<string, string, string>> startupTasksParamInfo);
        /// <summary>
        /// Secondary startup tasks receive the open tabs keyed by an int, each pairing an ITask
        /// with its IContentWindow.
        /// </summary>
        void LaunchSecondaryStartupTasks(Dictionary<int, Tuple<ITask, IContentWindow>> currentTabs);

        bool AppShell_Closing();
        void LaunchDesktopHelp();
        void DoQuickSearch(string helpSource, string keyword);
        void EvaluateInScannerCacheContext(Action action);
        /// <summary>
        /// Stores the expanded state of a task folder keyed by its ID string, and
        /// GetTaskFolderIsExpandedState reads it back. IsTaskFolderExpansionTrackingEnabled is
        /// exposed alongside this pair.
        /// </summary>
        void SetTaskFolderIsExpandedState(string strTaskFolderID, bool bIsExpanded);
        bool GetTaskFolderIsExpandedState(string strTaskFolderID);
    }
}
