/*
 * Drive the desktop shell end to end through the Shell, Container, Content and Root members of
 * DesktopTestBase. Most tests write files under Root or the configuration folder, run a start-up
 * stage or the configuration service, and assert on what comes back. Tests that need the running
 * driver call LoadApplication before ActivateAsync. AddGroupUpdater is the type that one test's
 * updater file names, so the configuration service creates it by name.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Sage.Configuration;
using Sage.Desktop;
using Sage.LANRENO.Desktop.Core.Entities;
using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
using Sage.LANRENO.Desktop.Infrastructure.Repositories;
using Sage.LANRENO.Desktop.Infrastructure.Services;
using Sage.LANRENO.Desktop.Infrastructure.Services.DesktopServicesManager;
using Sage.Messaging;
using Sage.UI.AppShell;
using Unity;
using Xunit;

namespace Sage.Tests
{
    public class InfrastructureTests : DesktopTestBase
    {
        /// <summary>The shell's first start-up stage: the application manager reads the settings.</summary>
        private ApplicationManager LoadApplication()
        {
            // Item1 is the stage's success flag; the cast expects ApplicationInfo to be the
            // concrete ApplicationManager.
            Assert.True(Shell.InitializeAsync().Result.Item1);
            return (ApplicationManager)Shell.ApplicationInfo;
        }

        [Fact]
        public void ApplicationManager_ReadsTheShippedApplicationSettings()
        {
            var application = LoadApplication();

            Assert.Equal("Desktop", application.GetPropertyValue("Name"));
            Assert.Equal("Common Desktop", application.GetPropertyValue("VersionIndependentConfigPath"));
            // The shared config path is expected to equal the folder that ConfigLocator points to.
            Assert.Equal(ConfigLocator.ConfigurationFolder, application.BaseSharedConfigPath);
            Assert.Contains("Sage.Desktop.DesktopTaskProvider", (string)application.GetPropertyValue("CatalogProviderInfo"));
            // Closed before any driver was loaded.
            application.Dispose();
        }

        [Fact]
        public void ApplicationManager_RefusesSettingsWithoutCatalogProvider()
        {
            // Replaces the settings file with an Application node but no CatalogProvider node, so
            // the settings stage fails and Item2 carries the message.
            File.WriteAllText(Path.Combine(ConfigLocator.ConfigurationFolder, "ApplicationSettings.tmbsx"),
                @"<S><Application Name='D' AllowTaskCustomization='true' TaskTypeName='T' AllowStartupTaskSelecting='false' BaseConfigPath='B' ExtensionConfigPath='E'/></S>");

            var stage = Shell.InitializeAsync().Result;
            Assert.False(stage.Item1);
            Assert.Equal("No CatalogProvider node was found in the application settings.", stage.Item2);
        }

        [Fact]
        public void ConfigurationService_SavesAndLoadsADesktop()
        {
            // Saving goes through the shell's service and loading through a new
            // ConfigurationService, so the assertions see only what passed through the file.
            var file = Path.Combine(Root, "Mine.dskx");
            var saving = Shell.ConfigurationService;
            var group = new FavoritesGroup { Name = "Reports" };
            group.Add(new FavoritesItem(Container.Resolve<ITaskService>().CreateWebTask("Sales", "https://sales.example.com").SourceTask));
            saving.FavoritesEntities.AddGroup(group);
            // The window's address is saved with a trailing slash and expected back without it.
            saving.SaveContentWindows(new Collection<Tuple<string, string, string>>
            {
                Tuple.Create("T1", "https://news.example.com/", "<Settings><URL>https://news.example.com/</URL></Settings>")
            });
            saving.DefaultWebPage = "https://start.example.com";
            saving.SaveDesktop(file);

            var loading = new ConfigurationService(new ConfigurationRepository(), Shell);
            loading.LoadDesktop(file);

            var favorite = loading.FavoritesEntities.FavoritesGroups.Single().Items.Single();
            Assert.Equal("Reports", loading.FavoritesEntities.FavoritesGroups.Single().Name);
            Assert.Equal("Sales", favorite.Name);
            // Type descriptions are expected as a fixed prefix followed by the address.
            Assert.Equal("Web Address: https://sales.example.com", favorite.Task.TypeDescription);
            Assert.Equal("Web Address: https://news.example.com", loading.StartupTasks.Single().TypeDescription);
            Assert.Equal("https://news.example.com", loading.StartupContentWindowsInfo.Single().Item2);
            Assert.Equal("https://start.example.com", loading.DefaultWebPage);
            // Besides the saved data, the loaded layout is expected to hold three secondary
            // startup tasks.
            Assert.Equal(3, loading.SecondaryStartupTasks.Count);
        }

        [Fact]
        public void ConfigurationService_ReportsAnUnreadableDesktop()
        {
            var file = Path.Combine(Root, "Broken.dskx");
            // An unclosed root element makes the file unparseable; the service is expected to
            // report this through DisplayErrorHandler instead of throwing, and still raise
            // OpenDesktopMessageHandler.
            File.WriteAllText(file, "<Tasks>");
            string shown = null;
            var opened = false;
            Shell.ConfigurationService.DisplayErrorHandler += (sender, e) => shown = e.Value;
            Shell.ConfigurationService.OpenDesktopMessageHandler += (sender, e) => opened = true;

            Shell.ConfigurationService.LoadDesktop(file);

            Assert.Equal("The desktop configuration " + file + " is not valid.", shown);
            Assert.True(opened);
        }

        [Fact]
        public void ConfigurationService_AppliesEachRegisteredUpdaterOncePerLayout()
        {
            var updaterFile = Path.Combine(Root, "Updater.xml");
            // The updater file names the assembly and type to create, which here is
            // AddGroupUpdater below.
            File.WriteAllText(updaterFile, "<Root><Component ActivationType='DOT_NET' Assembly='Sage.Tests' Type='Sage.Tests.AddGroupUpdater'/></Root>");
            // Registering the file under ConfigurationUpdaters is what makes LoadDesktop run the
            // updater.
            DesktopRegistrar.GetRegistrar("ConfigurationUpdaters").RegisterExtension("AddGroup", updaterFile);
            var file = Path.Combine(Root, "Old.dskx");
            File.WriteAllText(file, "<Tasks><Group Name='Old'/></Tasks>");

            Shell.ConfigurationService.LoadDesktop(file);
            Assert.Equal(new[] { "Old", "Added" }, Shell.ConfigurationService.FavoritesEntities.FavoritesGroups.Select(g => g.Name));
            // The updated layout is expected to be written back to the same file.
            Assert.Contains("Name=\"Added\"", File.ReadAllText(file));

            // The saved layout records the update, so loading it again does not repeat it.
            Shell.ConfigurationService.LoadDesktop(file);
            Assert.Equal(new[] { "Old", "Added" }, Shell.ConfigurationService.FavoritesEntities.FavoritesGroups.Select(g => g.Name));
        }

        [Fact]
        public void TaskService_LaunchesWebLinksAndCreatesTasks()
        {
            var tasks = Container.Resolve<ITaskService>();

            // Launching a web link is expected to open exactly one tab, whose document name is the
            // address.
            tasks.LaunchWebLinkTask("https://help.example.com", "Help", "Help pages");
            var file = tasks.CreateFileTask("Notes", Path.Combine(Root, "notes.txt"));
            var web = tasks.CreateWebTask("Site", "https://site.example.com");

            Assert.Equal("https://help.example.com", Content.Tabs.Single().Window.GetDocumentName());
            Assert.Equal("Notes", file.ShortName);
            // A file task is described as a Program task with its full path.
            Assert.Equal("Program: " + Path.Combine(Root, "notes.txt"), file.TypeDescription);
            Assert.Equal("Site", web.ShortName);
            Assert.Equal("Web Address: https://site.example.com", web.TypeDescription);
        }

        [Fact]
        public void DesktopDriver_AnswersResolveProviderKeyFromRegisteredProviders()
        {
            var folder = Path.Combine(Root, "Payroll");
            DesktopRegistrar.TaskRegistrar.RegisterTasks("Payroll.Tasks", folder, "Payroll");
            LoadApplication();
            Assert.True(Shell.ActivateAsync().Result.Item1);

            // The same message type goes out twice with different provider keys as the body; only
            // the registered key's reply names a ProviderFolder.
            var known = Shell.LocalMessageBoard.SendMessage(new MessageTypeDescriptor("ResolveProviderKey").Xml, "Payroll.Tasks");
            var unknown = Shell.LocalMessageBoard.SendMessage(new MessageTypeDescriptor("ResolveProviderKey").Xml, "Other");

            Assert.Contains("Name=\"ProviderFolder\" Value=\"" + folder + "\"", known);
            Assert.DoesNotContain("ProviderFolder", unknown);
        }

        [Fact]
        public void DesktopDriver_RefusesToCloseWhileATaskRuns()
        {
            LoadApplication();
            Assert.True(Shell.ActivateAsync().Result.Item1);
            // The cast to the concrete registry gives the test Add and Remove.
            var registry = (ActiveTaskRegistry)Shell.ActiveTaskRegistry;
            var running = new TaskInstance(Container.Resolve<ITaskService>().CreateWebTask("Busy", "https://busy.example.com"), Process.GetCurrentProcess().Id, IntPtr.Zero, true);
            registry.Add(running);

            var canClose = true;
            // Closing is expected to be refused while the task is registered and allowed once it
            // is removed.
            var warnings = ClosingMessageBoxes(() => canClose = Shell.AppShell_Closing());
            Assert.False(canClose);
            Assert.Contains("Desktop", warnings);

            registry.Remove(running);
            Assert.True(Shell.AppShell_Closing());
        }

        [Fact]
        public void DesktopInitialization_NeedsTheMasterQueryFile()
        {
            var initialization = Container.Resolve<IDesktopInitializationService>();
            // The file is looked up under the folder that the tspath address resolves to; deleting
            // it first starts the test from the missing case.
            var masterQuery = Path.Combine(PathRegistrar.ResolveUrl("tspath://Accounting.Global"), "master.qxm");
            File.Delete(masterQuery);

            var missing = initialization.InitializeAsync().Result;
            Assert.False(missing.Item1);
            Assert.Equal("The master query file (master.qxm) cannot be found.", missing.Item2);

            // An empty file is enough to pass, so only the file's presence is checked.
            File.WriteAllText(masterQuery, string.Empty);
            Assert.True(initialization.InitializeAsync().Result.Item1);
        }
    }

    /// <summary>A configuration updater as an updater file names it: adds the group "Added".</summary>
    public class AddGroupUpdater : IConfigUpdateProvider
    {
        public string UpdatedConfig { get; private set; }

        /// <summary>
        /// Inserts the group before the closing Tasks tag and returns true only when the text
        /// changed, so a layout with no closing Tasks tag comes back unchanged with false.
        /// </summary>
        public bool Update(string configXml)
        {
            UpdatedConfig = configXml.Replace("</Tasks>", "<Group Name='Added'/></Tasks>");
            return UpdatedConfig != configXml;
        }
    }
}
