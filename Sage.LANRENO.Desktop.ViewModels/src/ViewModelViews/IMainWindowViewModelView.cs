/*
 * Defines the window-side operations a main-window view model calls for messages, prompts, error
 * handling, help, choosing and upgrading configuration files, settings forms, the favorites
 * manager and the about box, so those dialogs stay behind an interface.
 */
using System;
using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
using Sage.LANRENO.Desktop.ViewModels.ViewModels;
using Sage.UI.CommonDialogs;

namespace Sage.LANRENO.Desktop.ViewModels.ViewModelViews
{
    /// <summary>
    /// Three-way answer to the save-configuration prompt, where Cancel is kept apart from No.
    /// </summary>
    public enum PromptResult
	{
		Cancel,
		Yes,
		No
	};

    public interface IMainWindowViewModelView
    {
        void ShowMessage(string message);

        void ShowMessage(string message, string title);

        void ShowError(string message);

        void ShowError(string message, string title);

        /// <summary>
        /// Yes/no prompts return the answer as a bool; the save prompt below uses the three-way
        /// enum instead.
        /// </summary>
        bool ShowPromptMessage(string message);

        bool ShowPromptMessage(string message, string title);

        void HandleException(Exception exception);

        void LogExceptionAndStackTrace(Exception exception);

        void ShowHelp(string helpTopic);

        string GetConfigFilename(string desktopConfigsFolder);

        PromptResult AskToSaveConfiguration();

        bool AskToUpgradeFile();

        bool AskToOverwriteFile();

        string GetFileNameForSave(string filename);

        /// <summary>
        /// Receives the configuration service so the window side can perform the upgrade and return
        /// a file name.
        /// </summary>
        string UpgradeFile(IConfigurationService configurationService, string fileName);

        bool ShowNewConfigurationForm(IDesktopServicesManager desktopServicesManager, IConfigurationService configurationService);

        bool ShowDesktopSettingsForm(IDesktopServicesManager desktopServicesManager, IConfigurationService configurationService);

        void LaunchFavoritesManager(FavoritesManagerViewModel viewModel);

        void ShowAboutDialog(IDesktopServicesManager desktopServicesManager, IGetAboutBoxData aboutData);

        void InitConfigValues(string baseApplicationConfig, string baseExtensionConfig);
    }
}
