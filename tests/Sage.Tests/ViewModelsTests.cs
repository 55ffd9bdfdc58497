/*
 * Runs the desktop view models against the container, shell and views that DesktopTestBase builds,
 * starting the desktop with a favourites layout where a test needs one. Start-up is a chain of
 * stages. It raises InitializationComplete only when every stage succeeds and stops at the first
 * failure, leaving later state null. Favourites move between the saved layout, the main window's
 * pane and the favourites manager. The manager's commands take their input from the test view's
 * Answer, Confirm and AddedTask properties. Reload reads the saved layout back through a separate
 * ConfigurationService, showing what was actually written. Other tests cover folder expansion kept
 * by the shell, content tabs, which menu commands are enabled and the arguments given to the help
 * window.
 */
using System;
using System.IO;
using System.Linq;
using Sage.Desktop;
using Sage.LANRENO.Desktop.Core.Entities;
using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
using Sage.LANRENO.Desktop.Infrastructure.Repositories;
using Sage.LANRENO.Desktop.Infrastructure.Services;
using Sage.LANRENO.Desktop.ViewModels.Properties;
using Sage.LANRENO.Desktop.ViewModels.ViewModels;
using Sage.UI.AppShell;
using Unity;
using Xunit;

namespace Sage.Tests
{
    public class ViewModelsTests : DesktopTestBase
    {
        /// <summary>A layout with a start-up page and the favourite groups Reports (Sales, Costs) and Daily.</summary>
        private static readonly string Favorites = "<Tasks><StartupTask><Task ActivationType='DOT_NET' Assembly='Sage.UI' Type='Sage.UI.AppShell.WebLinkTask'>"
            + "<TaskInfo ID='S1' ShortName='News' LongName='News' URL='https://news.example.com'/><Settings><URL>https://news.example.com</URL></Settings></Task></StartupTask>"
            + "<Group Name='Reports'>" + WebTask("F1", "Sales", "https://sales.example.com") + WebTask("F2", "Costs", "https://costs.example.com")
            + "</Group><Group Name='Daily'/></Tasks>";

        [Fact]
        public void Startup_RunsEveryStageToInitializationComplete()
        {
            // Registers a help extension named Desktop, which start-up then lists as the only
            // entry in AssistanceSourceItems.
            DesktopRegistrar.GetRegistrar("Help").RegisterExtension("Desktop", Root);
            var completed = false;
            Main.InitializationComplete += (sender, e) => completed = true;

            // Start-up still succeeds even though the machine-not-licensed error is recorded, so
            // that error does not stop the chain.
            Assert.True(StartDesktop(Favorites));

            Assert.True(completed);
            Assert.Equal(@"Common Desktop\Version 2.0", View.ConfigName);
            Assert.Equal("Common Desktop", View.ExtensionConfigPath);
            Assert.Equal(new[] { Strings.MachineNotLicensed }, View.Errors);
            Assert.Equal(new[] { "Desktop" }, Main.AssistanceSourceItems);
            Assert.Equal("Desktop - Default", Main.Title);
            // The start-up task's tab comes first, followed by three further tabs.
            Assert.Equal(new[] { "News", "My Solvinor", "Customer Portal", "Support Online" }, Content.Tabs.Select(t => t.HeaderText));
            // Only tab 0 was shown.
            Assert.Equal(new[] { 0 }, ContentView.Shown);
        }

        [Fact]
        public void Startup_StopsAtTheFirstFailingStage()
        {
            // Deleting the application settings file makes the settings stage fail.
            File.Delete(Path.Combine(Sage.Configuration.ConfigLocator.ConfigurationFolder, "ApplicationSettings.tmbsx"));
            var completed = false;
            Main.InitializationComplete += (sender, e) => completed = true;

            // InitializeAsync is called directly, without a favourites layout, and the test blocks
            // on Result.
            Assert.False(Main.InitializeAsync().Result);

            Assert.False(completed);
            Assert.Contains("ApplicationSettings.tmbsx", View.Errors.Single());
            // The stages after the failure never ran, so neither the configuration name nor the
            // favourites pane was set.
            Assert.Null(View.ConfigName);
            Assert.Null(Main.FavoritesUserControlViewModel);
        }

