/*
 * Drives the main desktop window: it pulls its services from a Unity container, handles the
 * window's menus and commands, and holds the list of applications, favorites and help sources that
 * the view binds to. The constructor resolves every service and subscribes to their events.
 * InitializeAsync then runs a fixed chain of startup stages and stops at the first one that
 * reports failure. A shared busy counter, guarded by a lock, lets nested operations mark the
 * window busy and release it in finally blocks. Callers must assign View and
 * ContentUserControlViewModel before InitializeAsync, because later steps use both without
 * checking for null.
 */
using Unity;
using Sage.LANRENO.Desktop.Core.Entities;
using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
using Sage.LANRENO.Desktop.Infrastructure.Utilities;
using Sage.LANRENO.Desktop.ViewModels.Interfaces;
using Sage.LANRENO.Desktop.ViewModels.Properties;
using Sage.LANRENO.Desktop.ViewModels.ViewModelViews;
using Sage.LANRENO.MvvmInfrastructure.Commands;
using Sage.LANRENO.MvvmInfrastructure.ViewModels;
using Sage.Data.CRE;
using Sage.Diagnostics;
using Sage.Messaging;
using Sage.UI.AppShell;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Sage.LANRENO.Desktop.ViewModels.ViewModels {
   /// <summary>
   /// Raises change notifications through ViewModelBase and implements IDisposable, so that the
   /// Unity container it was given is disposed together with it.
   /// </summary>
   public class MainWindowViewModel : ViewModelBase, IDisposable {
      #region private members
      /// <summary>
      /// Counts Dispose calls. It is bumped with Interlocked.Increment, so only the call that moves
      /// it from 0 to 1 does any work. For example, two calls give 1 and then 2, and the second
      /// call is skipped.
      /// </summary>
      private volatile int _disposeCount;
      private string _title = string.Empty;
      private ObservableCollection<TaskFolderInfoViewModel> _listApplications = new ObservableCollection<TaskFolderInfoViewModel>();
      /// <summary>
      /// Gates LoadApplicationsAsync so that the application tree is built only once. The reset
      /// handler in InitializeAsync clears it so that the next load rebuilds the tree.
      /// </summary>
      private bool applicationsListAlreadyInitialized;
      /// <summary>
      /// Backs Initializing. It is true while InitializeAsync runs and while a configuration is
      /// being created or opened, and each of those paths clears it in its finally block.
      /// </summary>
      private bool initializing;
      /// <summary>
      /// The container belongs to this object: Dispose(bool) disposes it and sets it to null.
      /// </summary>
      private UnityContainer container;
      private ObservableCollection<string> _assistanceSourceItems = new ObservableCollection<string>();
      private string _selectedApplicationHelpSource = string.Empty;
      /// <summary>
      /// The View property setter writes this field. OnMessage, OnError and the ManageFavorites
      /// CanExecute check read the field directly.
      /// </summary>
      private IMainWindowViewModelView view;
      private RelayCommand manageFavoritesCommand;
      private FavoritesUserControlViewModel _favoritesUserControlViewModel;
      private TaskFolderInfoViewModel _tfivmSelectedApplicationFolder;
      private ContentUserControlViewModel _contentUserControlViewModel;
      private ITaskNode _itnSelectedApplicationTask;
      private CRESession _session;
      private bool _bIsApplicationsRadioButtonChecked;
      private bool _bIsFavoritesRadioButtonChecked;
      /// <summary>
      /// Nesting depth of busy work; IsBusy is true while it is above zero. It is only changed
      /// inside a lock on _busyLockObject.
      /// </summary>
      private int _busyCount;
      private object _busyLockObject = new object();
      #endregion

      #region Public Member

      /// <summary>
      /// Resolves all services once and caches them in properties. If an interface has no
      /// registration, Resolve throws and the object is never constructed.
      /// </summary>
      public MainWindowViewModel(UnityContainer container) {
         this.initializing = false;

         // Checked before any use, so a null container fails at once with the parameter name
         // rather than with a NullReferenceException on the first Resolve.
         if (container == null) {
            throw new ArgumentNullException("container");
         }

         this.Container = container;

         DesktopInitializationService = container.Resolve<IDesktopInitializationService>();
         DesktopServicesManager = container.Resolve<IDesktopServicesManager>();
         TaskInfoService = container.Resolve<ITaskInfoService>();
         TaskService = container.Resolve<ITaskService>();
         ConfigurationService = container.Resolve<IConfigurationService>();
         ActiveTaskRegistryProvider = container.Resolve<IActiveTaskRegistryProvider>();
         this.GlobalDataStore = container.Resolve<IGlobalDataStore>();
         this.MessageTargetDispatchers = container.Resolve<IMessageTargetDispatchers>();
         this.Logger = container.Resolve<IEventLogger>();

         // Keeps Title in step with the manager's desktop title each time the manager announces a
         // title update.
         DesktopServicesManager.BeforeWindowTitleUpdate += OnUpdateWindowTitle;
         // Configuration errors go through OnError, which drops the message silently while no view
         // is attached or the text is empty.
         ConfigurationService.DisplayErrorHandler += (_, e) => OnError(e.Value);
         // The async lambda lets the configuration service ask for the open-configuration flow
         // without waiting on it. The command body catches and reports its own exceptions.
         ConfigurationService.OpenDesktopMessageHandler +=
            async (_, __) => { await OpenConfigurationCommandAsync.ExecuteAsync(null); };
      }

      /// <summary>
      /// Raised with null event arguments, and only after every startup stage in InitializeAsync
      /// has succeeded and favorites have been loaded.
      /// </summary>
      public event EventHandler InitializationComplete = null;

      public bool Initializing {
         get { return this.initializing; }
         private set {
            // Notifies only on a real change, so setting true twice raises PropertyChanged once.
            if (value != this.initializing) {
               this.initializing = value;
               RaisePropertyChanged("Initializing");
            }
         }
      }

      /// <summary>
      /// Derived from the counter rather than stored. For example, two nested SetBusy(true) calls
      /// give 2, one SetBusy(false) leaves 1 and the window stays busy, and a second SetBusy(false)
      /// brings it to 0.
      /// </summary>
      public bool IsBusy { get { return _busyCount > 0; } }
      public IEventLogger Logger { get; private set; }

      /// <summary>
      /// The ManageFavorites command can only run while a view is present, so assigning the view
      /// re-queries its CanExecute. Reading ManageFavoritesCommand here also creates the command if
      /// it does not exist yet.
      /// </summary>
      public IMainWindowViewModelView View {
         get { return view; }
         set {
            view = value;
            ManageFavoritesCommand.RaiseCanExecuteChanged();
         }
      }

      public string Title {
         get { return this._title; }
         set {
            if (value != this._title) {
               this._title = value;
               RaisePropertyChanged("Title");
            }
         }
      }

      public ObservableCollection<TaskFolderInfoViewModel> Applications {
         get { return this._listApplications; }
         private set {
            if (value != this._listApplications) {
               this._listApplications = value;
               RaisePropertyChanged("Applications");
            }
         }
      }

      public ObservableCollection<string> AssistanceSourceItems {
         get { return this._assistanceSourceItems; }
         private set {
            if (value != this._assistanceSourceItems) {
               this._assistanceSourceItems = value;
               RaisePropertyChanged("AssistanceSourceItems");
            }
         }
      }

      /// <summary>
      /// DoQuickSearch reads this value. The setter raises no change notification, and the value
      /// starts as an empty string.
      /// </summary>
      public string SelectedApplicationHelpSource {
         get { return this._selectedApplicationHelpSource; }
         set { _selectedApplicationHelpSource = value; }
      }

      public FavoritesUserControlViewModel FavoritesUserControlViewModel {
         get { return this._favoritesUserControlViewModel; }
         set {
            if (_favoritesUserControlViewModel != value) {
               _favoritesUserControlViewModel = value;
               RaisePropertyChanged("FavoritesUserControlViewModel");
            }
         }
      }

      public TaskFolderInfoViewModel SelectedApplicationFolder {
         get { return _tfivmSelectedApplicationFolder; }
         set {
            if (value != _tfivmSelectedApplicationFolder) {
               this._tfivmSelectedApplicationFolder = value;
               this.RaisePropertyChanged("SelectedApplicationFolder");
            }
         }
      }

      public ContentUserControlViewModel ContentUserControlViewModel {
         get { return _contentUserControlViewModel; }
         set { _contentUserControlViewModel = value; }
      }

      /// <summary>
      /// Returns the selected folder's own Children collection, not a copy, so the binding sees
      /// later additions to it. With no folder selected, a new empty collection is returned on each
      /// read. Children are loaded lazily when the folder holds none, so a folder that is really
      /// empty calls LoadChildren on every read.
      /// </summary>
      public ObservableCollection<ITaskNode> SelectedApplicationTasks {
         get {
            ObservableCollection<ITaskNode> tasks = new ObservableCollection<ITaskNode>();
            if (SelectedApplicationFolder != null) {
               if (SelectedApplicationFolder.Children.Count == 0) {
                  SelectedApplicationFolder.LoadChildren();
               }
               tasks = SelectedApplicationFolder.Children;
            }
            return tasks;
         }
      }

      public ITaskNode SelectedApplicationTask {
         get { return this._itnSelectedApplicationTask; }
         set {
            if (value != this._itnSelectedApplicationTask) {
               this._itnSelectedApplicationTask = value;
               this.RaisePropertyChanged("SelectedApplicationTask");
            }
         }
      }

      /// <summary>
      /// Reads and writes go straight through to the services manager; nothing is cached here.
      /// </summary>
      public int WindowHandle {
         get { return this.DesktopServicesManager.WindowHandle; }
         set { this.DesktopServicesManager.WindowHandle = value; }
      }

      public ITaskService TaskService { get; set; }
      public IConfigurationService ConfigurationService { get; set; }

      /// <summary>
      /// InitializeAsync assigns this inside Task.Run, so the setter and its PropertyChanged
      /// notification run on a thread-pool thread.
      /// </summary>
      public CRESession CRESession {
         get { return _session; }
         private set {
            if (value != _session) {
               _session = value;
               RaisePropertyChanged("CRESession");
            }
         }
      }

      #region Menu Item Visibility

      /// <summary>
      /// Each menu item is shown when its permission allows it or when UserPrefersDisabled is set.
      /// The matching command's CanExecute checks only the permission. For example,
      /// SecurityAdminAllowed false with UserPrefersDisabled true gives a visible item whose
      /// command cannot run. These getters read live manager state and never raise notifications
      /// themselves.
      /// </summary>
      public bool DesktopSettingsMenuVisible {
         get { return DesktopServicesManager.DesktopSettingsAllowed || DesktopServicesManager.UserPrefersDisabled; }
      }

      public bool SecurityAdminMenuVisible {
         get { return DesktopServicesManager.SecurityAdminAllowed || DesktopServicesManager.UserPrefersDisabled; }
      }

      public bool SystemAdministratorMenuVisible {
         get { return DesktopServicesManager.SystemAdministratorAllowed || DesktopServicesManager.UserPrefersDisabled; }
      }

      public bool LicenseAdminMenuVisible {
         get { return DesktopServicesManager.LicenseAdminAllowed || DesktopServicesManager.UserPrefersDisabled; }
      }

      public bool NewCompanyMenuVisible {
         get { return DesktopServicesManager.NewCompanyFolderAllowed || DesktopServicesManager.UserPrefersDisabled; }
      }

      public bool OpenCompanyMenuVisible {
         get { return DesktopServicesManager.OpenCompanyFolderAllowed || DesktopServicesManager.UserPrefersDisabled; }
      }

      /// <summary>
      /// The separator is visible whenever either company menu item would be visible, because it
      /// uses the same OR over both permissions plus UserPrefersDisabled.
      /// </summary>
      public bool CompanySeparatorVisible {
         get {
            return DesktopServicesManager.OpenCompanyFolderAllowed || DesktopServicesManager.NewCompanyFolderAllowed ||
                   DesktopServicesManager.UserPrefersDisabled;
         }
      }

      public bool NewDesktopConfigurationMenuVisible {
         get { return DesktopServicesManager.NewConfigAllowed || DesktopServicesManager.UserPrefersDisabled; }
      }

      public bool OpenDesktopConfigurationMenuVisible {
         get { return DesktopServicesManager.OpenConfigAllowed || DesktopServicesManager.UserPrefersDisabled; }
      }

      public bool SaveDesktopConfigurationMenuVisible {
         get { return DesktopServicesManager.SaveConfigAllowed || DesktopServicesManager.UserPrefersDisabled; }
      }

      public bool SaveDesktopConfigurationAsMenuVisible {
         get { return DesktopServicesManager.SaveConfigAsAllowed || DesktopServicesManager.UserPrefersDisabled; }
      }

      public bool ManageFavoritesMenuVisible {
         get { return DesktopServicesManager.ManageFavoritesAllowed || DesktopServicesManager.UserPrefersDisabled; }
      }

      #endregion

      /// <summary>
      /// Stored in the services manager, which RestoreExpandedTaskTreeFolderChildren also asks for
      /// each folder's expanded state.
      /// </summary>
      public bool IsTaskFolderExpansionTrackingEnabled {
         get { return DesktopServicesManager.IsTaskFolderExpansionTrackingEnabled; }
         set { DesktopServicesManager.IsTaskFolderExpansionTrackingEnabled = value; }
      }

      /// <summary>
      /// Each radio-button flag has its own backing field and notifies on change only. Setting one
      /// does not clear the other.
      /// </summary>
      public bool IsApplicationsRadioButtonChecked {
         get { return this._bIsApplicationsRadioButtonChecked; }
         set {
            if (value != this._bIsApplicationsRadioButtonChecked) {
               this._bIsApplicationsRadioButtonChecked = value;
               this.RaisePropertyChanged("IsApplicationsRadioButtonChecked");
            }
         }
      }
      public bool IsFavoritesRadioButtonChecked {
         get { return this._bIsFavoritesRadioButtonChecked; }
         set {
            if (value != this._bIsFavoritesRadioButtonChecked) {
               this._bIsFavoritesRadioButtonChecked = value;
               this.RaisePropertyChanged("IsFavoritesRadioButtonChecked");
            }
         }
      }
      #endregion

      #region Commands

      /// <summary>
      /// Every command below follows the same pattern: it is created on first read of its property
      /// and cached in a field, so bindings always get the same instance.
      /// </summary>
      private RelayCommand _NewCompanyCommand = null;
      public RelayCommand NewCompanyCommand {
         get {
            // The folder-picker handler returns true only when a new data folder was set up. The
            // open report windows are reloaded only in that case.
            return _NewCompanyCommand ?? (_NewCompanyCommand = new RelayCommand(
                                             o => {
                                                //Execute New Company Command
                                                //open Select folder dialog to create a new data folder
                                                if (DesktopServicesManager.NewDataFolderHandler()) {
                                                   // The busy mark is paired with SetBusy(false) in
                                                   // finally, so the count is restored even when the
                                                   // reload throws. ReloadAllCrystalReports adds its
                                                   // own nested level, so the count reaches 2 and then
                                                   // drops back.
                                                   SetBusy(true);
                                                   try {
                                                             // The reload is skipped while no view is attached.
                                                             // The command still finishes and clears its busy
                                                             // mark.
                                                             if (View != null)
                                                                ReloadAllCrystalReports();
                                                          } catch (Exception crystalException) {
                                                             // handle the exception locally...this is not fatal....report it and move on...
                                                             View.ShowError(string.Format(CultureInfo.CurrentCulture, Strings.LoadCrystalError, crystalException.Message));
                                                          } finally {
                                                             // A report reload failure is reported and does not
                                                             // undo the folder change made by
                                                             // NewDataFolderHandler.
                                                             SetBusy(false);
                                                          }
                                                }
                                             },
                                             o => {
                                                //Enable the New Comapny command if the DataServices
                                                //check it is allowed
                                                return DesktopServicesManager.NewCompanyFolderAllowed &&
                                                       ActiveTaskRegistryProvider.ActiveTaskRegistry.Count == 0;
                                             }));
         }
      }

      /// <summary>
      /// Same flow as NewCompanyCommand, but the user picks an existing folder. A failure while
      /// reloading report windows is sent through OnError instead of straight to the view.
      /// </summary>
      private RelayCommand _OpenCompanyCommand = null;
      public RelayCommand OpenCompanyCommand {
         get {
            return _OpenCompanyCommand ?? (_OpenCompanyCommand = new RelayCommand(
                                              o => {
                                                   //Execute Open Company command
                                                   //open a dialog to allow the user to pick a folder to open
                                                   if (DesktopServicesManager.OpenDataFolderHandler()) {
                                                      // Taken only after the folder handler returns true,
                                                      // and paired with the finally below. A cancelled
                                                      // picker therefore leaves the busy count untouched.
                                                      SetBusy(true);
                                                      try {
                                                         if (View != null)
                                                            ReloadAllCrystalReports();
                                                      } catch (Exception crystalException) {
                                                         // handle the exception locally...this is not fatal....report it and move on...
                                                         OnError( string.Format(CultureInfo.CurrentCulture, Sage.LANRENO.Desktop.ViewModels.Properties.Strings.LoadCrystalError, crystalException.Message));
                                                      } finally {
                                                         SetBusy(false);
                                                      }
                                                   }
                                                },
                                              o => {
                                                 //Enable the Open Company command if the DataServices
                                                 //check it is allowed
                                                 return DesktopServicesManager.OpenCompanyFolderAllowed &&
                                                        ActiveTaskRegistryProvider.ActiveTaskRegistry.Count == 0;
                                              }
                                              ));
         }
      }

      /// <summary>
      /// Creates a new desktop configuration. The steps are: offer to save unsaved changes, show
      /// the new-configuration form, then reload the desktop from the file the service now names as
      /// current.
      /// </summary>
      private AsyncRelayCommand _NewConfigurationCommandAsync = null;
      public AsyncRelayCommand NewConfigurationCommandAsync {
         get {
            return _NewConfigurationCommandAsync ?? (_NewConfigurationCommandAsync = new AsyncRelayCommand(
                                                         async o => {
                                                            //Execute the NewConfigurationCommand
                                                            if (View == null)
                                                               return;

                                                            // On Cancel the command returns without changing
                                                            // anything. On Yes the current desktop is saved
                                                            // first. On No the unsaved changes are dropped once
                                                            // the new configuration loads. The finally block
                                                            // below still runs on the Cancel return.
                                                            try {
                                                               // prompt to save configuration, if a config has already been modified
                                                               if (ConfigurationService.UserModifiedConfig) {
                                                                  var result = View.AskToSaveConfiguration();
                                                                  if (result == PromptResult.Cancel)
                                                                     return;
                                                                  if (result == PromptResult.Yes)
                                                                     ConfigurationService.SaveCurrentDesktop();
                                                               }

                                                               // Nothing below runs unless the form reports that it
                                                               // was confirmed.
                                                               if (View.ShowNewConfigurationForm(DesktopServicesManager, ConfigurationService)) {
                                                                  // Set before the tabs close and the desktop reloads.
                                                                  // The finally block clears it on success, on failure
                                                                  // and on early return.
                                                                  Initializing = true;
                                                                  // Report and web tabs from the old configuration are
                                                                  // closed before the new one loads, so they do not
                                                                  // stay open under it.
                                                                  ContentUserControlViewModel.CloseReportAndWebTabs();

                                                                  // Loads the file the configuration service reports
                                                                  // as current after the form closes.
                                                                  ConfigurationService.LoadDesktop(ConfigurationService.CurrentConfigFile);
                                                                  // Initial startup tasks are launched first. The
                                                                  // secondary tasks then receive the content windows
                                                                  // that exist after that launch.
                                                                  DesktopServicesManager.LaunchInitialStartupTasks(ConfigurationService
                                                                     .StartupContentWindowsInfo);
                                                                  DesktopServicesManager.LaunchSecondaryStartupTasks(
                                                                     ContentUserControlViewModel.CurrentContentWindows);
                                                                  // Set visibility of the first content window to Visible 
                                                                  // or else it is still hidden because of SetBusy(true);
                                                                  ContentUserControlViewModel.ShowWindowAt(0);
         
                                                                  // Favorites are rebuilt from the new configuration's
                                                                  // entities, so the favorites panel matches the
                                                                  // loaded desktop.
                                                                  await FavoritesUserControlViewModel.FavoritesEntitiesToViewModelsAsync(
                                                                     ConfigurationService.FavoritesEntities);
                                                               }
                                                            } catch (Exception err) {
                                                               // The full exception goes to the event log, while
                                                               // the user sees only the formatted message.
                                                               LogException(err);
                                                               OnError(
                                                                  string.Format(Strings.ErrorDesktopConfigurationSelection, err.Message));
                                                            } finally {
                                                               // Runs on every exit from the try, including the
                                                               // Cancel return, so Initializing never stays true.
                                                               Initializing = false;
                                                            }
                                                         },
                                                         o => {
                                                            // Only the NewConfig permission is checked here.
                                                            // Unlike the company commands, open tasks do not
                                                            // block this command.
                                                            return DesktopServicesManager.NewConfigAllowed;
                                                         }
                                                         ));
         }
      }

      /// <summary>
      /// Opens an existing configuration. The user picks a file, the view may upgrade it, and then
      /// the desktop reloads from it.
      /// </summary>
      private AsyncRelayCommand _OpenConfigurationCommandAsync = null;
      public AsyncRelayCommand OpenConfigurationCommandAsync {
         get {
            return _OpenConfigurationCommandAsync ?? (_OpenConfigurationCommandAsync = new AsyncRelayCommand(
                                                         async o => {
                                                            //Execute the OPenConfigurationCommand
                                                            if (View == null)
                                                               return;

                                                            // Taken after the null-view check and before the
                                                            // try, so every later return inside the try still
                                                            // reaches SetBusy(false) in finally.
                                                            SetBusy(true);
                                                            try {
                                                               // prompt to save configuration, if a config has already been modified
                                                               if (ConfigurationService.UserModifiedConfig) {
                                                                  var result = View.AskToSaveConfiguration();
                                                                  if (result == PromptResult.Cancel)
                                                                     return;
                                                                  if (result == PromptResult.Yes)
                                                                     ConfigurationService.SaveCurrentDesktop();
                                                               }

                                                               // Get Desktop Configuration Filename to open or permission to create a new one
                                                               var filename = View.GetConfigFilename(ConfigurationService.DesktopConfigsDirectory);

                                                               // If the desktop configuration file needs to be upgraded, do so by 
                                                               // returning an upgraded file to open
                                                               var upgradedFile = View.UpgradeFile(ConfigurationService, filename);

                                                               // If a message box appeared, then blank upgraded file is returned and don't
                                                               // attempt to load a desktop configuration file
                                                               if (String.IsNullOrEmpty(upgradedFile))
                                                                  return;

                                                               // if a file was chosen (or one that has existed was chosen)
                                                               if (!String.IsNullOrEmpty(filename)) {
                                                                  // call the load Desktop Function in the ConfigurationService
                                                                  Initializing = true;
                                                                  // Loading goes ahead only when both the upgraded
                                                                  // file (checked above) and the chosen filename are
                                                                  // non-empty. Otherwise the command ends with no
                                                                  // change.
                                                                  ContentUserControlViewModel.CloseReportAndWebTabs();

                                                                  // Receives both the chosen filename and the file
                                                                  // returned by the upgrade step, which may differ
                                                                  // from it.
                                                                  ConfigurationService.LoadDesktop(filename, upgradedFile);

                                                                  // Same relaunch order as a new configuration:
                                                                  // initial startup tasks first, then secondary tasks
                                                                  // for the resulting content windows.
                                                                  DesktopServicesManager.LaunchInitialStartupTasks(ConfigurationService
                                                                     .StartupContentWindowsInfo);
                                                                  DesktopServicesManager.LaunchSecondaryStartupTasks(
                                                                     ContentUserControlViewModel.CurrentContentWindows);
                                                                  // Set visibility of the first content window to Visible 
                                                                  // or else it is still hidden because of SetBusy(true);
                                                                  ContentUserControlViewModel.ShowWindowAt(0);

                                                                  // Refreshes the favorites panel from the newly
                                                                  // loaded configuration's entities.
                                                                  await FavoritesUserControlViewModel.FavoritesEntitiesToViewModelsAsync(
                                                                     ConfigurationService.FavoritesEntities);
                                                               }
                                                            } catch (Exception err) {
                                                               // Any failure from prompting, upgrading, loading or
                                                               // launching ends up here: it is logged, then shown
                                                               // as a formatted error.
                                                               LogException(err);
                                                               OnError(
                                                                  string.Format(Strings.ErrorDesktopConfigurationSelection, err.Message));
                                                            } finally {
                                                               // Both flags are reset on every path. Initializing
                                                               // may already be false when the command ended before
                                                               // loading.
                                                               Initializing = false;
                                                               SetBusy(false);
                                                            }
                                                         },
                                                         o => {
                                                            return DesktopServicesManager.OpenConfigAllowed;
                                                         }
                                                         ));
         }
      }

      /// <summary>
      /// Saves to the current configuration file. The layout of the open content windows is written
      /// into the configuration first, so the saved file records them.
      /// </summary>
      private RelayCommand _saveConfigurationCommand;
      public RelayCommand SaveConfigurationCommand {
         get {
            return _saveConfigurationCommand ?? (_saveConfigurationCommand = new RelayCommand(
                                                    o => {
                                                         //Execute the SaveConfigurationCommand
                                                         if (ConfigurationService != null) {
                                                            // When no content view model exists, the window
                                                            // layout step is skipped and the rest of the
                                                            // configuration is still saved.
                                                            if (ContentUserControlViewModel != null)
                                                               ConfigurationService.SaveContentWindows(ContentUserControlViewModel
                                                                  .ContentWindowsInfo);

                                                            // Exceptions from saving are not caught in this
                                                            // command.
                                                            ConfigurationService.SaveCurrentDesktop();
                                                         }
                                                      },
                                                    o => {
                                                       // Only the SaveConfig permission is checked. Open
                                                       // tasks do not block saving.
                                                       return DesktopServicesManager.SaveConfigAllowed;
                                                    }
                                                    ));
         }
      }

      /// <summary>
      /// Same content-window step as SaveConfigurationCommand, but it calls SaveDesktop instead of
      /// SaveCurrentDesktop.
      /// </summary>
      private RelayCommand _SaveConfigurationAsCommand;
      public RelayCommand SaveConfigurationAsCommand {
         get {
            return _SaveConfigurationAsCommand ?? (_SaveConfigurationAsCommand = new RelayCommand(
                                                      o => {
                                                         //Execute the SaveConfigurationAsCommand
                                                         if (ConfigurationService != null) {
                                                            if (ContentUserControlViewModel != null)
                                                               ConfigurationService.SaveContentWindows(ContentUserControlViewModel
                                                                  .ContentWindowsInfo);
                                                            // Differs from the plain save command only in
                                                            // calling SaveDesktop here.
                                                            ConfigurationService.SaveDesktop();
                                                         }
                                                      },
                                                      o => {
                                                          return DesktopServicesManager.SaveConfigAsAllowed;
                                                      }
                                                      ));
         }
      }

      /// <summary>
      /// Shows the desktop settings form. When the form is confirmed, the configuration is saved,
      /// secondary startup tasks are launched and the default web page is copied across.
      /// </summary>
      private RelayCommand _desktopSettingsCommand;
      public RelayCommand DesktopSettingsCommand {
         get {
            return this._desktopSettingsCommand ?? (_desktopSettingsCommand = new RelayCommand(
                                                       o => {
                                                            // Execute the DesktopSettingsCommand
                                                            if (View == null)
                                                               return;

                                                            // Exceptions from the form, the save or the task
                                                            // launch are logged and reported here, so a settings
                                                            // failure does not escape the command.
                                                            try {
                                                               // A cancelled form returns false and nothing is
                                                               // saved or launched.
                                                               if (View.ShowDesktopSettingsForm(DesktopServicesManager, ConfigurationService)) {
                                                                  if (ConfigurationService != null) {
                                                                     ConfigurationService.SaveCurrentDesktop();

                                                                     // Desktop Settings can only be changed when no windows of a Task are open, 
                                                                     // so only the 'secondary tasks' need to be started if applicable
                                                                     DesktopServicesManager.LaunchSecondaryStartupTasks(
                                                                        ContentUserControlViewModel.CurrentContentWindows);

                                                                     // If DesktopSettings isn't null, we have a new default web page that needs to be saved
                                                                     if (ConfigurationService.DesktopSettings != null)
                                                                        DesktopServicesManager.DefaultWebPage =
                                                                           ConfigurationService.DefaultWebPage;
                                                                  }
                                                               }
                                                            } catch (Exception err) {
                                                               // Unlike the configuration commands, this message is
                                                               // formatted with InvariantCulture.
                                                               LogException(err);
                                                               OnError(
                                                                  String.Format(CultureInfo.InvariantCulture, Strings.ErrorDesktopSettings,
                                                                     err.Message));
                                                            }
                                                         },
                                                       o => {
                                                             return DesktopServicesManager.DesktopSettingsAllowed;
                                                         }
                                                       ));
         }
      }

      /// <summary>
      /// Delegates straight to the services manager. CanExecute re-reads SecurityAdminAllowed each
      /// time the command is queried.
      /// </summary>
      private RelayCommand _cmdAdministerSecurityCommand;
      public RelayCommand AdministerSecurityCommand {
         get {
            return _cmdAdministerSecurityCommand ?? (_cmdAdministerSecurityCommand = new RelayCommand(
                                                        o => {
                                                           DesktopServicesManager
                                                              .ExecuteAdministerSecurityTask();
                                                              },
                                                        o => DesktopServicesManager.SecurityAdminAllowed
                                                        ));
         }
      }

      /// <summary>
      /// Delegates straight to the services manager. CanExecute re-reads SystemAdministratorAllowed
      /// each time the command is queried.
      /// </summary>
      private RelayCommand _SystemAdministratorCommand = null;
      public RelayCommand SystemAdministratorCommand {
         get {
            return _SystemAdministratorCommand ?? (_SystemAdministratorCommand = new RelayCommand(
                                                      o => {
                                                            DesktopServicesManager.LaunchSystemAdministrator();
                                                      },
                                                      o => DesktopServicesManager.SystemAdministratorAllowed
                                                      ));
         }
      }

      /// <summary>
      /// Delegates straight to the services manager. CanExecute re-reads LicenseAdminAllowed each
      /// time the command is queried.
      /// </summary>
      private RelayCommand _LicenseAdminCommand = null;
      public RelayCommand LicenseAdminCommand {
         get {
            return _LicenseAdminCommand ?? (_LicenseAdminCommand = new RelayCommand(
                                               o => {
                                                     DesktopServicesManager.LaunchLicenseAdmin();
                                               },
                                               o => DesktopServicesManager.LicenseAdminAllowed
                                               ));
         }
      }

      /// <summary>
      /// The command field is declared among the private fields and not next to the property. The
      /// View setter reads this property to raise CanExecuteChanged.
      /// </summary>
      public RelayCommand ManageFavoritesCommand {
         get {
            return manageFavoritesCommand ?? (this.manageFavoritesCommand = new RelayCommand(
                                                 o => {
                                                    // Execute the Manage Favorites Command
                                                    if (View != null) {
                                                       // A new manager view model is built for each launch
                                                       // and given this object as its owner, so no state
                                                       // carries over from one launch to the next.
                                                       var vm = new FavoritesManagerViewModel(this);
                                                       View.LaunchFavoritesManager(vm);
                                                    }
                                                 },
                                                 o => view != null && DesktopServicesManager.ManageFavoritesAllowed /* can execute */));
         }
      }

      /// <summary>
      /// Always executable, because the help launch depends on no permission.
      /// </summary>
      private RelayCommand _HelpCommand = null;
      public RelayCommand HelpCommand {
         get {
            return _HelpCommand ?? (_HelpCommand = new RelayCommand(
                                       o => {
                                          //Execute Help Command
                                          DesktopServicesManager.LaunchDesktopHelp();
                                       },
                                       o => {
                                          return true;
                                       }
                                       )
               );
         }
      }

      /// <summary>
      /// The web-link commands from here on share one form: each passes a fixed address plus a
      /// title and a name to TaskService.LaunchWebLinkTask, and each is always enabled.
      /// </summary>
      private RelayCommand _ProductDocumentsCommand = null;

      public RelayCommand ProductDocumentsCommand {
         get {
            return _ProductDocumentsCommand ?? (_ProductDocumentsCommand = new RelayCommand(
                                                   o => {
                                                      // The second and third arguments are the display
                                                      // texts for the launched link task. For most links
                                                      // they are the same string.
                                                      TaskService.LaunchWebLinkTask(
                                                         "http://docs.vendor.example/docs/en/customer/300cre/Docs.html?utm_source=helpmenu&utm_medium=inproduct&utm_campaign=product",
                                                         "Product Documents", "Product Documents");
                                                   },
                                                   o => {
                                                      return true;
                                                   }
                                                   )
               );
         }
      }

      private RelayCommand _KnowledgeBaseCommand = null;

      public RelayCommand KnowledgeBaseCommand {
         get {
            return _KnowledgeBaseCommand ?? (_KnowledgeBaseCommand = new RelayCommand(
                                               o => {
                                                  // Unlike most link commands, the last label here
                                                  // differs from the second label by its spacing.
                                                  TaskService.LaunchWebLinkTask(
                                                     "https://support.vendor.example/selfservice/microsites/msbrowse.do?UMBrowseSelection=PRODUCT_1&utm_source=helpmenu&utm_medium=inproduct&utm_campaign=product",
                                                     "Knowledge Base", "KnowledgeBase");
                                               },
                                               o => {
                                                  return true;
                                               }
                                               )
               );
         }
      }

      private RelayCommand _DownloadsUpdatesCommand = null;

      public RelayCommand DownloadsUpdatesCommand {
         get {
            return _DownloadsUpdatesCommand ?? (_DownloadsUpdatesCommand = new RelayCommand(
                                                   o => {
                                                      TaskService.LaunchWebLinkTask(
                                                         "https://support.vendor.example/selfservice/microsites/msbrowse.do?UMBrowseSelection=PRODUCT_1&utm_source=helpmenu&utm_medium=inproduct&utm_campaign=product#downloads",
                                                         "Downloads and Updates", "Downloads and Updates");
                                                   },
                                                   o => {
                                                      return true;
                                                   }
                                                   )
               );
         }
      }

      private RelayCommand _LiveChatCommand = null;

      public RelayCommand LiveChatCommand {
         get {
            return _LiveChatCommand ?? (_LiveChatCommand = new RelayCommand(
                                           o => {
                                              // Same web-link pattern, with the handler and
                                              // CanExecute written inline.
                                              TaskService.LaunchWebLinkTask(
                                                 "https://chat.vendor.example/sdcxuser/rrn/issue_new.asp?Kernel::Kernel::sik_iss_type=ec7ecb20-40f2-43f5-9d0d-9d128ac9423b&enforceRequestType=yes&lf=inproduct&qd=Product%20Support",
                                                 "Live Chat", "Live Chat");
                                           }, o => { return true; })
               );
         }
      }

      private RelayCommand _EnterSupportTicketCommand = null;

      public RelayCommand EnterSupportTicketCommand {
         get {
            return _EnterSupportTicketCommand ?? (_EnterSupportTicketCommand = new RelayCommand(
                                                     o => {
                                                        TaskService.LaunchWebLinkTask(
                                                           "https://customers.vendor.example/irj/portal/suptick?utm_source=helpmenu&utm_medium=inproduct&utm_campaign=product",
                                                           "Enter Support Ticket", "Enter Support Ticket");
                                                     },
                                                     o => {
                                                        return true;
                                                     }
                                                     )
               );
         }
      }

      private RelayCommand _RemoteSupportSessionCommand = null;

      public RelayCommand RemoteSupportSessionCommand {
         get {
            return _RemoteSupportSessionCommand ?? (_RemoteSupportSessionCommand = new RelayCommand(
                                                       o => {
                                                          TaskService.LaunchWebLinkTask(
                                                             "https://meetings.vendor.example/mw3200/mywebex/default.do?siteurl=vendor",
                                                             "Remote Support Session", "Remote Support Session");
                                                       },
                                                       o => {
                                                          return true;
                                                       }
                                                       )
               );
         }
      }

      private RelayCommand _Sage300ConstructionHomeCommand = null;

      public RelayCommand Sage300ConstructionHomeCommand {
         get {
            return _Sage300ConstructionHomeCommand ?? (_Sage300ConstructionHomeCommand = new RelayCommand(
                                                          o => {
                                                             TaskService.LaunchWebLinkTask(
                                                                "http://www.vendor.example/us/construction-and-real-estate?utm_source=helpmenu&utm_medium=inproduct&utm_campaign=product",
                                                                "Sage 300 Construction Home", "Sage 300 Construction Home");
                                                          },
                                                          o => {
                                                             return true;
                                                          }
                                                          )
               );
         }
      }

      private RelayCommand _OnlineCommunityCommand = null;

      public RelayCommand OnlineCommunityCommand {
         get {
            return _OnlineCommunityCommand ?? (_OnlineCommunityCommand = new RelayCommand(
                                                  o => {
                                                     TaskService.LaunchWebLinkTask(
                                                        "http://community.vendor.example/support_communities/construction_and_real_estate/?utm_source=helpmenu&utm_medium=inproduct&utm_campaign=product",
                                                        "Online Community", "Online Community");
                                                  },
                                                  o => {
                                                     return true;
                                                  }
                                                  )
               );
         }
      }

      private RelayCommand _SageUniversityCommand = null;

      public RelayCommand SageUniversityCommand {
         get {
            return _SageUniversityCommand ?? (_SageUniversityCommand = new RelayCommand(
                                                 o => {
                                                    TaskService.LaunchWebLinkTask(
                                                       "http://university.vendor.example/help/ConstructionandRealEstate.html?utm_source=helpmenu&utm_medium=inproduct&utm_campaign=product",
                                                       "Sage University", "Sage University");
                                                 },
                                                 o => {
                                                    return true;
                                                 }
                                                 )
               );
         }
      }

      private RelayCommand _OrderChecksAndFormsCommand = null;

      public RelayCommand OrderChecksAndFormsCommand {
         get {
            return _OrderChecksAndFormsCommand ?? (_OrderChecksAndFormsCommand = new RelayCommand(
                                                      o => {
                                                         TaskService.LaunchWebLinkTask(
                                                            "http://forms.vendor.example/", "Order Checks and Forms",
                                                            "Order Checks and Forms");
                                                      },
                                                      o => {
                                                         return true;
                                                      }
                                                      )
               );
         }
      }

      private RelayCommand _UsersGroupCommand = null;

      public RelayCommand UsersGroupCommand {
         get {
            return _UsersGroupCommand ?? (_UsersGroupCommand = new RelayCommand(
                                             o => {
                                                // Same web-link pattern; the title and name
                                                // arguments are identical.
                                                TaskService.LaunchWebLinkTask("http://www.usersgroup.example", "The Users Group",
                                                   "The Users Group");
                                             },
                                             o => {
                                                return true;
                                             }
                                             )
               );
         }
      }

      private RelayCommand _SubmitProductIdeaCommand = null;

      public RelayCommand SubmitProductIdeaCommand {
         get {
            return _SubmitProductIdeaCommand ?? (_SubmitProductIdeaCommand = new RelayCommand(
                                                    o => {
                                                       TaskService.LaunchWebLinkTask(
                                                          "https://ideas.vendor.example/ConstructionandRealEstate",
                                                          "Submit Product Idea", "Submit Product Idea");
                                                    },
                                                    o => {
                                                       return true;
                                                    }
                                                    )
               );
         }
      }

      private RelayCommand _AboutCommand = null;

      public RelayCommand AboutCommand {
         get {
            // The about dialog needs a view, so the command does nothing while none is attached,
            // even though CanExecute always returns true.
            return _AboutCommand ?? (_AboutCommand = new RelayCommand(
                                       o => {
                                          if (View != null)
                                             View.ShowAboutDialog(DesktopServicesManager, DesktopServicesManager.GetAboutDialogData);
                                       },
                                       o => {
                                          return true;
                                       }
                                       )
               );
         }
      }

      #endregion

      #region Protected Members

      #region Properties

      /// <summary>
      /// Public for reading only. It becomes null after Dispose, because Dispose(bool) clears the
      /// backing field.
      /// </summary>
      public UnityContainer Container {
         get { return this.container; }
         private set { this.container = value; }
      }

      /// <summary>
      /// Publicly settable. Setting it to false makes the next LoadApplicationsAsync call rebuild
      /// the tree. The reset handler in InitializeAsync instead clears the field directly, which
      /// raises no notification.
      /// </summary>
      public bool ApplicationsListAlreadyInitialized {
         get { return this.applicationsListAlreadyInitialized; }
         set {
            if (value != this.applicationsListAlreadyInitialized) {
               this.applicationsListAlreadyInitialized = value;
               this.RaisePropertyChanged("ApplicationsListAlreadyInitialized");
            }
         }
      }

      #endregion

      #endregion
      #region Private Member

      #region Properties

      /// <summary>
      /// Service references resolved once in the constructor and kept private. The commands and
      /// InitializeAsync reach the services only through these properties.
      /// </summary>
      private IDesktopInitializationService DesktopInitializationService { get; set; }
      private IDesktopServicesManager DesktopServicesManager { get; set; }
      private IActiveTaskRegistryProvider ActiveTaskRegistryProvider { get; set; }
      private IGlobalDataStore GlobalDataStore { get; set; }
      private IMessageTargetDispatchers MessageTargetDispatchers { get; set; }
      private ITaskInfoService TaskInfoService { get; set; }

      #endregion

      #region Methods

      /// <summary>
      /// Interlocked.Increment makes concurrent or repeated calls safe to make: only the first one
      /// disposes.
      /// </summary>
      public void Dispose() {
         if (Interlocked.Increment(ref _disposeCount) == 1) {
            Dispose(true);
            GC.SuppressFinalize(this);
         }
      }

      /// <summary>
      /// Runs the startup chain. Each stage returns a Tuple of success flag and message. The first
      /// false result shows its message, if there is one, and ends the method with false, so later
      /// stages never run.
      /// </summary>
      public async Task<bool> InitializeAsync() {
         // Initializing and the busy mark are both set here and both cleared in finally, whatever
         // the exit path.
         Initializing = true;
         var retVal = new Tuple<bool, string>(false, string.Empty);

         SetBusy(true);

         try {
            // Subscribed before any stage runs. When the manager asks for a reset after the list
            // has been built, it resets the top-level tasks, clears the flag and rebuilds the
            // list. Before the first build, the request is ignored.
            DesktopServicesManager.OnResetApplicationsList += async (_, __) => {
                                                               if (ApplicationsListAlreadyInitialized) {
                                                                  TaskService.ResetTopLevelTasksAndFolders();
                                                                  applicationsListAlreadyInitialized = false;
                                                                  await LoadApplicationsAsync();
                                                               }
                                                            };
            //Execute DesktopInitializationService
            retVal = await DesktopInitializationService.InitializeAsync();
            // For example, a result of (false, "") from this stage returns false with no message,
            // because an empty message is not shown.
            if (!retVal.Item1) {
               if ((View != null) && (!string.IsNullOrEmpty(retVal.Item2)))
                  View.ShowError(retVal.Item2);

               return retVal.Item1;
            }

            //Execute DesktopServicesManager.Initialize
            retVal = await DesktopServicesManager.InitializeAsync();
            if (!retVal.Item1) {
               if ((View != null) && (!string.IsNullOrEmpty(retVal.Item2)))
                  View.ShowError(retVal.Item2);

               return retVal.Item1;
            }

            //Execute DesktopServicesManager.Activate
            retVal = await DesktopServicesManager.ActivateAsync();
            if (!retVal.Item1) {
               if ((View != null) && (!string.IsNullOrEmpty(retVal.Item2)))
                  View.ShowError(retVal.Item2);

               return retVal.Item1;
            }

            // Load any additional drivers specified in the Machine.config
            retVal = DesktopServicesManager.LoadAdditionalDrivers();
            if (!retVal.Item1) {
               if ((View != null) && (!string.IsNullOrEmpty(retVal.Item2)))
                  View.ShowError(retVal.Item2);

               return retVal.Item1;
            }

            // Set the default Desktop Config name to the View
            string defaultDesktopConfigName = (string) DesktopServicesManager.ApplicationInfo.GetPropertyValue("ConfigName");
            // And the Desktop Config Directory
            string desktopConfigDirectoryName = (string) DesktopServicesManager.ApplicationInfo.GetPropertyValue(
               "VersionIndependentConfigPath");
            // View is used here without a null check, so it must be set before InitializeAsync
            // reaches this step.
            View.InitConfigValues(defaultDesktopConfigName, desktopConfigDirectoryName);

            //Execute DesktopServicesManager.FinishActivation();
            retVal = DesktopServicesManager.FinishActivation();
            if (!retVal.Item1) {
               if ((View != null) && (!string.IsNullOrEmpty(retVal.Item2))) 
                  View.ShowError(retVal.Item2);

               return retVal.Item1;
            }

            // Fills AssistanceSourceItems from the manager's help map after activation has
            // finished.
            await LoadApplicationHelpMapAsync();

            // Session creation runs on the thread pool, so the UI thread is not held while it
            // works.
            await Task.Run(() => CRESession = CRESessionFactory.GetCRESession());

            // ContentUserControlViewModel must already be assigned, because its current content
            // windows are passed on right after the initial startup tasks launch.
            DesktopServicesManager.LaunchInitialStartupTasks(ConfigurationService.StartupContentWindowsInfo);
            DesktopServicesManager.LaunchSecondaryStartupTasks(ContentUserControlViewModel.CurrentContentWindows);

            // The licence check runs only when a view exists. A failed check shows an error but
            // does not stop initialization.
            if (View != null && !await Task.Run(() => AccountingLicenseUtility.IsAccountingInstallLicensed()))
               View.ShowError(Strings.MachineNotLicensed);

            //Show the last window that was open, if any windows were persisted
            if (ContentUserControlViewModel != null)
               ContentUserControlViewModel.ShowWindowAt(0);

            // This is the only place the favorites view model is created, so it stays null until
            // initialization reaches this step.
            FavoritesUserControlViewModel = new FavoritesUserControlViewModel(container){MainWindowViewModel = this};
            await FavoritesUserControlViewModel.FavoritesEntitiesToViewModelsAsync(ConfigurationService.FavoritesEntities);

            //Call the Initialization complete event
            EventHandler handler = InitializationComplete;
            if (handler != null)
               handler(this, null);
         } catch (Exception error) {
            // something bad happened...while this is not unexpected and was caught...something 
            // outside of what we were able to correct for or run into.

            // make sure that the ViewModel View has been set...thus we should have gotten past the app.xaml and 
            // to the point where we are showing the actual screen...(as against the very brief splash screen)
            if(View != null) 
               View.HandleException(error);

            // Any exception ends initialization with false. The finally block still releases the
            // busy mark and clears Initializing.
            return false;
         } finally {
            SetBusy(false);
            Initializing = false;
         }

         // Every failing stage has already returned, so this is the successful result of
         // FinishActivation.
         return retVal.Item1;
      }

      /// <summary>
      /// Nesting counter: true adds one and false subtracts one, clamped at zero. For example,
      /// SetBusy(false) at 0 leaves 0, so unmatched releases cannot push the count negative and
      /// make IsBusy wrong.
      /// </summary>
      public void SetBusy(bool state) {
         lock(_busyLockObject) {
            if (state)
               _busyCount += 1;
            else {
               _busyCount -= 1;
               if (_busyCount < 0)
                  _busyCount = 0;
            }
         }
         // Raised outside the lock on every call, including calls where IsBusy did not change.
         RaisePropertyChanged("IsBusy");
      }

      /// <summary>
      /// The shell closes only when the services manager's closing check returns true.
      /// </summary>
      public bool CanClose() {
         return DesktopServicesManager.AppShell_Closing();
      }

      /// <summary>
      /// The menu visibility getters read live permissions and never notify by themselves. Whoever
      /// changes a permission must call the matching method from here on so the view re-reads it.
      /// </summary>
      public void RaiseDesktopSettingsMenuVisiblePropertyChanged() {
         RaisePropertyChanged("DesktopSettingsMenuVisible");
      }

      public void RaiseSecurityAdminMenuVisiblePropertyChanged() {
         RaisePropertyChanged("SecurityAdminMenuVisible");
      }

      public void RaiseSystemAdministratorMenuVisiblePropertyChanged() {
         RaisePropertyChanged("SystemAdministratorMenuVisible");
      }

      public void RaiseLicenseAdminMenuVisiblePropertyChanged() {
         RaisePropertyChanged("LicenseAdminMenuVisible");
      }

      public void RaiseNewCompanyMenuVisiblePropertyChanged() {
         RaisePropertyChanged("NewCompanyMenuVisible");
      }

      public void RaiseOpenCompanyMenuVisiblePropertyChanged() {
         RaisePropertyChanged("OpenCompanyMenuVisible");
      }

      public void RaiseCompanySeparatorVisiblePropertyChanged() {
         RaisePropertyChanged("CompanySeparatorVisible");
      }

      public void RaiseNewDesktopConfigurationMenuVisiblePropertyChanged() {
         RaisePropertyChanged("NewDesktopConfigurationMenuVisible");
      }

      public void RaiseOpenDesktopConfigurationMenuVisiblePropertyChanged() {
         RaisePropertyChanged("OpenDesktopConfigurationMenuVisible");
      }

      public void RaiseSaveDesktopConfigurationMenuVisiblePropertyChanged() {
         RaisePropertyChanged("SaveDesktopConfigurationMenuVisible");
      }

      public void RaiseSaveDesktopConfigurationAsMenuVisiblePropertyChanged() {
         RaisePropertyChanged("SaveDesktopConfigurationAsMenuVisible");
      }

      public void RaiseManageFavoritesMenuVisiblePropertyChanged() {
         RaisePropertyChanged("ManageFavoritesMenuVisible");
      }

      /// <summary>
      /// Ignored without a view or with an empty message, so callers can call this before the
      /// window exists.
      /// </summary>
      public void OnMessage(string message) {
         if (view == null || string.IsNullOrEmpty(message))
            return;
         view.ShowMessage(message); 
      }

      /// <summary>
      /// The two-argument form also drops the message when the title is empty.
      /// </summary>
      public void OnMessage(string message, string title) {
         if (view == null || string.IsNullOrEmpty(message) || string.IsNullOrEmpty(title))
            return;
         view.ShowMessage(message, title);
      }

      public void OnError(string message) {
         if (view == null || string.IsNullOrEmpty(message))
            return;
         view.ShowError(message);
      }

      /// <summary>
      /// Same rules as the one-argument OnError, and it also needs a non-empty title.
      /// </summary>
      public void OnError(string message, string title) {
         if (view == null || string.IsNullOrEmpty(message) || string.IsNullOrEmpty(title))
            return;

         view.ShowError(message, title);
      }

      /// <summary>
      /// runs a quick search in the selected help source
      /// </summary>
      /// <param name="keyword"></param>
      public void DoQuickSearch(string keyword) {
         // The help source may still be its initial empty string if the user has not selected one.
         DesktopServicesManager.DoQuickSearch(SelectedApplicationHelpSource, keyword);
      }

      /// <summary>
      /// Wraps the task created by TaskService in a TaskInfoViewModel. CreateWebTask below works
      /// the same way.
      /// </summary>
      public TaskInfoViewModel CreateFileTask(string shortName, string fileName) {
         return new TaskInfoViewModel(TaskService.CreateFileTask(shortName, fileName));
      }

      public TaskInfoViewModel CreateWebTask(string shortName, string webAddress) {
         return new TaskInfoViewModel(TaskService.CreateWebTask(shortName, webAddress));
      }

      /// <summary>
      /// Replaces the favorites groups with a copy of the list, converts them back to entities on
      /// the thread pool, then saves. A failed save is logged and returns false, but the in-memory
      /// favorites keep the new list.
      /// </summary>
      public async Task<bool> ChangeAndSaveFavoritesAsync(IList<FavoritesGroupViewModel> list) {
         FavoritesUserControlViewModel.FavoritesGroupList = new ObservableCollection<FavoritesGroupViewModel>(list);

         // The entities are stored in the configuration service before the save, so
         // SaveCurrentDesktop writes the new favorites.
         await Task.Run(() => ConfigurationService.FavoritesEntities = FavoritesUserControlViewModel.FavoritesViewModelsToEntities());

         try {
            // Save the changes to disk, throw an exception if if fails.
            ConfigurationService.SaveCurrentDesktop();
            return true;
         } catch (Exception err) {
            LogException(err);
            return false;
         }
      }

      /// <summary>
      /// Builds the application tree once. It returns at once when the list is already built, until
      /// the reset handler or ApplicationsListAlreadyInitialized clears the flag.
      /// </summary>
      public async Task LoadApplicationsAsync() {
         if (ApplicationsListAlreadyInitialized)
            return;

         // Filled inside Task.Run and read only after the await, so the UI thread never touches it
         // while the worker is writing.
         var tfivmList = new List<TaskFolderInfoViewModel>();

         SetBusy(true);

         // The first top-level folder becomes the root and its children are loaded. The other
         // top-level folders are then added as further children. For example, with top-level
         // folders A, B and C, where A holds X and Y, the root's children become X, Y, B, C.
         // OfType then drops plain tasks, and the filter removes folders marked as top-level menu
         // items.
         await Task.Run(() => {
                           try {
                              // Electron Task Paths
                              // Load each of the TopLevel Electron Paths
                              var topLevelTaskFolders = TaskService.TopLevelTaskFolders.ToList();
                              // Returning here leaves the list empty, so Applications becomes
                              // empty but the flag is still set below.
                              if (topLevelTaskFolders.Count == 0) // nothing to load, no top level task folders
                                 return;

                              // Create the Root Task Folder Info View Model using the first folder
                              var tfivmRoot = new TaskFolderInfoViewModel(Container, topLevelTaskFolders[0], null);
                              // Expand this root task folder to load all the child tasks and folders in it
                              tfivmRoot.LoadChildren();
                              // Add the other electron task paths children to the root task folder's children list
                              for (int i = 1; i < topLevelTaskFolders.Count; i++) {
                                 var viewModel = new TaskFolderInfoViewModel(Container, topLevelTaskFolders[i], null);
                                 tfivmRoot.Children.Add(viewModel);
                              }
                              // Add those root node children folders that are not top level folders (menu items) to the ViewModel results list
                              tfivmList.AddRange(
                                  tfivmRoot.Children.OfType<TaskFolderInfoViewModel>().Where(folder => !folder.IsTopLevelMenuItemFolder));
                           } catch (Exception err) {
                              // Any failure is logged and discards partial results, so either the
                              // whole list or nothing is shown.
                              LogException(err);
                              // Any failure is logged and clears the partial results, so either
                              // the whole list is shown or nothing is.
                              tfivmList.Clear();
                           }
                        });
         
         // A new collection replaces the old one, which raises the Applications change
         // notification.
         Applications = new ObservableCollection<TaskFolderInfoViewModel>(tfivmList);

         // Set even when the list is empty or loading failed, so no reload happens until the flag
         // is cleared again.
         ApplicationsListAlreadyInitialized = true;

         SetBusy(false);
      }

      /// <summary>
      /// Reopens folders that the manager recorded as expanded. A null argument means start from
      /// the selected folder, loading its children first if it holds none. Each child folder that
      /// has no loaded children and whose UniqueKey is recorded as expanded gets loaded and is then
      /// searched recursively.
      /// </summary>
      public void RestoreExpandedTaskTreeFolderChildren(TaskFolderInfoViewModel folderParent) {
         if (folderParent == null) {
            if (SelectedApplicationFolder == null)
               return;
            if (SelectedApplicationFolder.Children.Count == 0)
               SelectedApplicationFolder.LoadChildren();
            folderParent = SelectedApplicationFolder;
         }

         foreach (var o in folderParent.Children) {
            var folderChild = o as TaskFolderInfoViewModel;
            // Folders that already hold children are not loaded or searched again, so folders that
            // are open already are left as they are.
            if (folderChild != null && 
               folderChild.Children.Count == 0 && 
               DesktopServicesManager != null &&
               DesktopServicesManager.GetTaskFolderIsExpandedState(folderChild.UniqueKey)) {
               folderChild.LoadChildren();
               // The recursion depth follows the depth of the folders recorded as expanded. For
               // example, expanded A containing expanded B loads both, but a collapsed folder
               // stops the search at that branch.
               RestoreExpandedTaskTreeFolderChildren(folderChild);
            }
         }

      }

      #endregion

      #region Dispose

      /// <summary>
      /// With bDisposing false, or once the container is already null, nothing happens. Setting the
      /// field to null afterwards makes a second call a no-op.
      /// </summary>
      protected virtual void Dispose(bool bDisposing) {
         // the following code is here to shut down the unity container and its associated services
         //  the services within this container correspond to the views in the GUI.  
         //  
         //  the intention is to allow the GC to properly finalize and dispose of the services

         if (!bDisposing || container == null)
            return;
         container.Dispose();
         container = null;
      }

      #endregion

      #region Event Handler

      /// <summary>
      /// The event arguments are not used; the title always comes from the manager's current
      /// DesktopTitle.
      /// </summary>
      private void OnUpdateWindowTitle(object sender, TitleUpdateEventArgs args) {
         Title = DesktopServicesManager.DesktopTitle;
      }

      /// <summary>
      /// Collects the help map keys on the thread pool and then replaces AssistanceSourceItems with
      /// them. A null map gives an empty list. Cast&lt;string&gt; throws if a key is not a string.
      /// </summary>
      private async Task LoadApplicationHelpMapAsync() {
         // Load the SelectedApplicationHelpSource
         List<string> assistanceSourceItems = new List<string>();
         await Task.Run(() => {
                           var applicationHelpMap = DesktopServicesManager.ApplicationHelpMap;
                           if (applicationHelpMap != null) {
                              assistanceSourceItems.AddRange(applicationHelpMap.Keys.Cast<string>());
                           }
                        });

         // A new collection replaces the old one, so the view sees one change notification rather
         // than a notification for each key.
         AssistanceSourceItems = new ObservableCollection<string>(assistanceSourceItems);
      }

      /// <summary>
      /// Closes and then reopens the report windows from the same window list, so every report
      /// reloads against the current data folder. It takes its own nested busy level and releases
      /// it in finally.
      /// </summary>
      private void ReloadAllCrystalReports() {
         SetBusy(true);

         try {
            // Closes and reopens all the content window crystal reports
            var windows = ContentUserControlViewModel.CurrentContentWindows;

            ContentUserControlViewModel.CloseReportWindows(windows);
            ContentUserControlViewModel.OpenReportWindows(windows);

         } finally {
            SetBusy(false);
         }
      }
      #endregion
      #endregion

      #region LoggingMethods

      /// <summary>
      /// Does nothing when no logger was resolved. The runtime type name is recorded as the message
      /// source, so a derived class logs under its own name.
      /// </summary>
      private void LogException(Exception error) {
         if (Logger != null)
            Logger.WriteMessage(GetType().Name, error.ToString(), MessageType.Error);
      }

      #endregion

   }
}
