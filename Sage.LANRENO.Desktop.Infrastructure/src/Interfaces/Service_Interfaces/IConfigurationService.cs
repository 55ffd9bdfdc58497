/*
 * Declares the desktop configuration service contract, which extends the app shell's desktop
 * config provider. It covers favorites, startup task lists, settings, loading and saving desktop
 * files, and converting old config files. Two events carry error text and a request to open a
 * desktop message.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using Sage.LANRENO.Desktop.Core.Entities;
using Sage.LANRENO.MvvmInfrastructure;
using Sage.UI.AppShell;

namespace Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces
{
    public interface IConfigurationService : Sage.UI.AppShell.IDesktopConfigProvider
    {
        event EventHandler<GenericEventArgs<string>> DisplayErrorHandler;
        event EventHandler OpenDesktopMessageHandler;
        Favorites FavoritesEntities { get; set; }
        Collection<ITask> StartupTasks { get; }
        Collection<ITask> SecondaryStartupTasks { get; }
        ConfigurationSettings DesktopSettings { get; set; }
        bool UserModifiedConfig { get; set; }
        /// <summary>
        /// Each entry is a triple of strings; SaveContentWindows takes a collection of the same
        /// shape.
        /// </summary>
        Collection<Tuple<string, string, string>> StartupContentWindowsInfo { get; }
        string DefaultWebPage { get; set; }
        /// <summary>
        /// ConfigurationRepository in this document returns ".dsk", with the leading dot, for a
        /// member of the same name.
        /// </summary>
        string OldDesktopConfigExtension { get; }
        string GetFilePath();
        XmlDocument GetDocument();
        void LoadInitialDesktopConfiguration();
        void LoadDesktop(string fileName);
        /// <summary>
        /// This overload takes separate file names for loading and for later saving.
        /// </summary>
        void LoadDesktop(string fileName, string saveFileName);
        void SaveDesktop();
        void SaveDesktopAs();
        void SaveDesktop(string fileName);
        void SaveCurrentDesktop();
        void SaveContentWindows(Collection<Tuple<string, string, string>> contentWindowsInfo);
        void ConvertConfigFileToNewFormat(string configFile);
        void SetConfigAsDefault(string configFileName);
    }
}