        [Fact]
        public void Favorites_LoadIntoThePaneAndSaveBack()
        {
            StartDesktop(Favorites);
            var pane = Main.FavoritesUserControlViewModel;
            Assert.Equal(new[] { "Reports", "Daily" }, pane.FavoritesGroupList.Select(g => g.Name));
            Assert.Equal(new[] { "Sales", "Costs" }, pane.FavoritesGroupList[0].FavoritesItems.Select(i => i.Name));

            // Reversing gives Daily then Reports. The save must keep that group order and the item
            // order inside Reports.
            var groups = pane.FavoritesGroupList.Reverse().ToList();
            Assert.True(Main.ChangeAndSaveFavoritesAsync(groups).Result);

            // Reload uses a separate service, so the checks see the file as written rather than
            // the running desktop's state.
            var saved = Reload();
            Assert.Equal(new[] { "Daily", "Reports" }, saved.FavoritesGroups.Select(g => g.Name));
            Assert.Equal(new[] { "Sales", "Costs" }, saved.FavoritesGroups.Last().Items.Select(i => i.Name));
        }

        [Fact]
        public void OpenConfiguration_WhoseStartupProgramIsMissing_ShowsAnError()
        {
            StartDesktop(Favorites);
            // Points the view at a new layout whose start-up task names a process that does not
            // exist.
            View.ConfigFile = Path.Combine(Root, "Tools.dskx");
            File.WriteAllText(View.ConfigFile, "<Tasks><StartupTask><Task ActivationType='DOT_NET' Assembly='Sage.UI' Type='Sage.UI.AppShell.ExternalTask'>"
                + "<TaskInfo ID='T1' ShortName='Tool' LongName='Tool' Process='/missing/tool'/></Task></StartupTask></Tasks>");

            // Opening that layout adds a configuration selection error as the newest entry instead
            // of throwing.
            Main.OpenConfigurationCommandAsync.ExecuteAsync(null).Wait();

            Assert.Equal(Strings.ErrorDesktopConfigurationSelection, View.Errors.Last());
        }

        [Fact]
        public void FavoritesManager_GroupCommands()
        {
            StartDesktop(Favorites);
            var manager = OpenManager();
            var managerView = (TestFavoritesManagerView)manager.View;
            // Finds a group node by display name. Single fails if the name is missing or repeated.
            Func<string, FavoritesManagerNodeViewModel> group = name => manager.FavoritesList.Single(g => g.DisplayName == name);

            managerView.Answer = "Weekly";
            // Adding gives Reports, Daily, Weekly; renaming gives Reports, Evening, Weekly; moving
            // Weekly up gives Reports, Weekly, Evening; moving Reports down gives Weekly, Reports,
            // Evening.
            manager.AddGroupCommand.Execute(null);
            managerView.Answer = "Evening";
            manager.RenameGroupCommand.Execute(group("Daily"));
            manager.MoveGroupUpCommand.Execute(group("Weekly"));
            manager.MoveGroupDownCommand.Execute(group("Reports"));
            Assert.Equal(new[] { "Weekly", "Reports", "Evening" }, manager.FavoritesList.Select(g => g.DisplayName));

            managerView.Confirm = false;
            // With Confirm false the removal is declined and all three groups stay.
            manager.RemoveGroupCommand.Execute(group("Weekly"));
            Assert.Equal(3, manager.FavoritesList.Count);
            managerView.Confirm = true;
            manager.RemoveGroupCommand.Execute(group("Weekly"));
            Assert.Equal(new[] { "Reports", "Evening" }, manager.FavoritesList.Select(g => g.DisplayName));
            // Nothing has been saved yet, so the manager reports itself dirty.
            Assert.True(manager.IsDirty);
        }

        [Fact]
        public void FavoritesManager_TaskCommandsAndSave()
        {
            StartDesktop(Favorites);
            var manager = OpenManager();
            var managerView = (TestFavoritesManagerView)manager.View;
            var reports = manager.FavoritesList[0];
            var daily = manager.FavoritesList[1];

            managerView.AddedTask = new Sage.LANRENO.Desktop.ViewModels.ViewModelViews.AddedTask { ShortName = "Wiki", LongName = "https://wiki.example.com" };
            // AddedTask supplies the new task's names, and the task goes into the empty Daily
            // group.
            manager.AddTaskCommand.Execute(daily);
            managerView.Answer = "Revenue";
            // Sales is renamed to Revenue, moved below Costs and then back up. Costs then moves to
            // Daily and Revenue is copied there, both taking the Daily answer. Removing Daily's
            // first child drops Wiki.
            manager.RenameTaskCommand.Execute(reports.Children[0]);
            manager.MoveTaskDownCommand.Execute(reports.Children[0]);
            manager.MoveTaskUpCommand.Execute(reports.Children[1]);
            managerView.Answer = "Daily";
            manager.MoveTaskToGroupCommand.Execute(reports.Children[1]);
            manager.CopyTaskToGroupCommand.Execute(reports.Children[0]);
            managerView.Confirm = true;
            manager.RemoveTaskCommand.Execute(daily.Children[0]);
            Assert.Equal(new[] { "Revenue" }, reports.Children.Select(t => t.DisplayName));
            Assert.Equal(new[] { "Costs", "Revenue" }, daily.Children.Select(t => t.DisplayName));

            Assert.True(manager.SaveDataAsync().Result);

            var saved = Reload().FavoritesGroups.ToList();
            Assert.Equal(new[] { "Revenue" }, saved[0].Items.Select(i => i.Name));
            Assert.Equal(new[] { "Costs", "Revenue" }, saved[1].Items.Select(i => i.Name));
            // The copied Revenue task keeps the address it had as Sales, because renaming changes
            // only the name.
            Assert.Equal("Web Address: https://sales.example.com", saved[1].Items.Last().Task.TypeDescription);
        }

        [Fact]
        public void TaskTree_KeepsFolderExpansionInTheServicesManager()
        {
            var ledger = new WebLinkTask { ShortName = "Ledger" };
            ledger.Initialize(Shell, "https://ledger.example.com");
            var accounting = new TaskFolder { ID = "A", Name = "Accounting" };
            accounting.SubElements.Add(ledger);
            var setup = new TaskFolder { ID = "S", Name = "Setup" };
            setup.SubElements.Add(accounting);
            // Builds the tree Setup, then Accounting, then Ledger. LoadChildren fills Setup's
            // children.
            var tree = new TaskFolderInfoViewModel(Container, new TaskFolderInfo(setup), null);
            tree.LoadChildren();

            ((TaskFolderInfoViewModel)tree.Children.Single()).IsExpanded = true;
            // Expanding a folder records its state in the shell, keyed by the folder names from
            // the root joined with the U+0001 character.
            Assert.True(Shell.GetTaskFolderIsExpandedState("Setup\u0001Accounting"));

            // A new tree over the same folders, so restoring has to rely on the shell's stored
            // state and not on the earlier view model.
            Main.SelectedApplicationFolder = new TaskFolderInfoViewModel(Container, new TaskFolderInfo(setup), null);
            // Restoring expands Accounting again and loads its children, so Ledger appears without
            // a LoadChildren call.
            Main.RestoreExpandedTaskTreeFolderChildren(null);
            var restored = (TaskFolderInfoViewModel)Main.SelectedApplicationFolder.Children.Single();
            Assert.Equal("Ledger", restored.Children.Single().Name);

            // With tracking turned off, collapsing is ignored and the folder stays expanded.
            Main.IsTaskFolderExpansionTrackingEnabled = false;
            restored.IsExpanded = false;
            Assert.True(restored.IsExpanded);
        }

        [Fact]
        public void TaskTree_EstimatingFolderWithASubfolder_LoadsItsChildren()
        {
            var extended = new WebLinkTask { ShortName = "Estimating - Extended" };
            var standard = new WebLinkTask { ShortName = "Estimating - Standard" };
            var estimating = new TaskFolder { ID = "E", Name = "Estimating" };
            estimating.SubElements.Add(new TaskFolder { ID = "R", Name = "Reports" });
            estimating.SubElements.Add(extended);
            estimating.SubElements.Add(standard);
            var tree = new TaskFolderInfoViewModel(Container, new TaskFolderInfo(estimating), null);

            tree.LoadChildren();

            // The Reports subfolder comes first, and of the two Estimating tasks only Standard is
            // listed.
            Assert.Equal(new[] { "Reports", "Estimating - Standard" }, tree.Children.Select(c => c.Name));
        }

        [Fact]
        public void ContentWindows_AddedFoundShownAndRemoved()
        {
            var tasks = Container.Resolve<ITaskService>();
            IContentWindows windows = Content;

            tasks.LaunchWebLinkTask("https://one.example.com", "One", "One");
            tasks.LaunchWebLinkTask("https://two.example.com", "Two", "Two");
            // ItemAt(0) is the window launched first.
            var one = windows.ItemAt(0);
            Assert.Equal(2, windows.Count);
            Assert.True(windows.Contains(one.ID));
            windows.ShowWindow(one.ID);
            windows.RemoveAt(0);

            // Each launch shows its new tab (0, then 1), and ShowWindow shows tab 0 again.
            // RemoveAt adds no entry to Shown.
            Assert.Equal(new[] { 0, 1, 0 }, ContentView.Shown);
            Assert.False(windows.Contains(one.ID));
            // Item2 of the remaining window's info is its address.
            Assert.Equal("https://two.example.com", Content.ContentWindowsInfo.Single().Item2);
        }

        [Fact]
        public void ReportTabs_ReopenAfterATabClosedInBetween_KeepEveryTab()
        {
            var tasks = Container.Resolve<ITaskService>();
            tasks.LaunchWebLinkTask("https://one.example.com", "One", "One");
            tasks.LaunchWebLinkTask("https://two.example.com", "Two", "Two");
            tasks.LaunchReportTask("R1.rpt");
            tasks.LaunchReportTask("R2.rpt");

            // The report tabs are closed, web tab Two at index 1 is removed while they are closed,
            // and then the reports are reopened. One, R1 and R2 must all remain, in that order.
            Content.CloseReportWindows(Content.CurrentContentWindows);
            ((IContentWindows)Content).RemoveAt(1);
            Content.OpenReportWindows(Content.CurrentContentWindows);

            Assert.Equal(new[] { "https://one.example.com", "R1.rpt", "R2.rpt" }, Content.Tabs.Select(t => t.Window.GetDocumentName()));
        }

        [Fact]
        public void MenuCommands_FollowTheServicesManagerFlags()
        {
            // Under the services manager flags of this setup, the configuration, favourites,
            // company and security commands are disabled, while Help and About stay available.
            Assert.False(Main.NewConfigurationCommandAsync.CanExecute(null));
            Assert.False(Main.SaveConfigurationCommand.CanExecute(null));
            Assert.False(Main.DesktopSettingsCommand.CanExecute(null));
            Assert.False(Main.ManageFavoritesCommand.CanExecute(null));
            Assert.False(Main.OpenCompanyCommand.CanExecute(null));
            Assert.False(Main.AdministerSecurityCommand.CanExecute(null));
            Assert.True(Main.HelpCommand.CanExecute(null));
            Assert.True(Main.AboutCommand.CanExecute(null));
        }

        [Fact]
        public void Help_StartsTheHelpWindowWithItsArguments()
        {
            // The selected help source is passed to the help window as its search application.
            Main.SelectedApplicationHelpSource = "Desktop";

            Main.DoQuickSearch("open tab");
            Main.HelpCommand.Execute(null);

            // Quick search starts the help window with the id, source and term. The Help command
            // then starts it with the id and the Welcome topic. Every argument is quoted.
            Assert.Equal(new[]
            {
                "Sage.LS1.UserAssistance.exe \"" + Shell.ID + "\" \"Desktop\" \"open tab\"",
                "Sage.LS1.UserAssistance.exe \"" + Shell.ID + "\" \"Welcome\"",
            }, Shell.Started);
        }

        /// <summary>Opens the manager as the main window's menu does; the manager window then joins and loads it.</summary>
        private FavoritesManagerViewModel OpenManager()
        {
            // The menu command creates the manager and stores it on the view. The test then
            // attaches its own manager view and waits for the data to load.
            Main.ManageFavoritesCommand.Execute(null);
            var manager = View.FavoritesManager;
            manager.View = new TestFavoritesManagerView();
            manager.LoadDataAsync().Wait();
            return manager;
        }

        /// <summary>The favourites as a fresh configuration service reads them from the saved layout.</summary>
        private Favorites Reload()
        {
            var configuration = new ConfigurationService(new ConfigurationRepository(), Shell);
            // Loads the layout file that the running desktop's configuration service currently
            // uses.
            configuration.LoadDesktop(Container.Resolve<IConfigurationService>().CurrentConfigFile);
            return configuration.FavoritesEntities;
        }
    }
}
