using System;
using Unity;
using Sage.ApplicationServices.UI;
using Sage.ApplicationServices.UI.Desktop;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Sage.Messaging;
using Sage.Business.CRE;
using Sage.Windows.Forms.ActivitySecurity.STO;
using System.Threading;
using System.Globalization;
using Sage.UI.AppShell;
using Interop.tsObjectFactory;
using Sage.Configuration.SSV;
using Sage.IO;
using Sage.LANRENO.Desktop.Core.Services;
using Sage.Business.Security;
using Sage.Security;
using Sage.ComponentServices;
using Sage.Configuration;
using Sage.Data.CRE;
using Sage.UI.AppShell.Services.TaskInformationService;
using Sage.Diagnostics;
using Sage.UI.CommonDialogs;
using Sage.Xml;
using Interop.tsDataFolder;
using Microsoft.Win32;
using Sage.AOF;
using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
using Sage.LANRENO.Desktop.Infrastructure.Properties;
using Sage.LANRENO.Desktop.Infrastructure.Utilities;
using Sage.LANRENO.Desktop.Core.Helpers;
using Sage.LANRENO.Desktop.Core.Interfaces;
using Sage.Services;
using Version = System.Version;

namespace Sage.LANRENO.Desktop.Infrastructure.Services.DesktopServicesManager
{
    /// <summary>
    ///     The Solvinor Desktop Driver for integration with Sage Application Shell.
    /// </summary>
    [ComponentCategory(new[] { "TMBSAppDriver" })]
    public class SolvinorDesktopDriver : IAppDriver, IMessageTargetDispatcherProvider, IPostMessageReturn, IDisposable
    {
        #region Private instance and global variables

        /// <summary>
        /// The solvinor mutex, needed to create BG tasks
        /// </summary>
        private static Mutex _tsMutex;

        private static Mutex _fgMutex;

        private const string OPEN_DATA_FOLDER_TITLE = "Open Company";
        private const string SELECT_DATA_FOLDER_TITLE = "Select Company";
        private const string APPLICATION_ADMINISTRATOR_ROLE_NAME = "Application Administrator";

        // MainMenu, ToolBar and MDI Control related constants
        private const string TSID_FILE_NEW_DESKTOP = "1010";
        private const string TSID_FILE_OPEN_DESKTOP = "1020";
        private const string TSID_FILE_SAVE_DESKTOP = "1030";
        private const string TSID_FILE_SAVE_DESKTOP_AS = "1040";
        private const string TSID_DESKTOP_MANAGE_FAVORITES = "1060";
        private const string TSID_DESKTOP_CRYSTAL_REPORTS = "1070";
        private const string TSID_DESKTOP_SETTINGS = "7010";

        private const string TSID_FILE_NEW_FOLDER = "1100";
        private const string TSID_FILE_OPEN_FOLDER = "1110";

        /// <summary>
        /// The results of calling Interlocked.Increment on this object
        /// </summary>
        private volatile int _disposeCount;

        private readonly string _id = "D9A88BB0-5A36-4246-959A-0D6E5493EA2E";

        // Cached UI status information
        private bool desktopSettingsAllowed;
        private bool securityAdminAllowed;
        private bool systemAdministratorAllowed;
        private bool licenseAdminAllowed;
        private bool newConfigAllowed;
        private bool openConfigAllowed;
        private bool userPrefersDisabled;
        private bool openAllowed;
        private bool newAllowed;
        private bool newDesktopAllowed;
        private bool openDesktopAllowed;
        private bool saveConfigAllowed;
        private bool saveConfigAsAllowed;
        private bool manageFavoritesAllowed;
        private bool crystalReportsFromContentPaneAllowed;

        /// <summary>
        ///     This is a hack to get around the FlashPlayer install causing Solvinor to exit.  When
        ///     Adobe installs an update to the workstation, Solvinor sees the update and runs this
        ///     install program.  The sequence starts by the FlashPlayer installer calling OpenMutex to
        ///     see if the named Mutex exists.  If the Mutex already exists, the install assumes that
        ///     the client is already running and does not try to install the FlashPlayer plug-in.  So
        ///     if the named Mutex does not exist, the install prompts the user to exit out of all
        ///     Solvinor processes before continuing.  At that point, the user is prompted to close all
        ///     Solvinor processes and the installer creates the named Mutex.  Solvinor is expected
        ///     to open the Mutex, but never close it.  Upon reboot, the user would not be prompted, but
        ///     because Solvinor never closed the connection to the Mutex (Firefox never reports it), the
        ///     FlashPlayer install can continue.  The fix is to hold onto an instance object in this class (which
        ///     was chosen because clsDriver is never unloaded until Solvinor is closed).
        /// </summary>
        private object COMObjectHackToPreventUnloadByFlashPlayerInstall = null;

        private IAppShell _appshell;

        private CustomDescriptionUtility _customDescriptionUtility;

        private IMessageBoard _EPriseMessageBoard;

        private IMessageTargetDispatcher _messageTargetDispatcher;
        private IMessageTargetDispatcher _globalMessageTargetDispatcher;

        /// <summary>
        /// Ensures that the desktop is actually loaded before custom driver tasks are active.
        /// This implementation sets it to true at the end of the load method.
        /// </summary>
        private bool _isInitialized;

        private IProductManifest productManifest;

        #endregion

        /// <summary>
        /// Registers the shared folder as a supplementary assembly resolve directory.
        /// </summary>
        static SolvinorDesktopDriver() {
            // bestRegistration.dll is in the Shared directory.
            LibraryManager.AddSupplementaryResolveDirectory(Paths.SharedFolder);
        }

        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="SolvinorDesktopDriver"/> class using the Unity container.
        /// </summary>
        /// <param name="container"></param>
        public SolvinorDesktopDriver(UnityContainer container) {
            if (container == null) {
                throw new ArgumentNullException(nameof(container));
            }

            this.productManifest = container.Resolve<IProductManifest>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SolvinorDesktopDriver"/> class using Dependency Injection.
        /// </summary>
        /// <param name="productManifest">Implementation of <see cref="IProductManifest"/></param>
        protected SolvinorDesktopDriver(IProductManifest productManifest) {
            ValidateParameter.IsNotNull(productManifest, nameof(productManifest));
            this.productManifest = productManifest;
        }

        #endregion

        #region IMessageTargetDispatcherProvider Members

        public IMessageTargetDispatcher MessageTargetDispatcher {
            get {
                return _messageTargetDispatcher;
            }
        }

        #endregion

        #region Properties

        #region IPostMessageReturn Members

        public string MessageResponse {
            set {
                var mr = new MessageResponseCollection(value);
                mr.ThrowExceptionIfErrorExists();
            }
        }

        #endregion

        #region IAppDriver Members

        public string ID {
            get {
                return _id;
            }
        }

        public string Name {
            get {
                return "Solvinor Desktop Driver";
            }
        }

        public bool DesktopSettingsAllowed {
            get {
                return desktopSettingsAllowed;
            }
        }

        public bool SecurityAdminAllowed {
            get {
                return securityAdminAllowed;
            }
        }

        public bool SystemAdministratorAllowed {
            get {
                return systemAdministratorAllowed;
            }
        }

        public bool LicenseAdminAllowed {
            get {
                return licenseAdminAllowed;
            }
        }

        public bool NewConfigAllowed {
            get {
                return newConfigAllowed;
            }
        }

        public bool OpenConfigAllowed {
            get {
                return openConfigAllowed;
            }
        }

        public bool SaveConfigAllowed {
            get {
                return saveConfigAllowed;
            }
        }

        public bool SaveConfigAsAllowed {
            get {
                return saveConfigAsAllowed;
            }
        }

        public bool ManageFavoritesAllowed {
            get {
                return manageFavoritesAllowed;
            }
        }

        public bool NewCompanyFolderAllowed {
            get {
                return newAllowed;
            }
        }

        public bool OpenCompanyFolderAllowed {
            get {
                return openAllowed;
            }
        }

        public bool CrystalReportsFromContentPaneAllowed {
            get {
                return crystalReportsFromContentPaneAllowed;
            }
        }

        /// <summary>
        /// "Display Windows shortcuts for Solvinor tasks and reports" must be on to alter the
        /// desktop.  The user must be able to turn off some options, like the Favorites Provider,
        /// data folder quick selection or the End User Reporting pane on the Favorites desktop.
        /// This call tells us why those items are disabled.
        /// </summary>
        public bool UserPrefersDisabled {
            get {
                return userPrefersDisabled;
            }
        }
        #endregion

        /// <summary>
        /// The enterprise message board, created on first use.
        /// </summary>
        private IMessageBoard EPriseMessageBoard {
            get {
                if (_EPriseMessageBoard == null) {
                    _EPriseMessageBoard = new EnterpriseMessageBoard();
                }
                return _EPriseMessageBoard;
            }
        }
        #endregion

        #region Methods

        #region IAppDriver Members

        /// <summary>
        ///     IAppDriver Implementation. Instantiates the Desktop and sets its Menu, ToolBar and TaskPane DataSources.
        /// </summary>
        /// <returns>Boolean indicating if all initialization was successful. False returned aborts shell load.</returns>
        public bool Initialize(IAppShell appshell) {
            ArgumentValidator.ValidateNonNullReference(appshell, "appshell", GetType().Name);
            _appshell = appshell;
            var load_successful = true;
            try {
                _customDescriptionUtility = new CustomDescriptionUtility(_appshell);

                // The order matters. The culture is set before anything formats text, and the
                // version, server, app-data and SSV checks run before any message handlers,
                // background tasks or logon. Security must come before SelectDataFolder, because
                // SetShellFolder reads the UserID and Password that GetSecurityCredentials stores.
                ShowStatus(Strings.InitializingCulture);
                InitializeCulture();

                ShowStatus(Strings.VerifyingInstalledVersion);
                CheckVersion();

                ShowStatus(Strings.ValidatingServerAccess);
                ValidateServerAccess();

                ShowStatus(Strings.ValidatingApplicationDataFolderAccess);
                ValidateAppDataFolderAccess();

                ShowStatus(Strings.RunningSystemVerification);
                RunSSV();

                ShowStatus(Strings.InitializingMessageHandlers);
                InitializeMessageHandlers();

                ShowStatus(Strings.EnablingBackgroundTasks);
                EnableBackgroundTasks();

                ShowStatus(Strings.InitializingSecurity);
                GetSecurityCredentials();
                SecureMainMenuAndToolBar();

                ShowStatus(Strings.InitializingDataFolder);
                SelectDataFolder();

                if (DesktopServicesManager.IsUseTaskInformationFileEnabled) {
                    StartPeriodicCompanyInfoServices();
                }

                // Clear Status
                ShowStatus(string.Empty);

                // Add the driver ID to the application shell's global data store.
                // This is used by our Desktop (a shell driver) to retrieve Solvinor's main task provider.
                _appshell.GlobalDataStore.AddData(string.Format(CultureInfo.InvariantCulture, "{0}SolvinorDriver", _appshell.ID), string.Empty);

                try {
                    // Failures here are swallowed on purpose so the workaround can never block
                    // startup. The created object is kept in a field until Close releases it.
                    var objFact = (Factory)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("2E3C38EB-33A5-48E0-A8B9-AD1074859510")));
                    objFact.DeveloperID = "807568A0-5E88-4bfe-B856-C0240513767A";
                    COMObjectHackToPreventUnloadByFlashPlayerInstall = objFact.CreateObject("tsGoldSecurityManager.SecurityManager");
                } catch (Exception) {
                    // Ignore any errors...more information in the comments above for property
                    //    COMObjectHackToPreventUnloadByFlashPlayerInstall
                }
            } catch (LoadCanceledException) {
                // Returning false aborts the shell load. The user may already be logged in by this
                // point, so the security manager is logged out first.
                load_successful = false;
                DefaultSecurityManager.Logout();
            } catch (Exception) {
                EventLogger.WriteMessage(GetType().Name, "Sage Desktop Extensions can not be loaded.", MessageType.Error);
                // A general failure is logged but still reported as a successful load, so the
                // shell keeps running without these extensions. Only LoadCanceledException aborts
                // the shell load.
                load_successful = true;
            }  finally {
                // Set to indicate that the desktop is loaded completely
                _isInitialized = true;
            }

            return load_successful;
        }

        public bool CanClose() {
            return _isInitialized;
        }

        /// <summary>
        ///     IAppDriver implementation. Cleans up En Masse messages and menu options.
        /// </summary>
        public void Close() {
            COMObjectHackToPreventUnloadByFlashPlayerInstall = null;
            UnRegisterMessageHandlers();

            // Close the Solvinor Security Manager
            DefaultSecurityManager.Logout();
        }

        public bool NewDataFolderHandler() {
            IMessageTypeDescriptor mtd = new MessageTypeDescriptor(EnterpriseMessageIds.CREATE_DATAFOLDER_DLG);
            var mr = new EnterpriseMessageResponse(EPriseMessageBoard.SendMessage(mtd.Xml, _appshell.WindowHandle));
            mr.ThrowExceptionIfErrorExists();
            if (mr.Result == DialogResult.OK) {
                SetShellFolder(Sage.Xml.XmlStringEscape.UnEscape(mr.ReturnValue));
                InvokeCustomTasks();
                return true;
            }

            // New Folder operation was cancelled. Retain current folder.
            return false;
        }

        public bool OpenDataFolderHandler() {
            try {
                if (UserSelectsDataFolder(OPEN_DATA_FOLDER_TITLE)) {
                    InvokeCustomTasks();
                    return true;
                }
            } catch (Exception exc) {
                var failureMessage = String.Format(CultureInfo.InvariantCulture, "An error occurred selecting a new Solvinor Data Folder. Details: {0}", exc.Message);
                EventLogger.WriteMessage(GetType().Name, failureMessage, MessageType.Error);
                MessageBox.Show(failureMessage, (string)_appshell.ApplicationInfo.GetPropertyValue("Name"), MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
            return false;
        }

        /// <summary>
        ///     Standard Dispose pattern.
        /// </summary>
        public void Dispose() {
            // Throw out all subsequent calls to this object
            if (Interlocked.Increment(ref _disposeCount) != 1) {
                return;
            }
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        ///     Core Services provides a way to render the tsVersion as Wxx (Major), Wxx.x (Minor), Wxx.x.x (Build);
        ///     but we want to overload it to return the CD version.
        /// </summary>
        /// <returns>Version in the form of "W##.#.#" where ## is suite and #.# combined are the CD Version.</returns>
        internal string RetrieveCDVersion() {
            try {
                // This looks for the "Solvinor Office" suite matching the manifest's current
                // version. SingleOrDefault below throws when a product name appears twice; the
                // empty catch then falls back to the assembly version.
                Suite suite = productManifest.Suites.Cast<Suite>().FirstOrDefault(s => s.Name == "Solvinor Office" && s.Version == productManifest.CurrentVersion);
                if (suite != null) {
                    // use "DT" if we can, but fall back to "TN" or "AB" if we can't find DT
                    Product product = suite.Products.Cast<Product>().SingleOrDefault(p => p.ProductName == "DT");
                    if (product == null) {
                        product = suite.Products.Cast<Product>().SingleOrDefault(p => p.ProductName == "TN");
                    }
                    if (product == null) {
                        product = suite.Products.Cast<Product>().SingleOrDefault(p => p.ProductName == "AB");
                    }
                    if (product != null) {
                        return product.Version;
                    }
                }
            } catch {
            }
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", version.Major, version.Minor, version.Build);
        }

        /// <summary>
        ///     Clean up any resources being used. Virtual to allow subclasses to override.
        /// </summary>
        protected virtual void Dispose(bool bDisposing) {
            if (bDisposing) {
                if (_messageTargetDispatcher != null) {
                    ((IDisposable)_messageTargetDispatcher).Dispose();
                }
                if (_globalMessageTargetDispatcher != null) {
                    ((IDisposable)_globalMessageTargetDispatcher).Dispose();
                }
            }
        }

        // A static shared with the background thread. OnDataFolderInfoChanged sets it to null so
        // the loop can rebuild it for the new folder.
        private static CompanyInfoServices CompanyInfoServices { get; set; }

        private static CompanyInfoServices CreateCompanyInfoServicesInstance() {
            // A session is initialized from the current session before construction, and the using
            // block disposes it once the instance is created.
            using (var sessionService = new CRESessionService(new NullStatusPresenter())) {
                sessionService.InitializeFromCurrentSession();
                return new CompanyInfoServices();
            }
        }

        private void StartPeriodicCompanyInfoServices() {
            // This is a foreground thread, so it can keep the process alive until
            // appshell.IsClosing becomes true. The loop checks that flag about once a second.
            var task = new Thread(() => PeriodicallyPerformCompanyInfoServices(_appshell));
            task.Start();
        }

        private static void UpdateTaskInformation(IAppShell appshell) {
            using (var sessionService = new CRESessionService(new NullStatusPresenter())) {
                // This lazily creates the shared global instance on the first pass. Later passes
                // reuse it, even though it was built with a session that was disposed at the end
                // of that first pass.
                if (TaskInformationService.GlobalInstance == null) {
                    TaskInformationService.GlobalInstance = new TaskInformationService(sessionService, appshell);
                }

                TaskInformationService.GlobalInstance.UpdateTaskInformation();
            }
        }

        private static void PeriodicallyPerformCompanyInfoServices(IAppShell appshell) {
            // Turn off this code's trace messages.
            Assertions.AreAssertionsEnabledForThisThread = false;
            EventLogger.IsLoggingEnabledForThisThread = false;

            // The interval is read once, so changes made after startup are not picked up. If it is
            // zero or less, the inner loop is skipped and updates run back to back.
            var updateInterval = DesktopServicesManager.UpdateTaskInformationFileIntervalInMinutes;
            while (!appshell.IsClosing) {
                // A pass that fails, for example with no usable company session, is dropped; the
                // next pass runs after the interval, so the thread never ends the desktop.
                try {
                    if (CompanyInfoServices == null) {
                        CompanyInfoServices = CreateCompanyInfoServicesInstance();
                    }

                    UpdateTaskInformation(appshell);
                } catch (Exception) {
                }

                // The wait is done in 1-second sleeps so that closing is noticed within about a
                // second. For example, an interval of 5 gives 300 iterations, or about 5 minutes.
                for (var i = 0; !appshell.IsClosing && i < 60 * updateInterval; /* empty increment */) {
                    Thread.Sleep(1000);
                    i += 1;
                }
            }
        }

        /// <summary>
        /// Display status text
        /// </summary>
        private void ShowStatus(string text) {
            ((DesktopServicesManager)_appshell).StatusPresenter.ShowStatus(text);
        }

        /// <summary>
        ///     Fix for WLA2-7881. Ask Solvinor's version checker if this workstation is allowed
        ///     to run against this version of the database.
        /// </summary>
        private void CheckVersion() {
            var load_successful = true;
            try {
                // If the checker cannot be created or a COM error occurs, the problem is only
                // logged and load continues. Only an explicit "not compatible" answer cancels
                // startup.
                var accVersCheck = (Interop.tsVersionChecker.VersionChecker)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("8F8307CB-7C38-40C0-BA5C-BFD799DE264D")));
                if (accVersCheck != null) {

                    // Get the application version from the screen
                    var scrReader = new ScreenReader(Path.Combine(Paths.Accounting.ScreenFolder, "ts.scr"));
                    var appVersion = scrReader.ApplVersion;

                    // Pass a hardcoded "Desktop" as the appName since there is not a provision for a version string.
                    load_successful = accVersCheck.IsClientCompatible("Desktop", Paths.AccountingPaths.WorkstationFolder, appVersion);
                } else {
                    EventLogger.WriteMessage(GetType().Name, "Could not create version checking component.", MessageType.Error);
                }
            } catch (COMException ce) {
                string strMsg = string.Format(CultureInfo.InvariantCulture, "An error occurred while checking client version. Details: {0}", ce.Message);
                EventLogger.WriteMessage(GetType().Name, strMsg, MessageType.Error);
            } catch (Exception exc) {
                string strMsg = string.Format(CultureInfo.InvariantCulture, "An general error occurred while checking client version. Details: {0}", exc.Message);
                EventLogger.WriteMessage(GetType().Name, strMsg, MessageType.Error);
            }

            if (!load_successful) {
                throw new LoadCanceledException();
            }
        }

        /// <summary>
        ///     Retrieves and secures the security password for the active user and sets the credential into the Global Data Store.
        /// </summary>
        private void GetSecurityCredentials() {
            try {
                DefaultSecurityManager.Initialize(_appshell);                                   // instantiate and initialize the security manager

                // If we have a compatible Security version then logon
                if (SecurityServices.SecurityIsCompatible()) {
                    // This must be set before Logon is called.
                    LogonHelper.useEnforceSecurityDirect = true;
                    // If the user cancels the logon, it becomes LoadCanceledException. Any other
                    // failure is also wrapped as a cancel, so every path out of here stops the
                    // load.
                    if (LogonHelper.Logon(_appshell as Control)) {
                            var userID = SecurityServices.CurrentUserIdentifier();
                            var userPassword = SecurityServices.CurrentUserAuthenticationToken();
                            SetSecurityCredentials(userID, userPassword);

                    } else {
                        throw new LoadCanceledException(Strings.SecurityLogonCanceled);
                    }
                }
                else {
                    MessageBox.Show(Strings.IncompatibleSecurity, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    throw new LoadCanceledException(Strings.IncompatibleSecurity);
                }
            } catch (LoadCanceledException lce) {
                InfoTrace.WriteLine(this, lce.Message);
                // This is rethrown unchanged so it is not wrapped again by the general catch
                // below.
                throw;
            } catch (Exception exc) {
                var failureMessage = String.Format(CultureInfo.InvariantCulture, "An error occurred retrieving Solvinor security credentials. Details: {0}", exc.Message);
                ErrorTrace.WriteLine(this, failureMessage);

                throw new LoadCanceledException(failureMessage, exc);
            }
        }

        // This returns null unless a process-scoped session exists and holds a "SystemConnection"
        // object. Callers pass the result to CompanySecurityRole as it is.
        private ISession GetSystemSession() {
            ISession session = null;
            using (var w = new WorkingSet()) {
                if (w.Contains(Constants.Session, WorkingSetScope.ThisProcess)) {
                    session = w.GetValue(Constants.Session, WorkingSetScope.ThisProcess) as ISession;
                }
            }

            // A session without a system connection is treated the same as having no session.
            if (session != null && session.GetObject("SystemConnection") != null) {
                return session;
            }

            return null;
        }

        /// <summary>
        ///     Sets the security credentials into the Global Data Store.
        /// </summary>
        private void SetSecurityCredentials(String userName, String password) {
            UpdateGlobalDataStore("UserID", userName);
            UpdateGlobalDataStore("Password", password);
        }

        /// <summary>
        ///     Queries Solvinor's security to determine whether the current user can access the Menu,
        ///     ToolBar and MDI Container controls. Removes any that fail security, then hands off to
        ///     the Window Manager's Desktop to secure and begin display of all remaining controls.
        ///     Also secures the Global Data Store's Menus and ToolBars collections.
        /// </summary>
        private void SecureMainMenuAndToolBar() {
            desktopSettingsAllowed = DefaultSecurityManager.IsAccessAllowed("DS", TSID_DESKTOP_SETTINGS);
            securityAdminAllowed = SecurityAdminHelper.AccessAllowed();
            // Both administrator flags use the same rule. They are always false on a machine that
            // is only an accounting client, whatever the user's role.
            systemAdministratorAllowed = !InstallUtilities.IsLocalMachineAccountingClient()
                                         && SecurityServices.CurrentUserIsRoleMember(APPLICATION_ADMINISTRATOR_ROLE_NAME);
            licenseAdminAllowed = !InstallUtilities.IsLocalMachineAccountingClient() && SecurityServices.CurrentUserIsRoleMember(APPLICATION_ADMINISTRATOR_ROLE_NAME);
            newConfigAllowed = DefaultSecurityManager.IsAccessAllowed("DS", TSID_FILE_NEW_DESKTOP);
            openConfigAllowed = DefaultSecurityManager.IsAccessAllowed("DS", TSID_FILE_OPEN_DESKTOP);
            saveConfigAllowed = DefaultSecurityManager.IsAccessAllowed("DS", TSID_FILE_SAVE_DESKTOP);
            saveConfigAsAllowed = DefaultSecurityManager.IsAccessAllowed("DS", TSID_FILE_SAVE_DESKTOP_AS);
            manageFavoritesAllowed = DefaultSecurityManager.IsAccessAllowed("DS", TSID_DESKTOP_MANAGE_FAVORITES);
            crystalReportsFromContentPaneAllowed = DefaultSecurityManager.IsAccessAllowed("DS", TSID_DESKTOP_CRYSTAL_REPORTS);
            openAllowed = DefaultSecurityManager.IsAccessAllowed("TS", TSID_FILE_OPEN_FOLDER);
            newAllowed = DefaultSecurityManager.IsAccessAllowed("TS", TSID_FILE_NEW_FOLDER);
            userPrefersDisabled = DefaultSecurityManager.UserPrefersDisabled();
        }

        /// <summary>
        /// This function is a workaround for SQL-89823. The problem is that bootstrap is
        /// setting tsCreate to the current directory, without verifying that the current
        /// directory is the data folder. The user has not had a chance to review
        /// the current directory because the MRU folder is always the active folder on startup.
        /// So when the user opens the first company to their desktop in SQL, we will report
        /// this current directory as a valid company, leading them to believe they have
        /// opened a company, when they actually have not. In fact the current directory may not
        /// even be a valid data folder.
        /// </summary>
        private void SelectDataFolder() {
            // The startup folder is used only when the message board reports it valid. Otherwise
            // the last folder is used, but only when the "use last" setting is on, that folder is
            // not empty, and the user can access its company. If none of that holds, the user is
            // prompted. Every failure becomes a LoadCanceledException.
            try {
                SecurityAdminHelper.AccessAllowed();
                var dataFolderPath = GetStartinFolder();
                //Bug 156606. send a message with asking whether the folder is a valid one.
                // asked message response provides System.Boolean with result.
                var msgNamed = new XmlAsNamedProperties();
                msgNamed.SetPropertyValue("Folder", dataFolderPath);
                var msg = MTDXmlProps.MakeMessage(EnterpriseMessageIds.DATAFOLDER_ISVALID, msgNamed);
                var reply = new EnterpriseMessageResponse(EPriseMessageBoard.SendMessage(msg, null));
                reply.ThrowExceptionIfErrorExists();
                // Any reply other than "true", in any letter case, counts as invalid.
                var dataFolderValid = string.Compare(reply.ReturnValue, "true", StringComparison.OrdinalIgnoreCase) == 0;
                if (dataFolderValid) {
                    SetShellFolder(dataFolderPath);
                } else {
                    // 2nd reply is System.Boolean with Result
                    var usePersistedMRU = new MessageTypeDescriptor(EnterpriseMessageIds.DATAFOLDER_USELAST);
                    var useLastReply = new EnterpriseMessageResponse(EPriseMessageBoard.SendMessage(usePersistedMRU.Xml, null));
                    useLastReply.ThrowExceptionIfErrorExists();
                    var useLastSetting = string.Compare(useLastReply.ReturnValue, "true", StringComparison.OrdinalIgnoreCase) == 0;

                    var getLastFolder = new MessageTypeDescriptor(EnterpriseMessageIds.DATAFOLDER_GETLAST);
                    // 3rd reply is System.String with ReturnValue
                    var lastFolderReply = new EnterpriseMessageResponse(EPriseMessageBoard.SendMessage(getLastFolder.Xml, null));
                    lastFolderReply.ThrowExceptionIfErrorExists();
                    var persistedDataFolder = Sage.Xml.XmlStringEscape.UnEscape(lastFolderReply.ReturnValue);

                    var companyRole = new CompanySecurityRole(GetSystemSession());

                    var df = new DataFolderClass();
                    if (useLastSetting
                        && !string.IsNullOrEmpty(persistedDataFolder)
                        && companyRole.CurrentUserCanAccessCompany(df.GetCompanyName(persistedDataFolder), persistedDataFolder)) {
                        SetShellFolder(persistedDataFolder);
                    } else if (!UserSelectsDataFolder(SELECT_DATA_FOLDER_TITLE)) {
                        // This marker text is matched in the catch below so that a user cancel
                        // skips the error dialog. The two strings must stay identical.
                        throw new Exception("Open folder canceled");
                    }
                }
            } catch (Exception exc) {
                if (exc.Message != "Open folder canceled") {
                    var failureMessage = string.Format(CultureInfo.InvariantCulture, "An error occurred selecting a Data Folder. Details: {0}", exc.Message);
                    EventLogger.WriteMessage("Desktop Driver", failureMessage, MessageType.Error);
                    MessageBox.Show(failureMessage, @"Solvinor Office Desktop", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Every exception, including a cancel, is turned into LoadCanceledException, which
                // makes Initialize return false.
                throw new LoadCanceledException(exc.Message);
            }
        }

        /// <summary>
        /// Called when the driver detects a new data folder selection.
        /// Hands to the window manager to set the new folder name into
        /// window titles, communicates it to all assigned components,
        /// updates the investigators and restarts background tasks.
        /// </summary>
        private void SetShellFolder(string folder) {
            // set last folder first, in case we're killing Shell User Interface
            var persistedDataFolder = new XmlAsNamedProperties();
            persistedDataFolder.SetPropertyValue("Folder", folder);
            var lastFolderMessage = MTDXmlProps.MakeMessage(EnterpriseMessageIds.DATAFOLDER_SETLAST, persistedDataFolder);
            var reply = new EnterpriseMessageResponse(EPriseMessageBoard.SendMessage(lastFolderMessage, null));
            reply.ThrowExceptionIfErrorExists();

            // set path into Global Data Store for use by other components
            UpdateGlobalDataStore("DataFolder", folder);

            // set the current connection information in the connection service.
            UpdateCurrentConnectionInfo(folder);

            // Listeners are notified only after the connection info points at the new folder.
            SendMessage(tsAppShellMessages.RELOAD_CATALOG, null);
            SendMessage("DATA_FOLDER_CHANGED", null);
            SendMessage(tsAppShellMessages.REFRESH_WINDOW_TITLE, null);
        }

        private void SendMessage(string messageID, object attachment) {
            var msg = new MessageTypeDescriptor(messageID);
            var messageResponses = new MessageResponseCollection(_appshell.LocalMessageBoard.SendMessage(msg.Xml, attachment));
            // Errors returned by handlers are logged but not thrown, so one failing listener does
            // not stop the others.
            if (messageResponses.ErrorCount > 0) {
                foreach (ErrorResponse er in messageResponses.Errors) {
                    var message = string.Format(CultureInfo.InvariantCulture, "An error occurred sending a message. Details: {0}", er.Message);
                    EventLogger.WriteMessage(GetType().Name, message, MessageType.Error);
                }
            }

        }

        private void PostMessage(string messageID, object attachment) {
            var msg = new MessageTypeDescriptor(messageID);
            // Replies come back through the MessageResponse setter on this class, which throws if
            // any response is an error.
            _appshell.LocalMessageBoard.PostMessage(msg.Xml, attachment, this);
        }

        private void InitializeMessageHandlers() {
            try {
                // Local messages
                _messageTargetDispatcher = new MessageTargetDispatcher(_appshell.LocalMessageBoard);
                // The last argument is a method name looked up at run time. Renaming
                // OnAppLoadComplete, GetAboutBoxData or the handlers below breaks these
                // registrations without a compile error.
                _messageTargetDispatcher.RegisterMessageTargetDelegate(
                    tsAppShellMessages.APP_LOAD_COMPLETE,
                    this,
                    "OnAppLoadComplete");

                _messageTargetDispatcher.RegisterMessageTargetDelegate(
                    "GetAboutBoxData",
                    this,
                    "GetAboutBoxData");

                // Global messages
                _globalMessageTargetDispatcher = new MessageTargetDispatcher(_appshell.BroadcastMessageBoard);
                _globalMessageTargetDispatcher.RegisterMessageTargetDelegate(
                    "CustomDescriptions.Changed",
                    this,
                    "OnChangeCustomDescriptions");
                _globalMessageTargetDispatcher.RegisterMessageTargetDelegate(
                    "Security.Login",
                    this,
                    "OnSecurityLoginNeeded");
                _globalMessageTargetDispatcher.RegisterMessageTargetDelegate(
                    "System.DataFolderInfoChanged",
                    this,
                    "OnDataFolderInfoChanged");
            } catch (Exception exc) {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "An error occurred initializing Solvinor message handlers. Details: {0}", exc.Message),
                    exc);
            }
        }

        /// <summary>
        /// Removes the Enterprise Message Board event handlers.
        /// </summary>
        private void UnRegisterMessageHandlers() {
            if (_messageTargetDispatcher != null) {
                _messageTargetDispatcher.UnRegisterAll();
            }

            if (_globalMessageTargetDispatcher != null) {
                _globalMessageTargetDispatcher.UnRegisterAll();
            }
        }

        // Solvinor Background tasks have to be started and stopped by the main shell driver...
        private void EnableBackgroundTasks() {
            // start background tasks so the user can launch services
            try {
                // create a mutex with systemwide scope so we know if we have tsTasks running
                bool tasks_not_running;
                // The mutex is created already owned; the out flag is true only when no other
                // process holds this systemwide name, so tsTasks.exe is launched just by the first
                // instance. The handle is kept in a static field so the name stays alive for the
                // life of the process.
                _tsMutex = new Mutex(true, "SOLVINOR.SEM", out tasks_not_running);

                if (tasks_not_running) {
                    const string TS_TASKS_EXE = "tsTasks.exe";
                    var si = new ProcessStartInfo(Paths.ResolveUrl(string.Format(CultureInfo.InvariantCulture, @"tsPath://Accounting.Workstation/{0}", TS_TASKS_EXE)));
                    Process.Start(si).Dispose();
                }
                
                // Held for the life of the process so other processes can see that a foreground
                // instance is running; the handle is never released here.
                _fgMutex = new Mutex(true,"SOLVINOR_FOREGROUND.SEM");
            } catch (Exception exc) {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, "An error occurred initializing Solvinor background tasks. Details: {0}", exc.Message), exc);
            }
        }

        /// <summary>
        /// This is usually invoked when data in an investigator is accessed
        /// but security has not been returned to the user interface.
        /// </summary>
        private void OnSecurityLoginNeeded(String xmlTypeDescriptor, object argument) {
            Trace.WriteLine("*** OnSecurityLoginNeeded called:");

            // get UID and Password from xmlTypeDescriptor
            IMessageTypeDescriptorReader typeDescriptorReader = new MessageTypeDescriptorReader(xmlTypeDescriptor);
            var securityRootPath = typeDescriptorReader.Select("//Security");
            // If there is no Security node, this falls through to the null check below, which
            // throws.
            if (securityRootPath.MoveNext()) {
                var UID = securityRootPath.GetAttribute("UID");
                var Password = securityRootPath.GetAttribute("Password");
                ArgumentValidator.ValidateNonEmptyString(UID, "UID", "Desktop");
                ArgumentValidator.ValidateNonEmptyString(Password, "Password", "Desktop");

                // The store gets the raw UID and Password, while the login call gets the encoded
                // forms.
                if (DefaultSecurityManager.Login(StringEncoder.EncodeKey(UID), StringEncoder.EncodeKey(Password))) {
                    // Returned security credentials are always up to date. Use them.
                    SetSecurityCredentials(UID, Password);
                    return;
                } else {
                    var errMsg = @"An error occurred while trying to log user into the system.";
                    EventLogger.WriteMessage("Desktop", errMsg, MessageType.Error);
                    throw new Exception(errMsg);
                }
            }
            ArgumentValidator.ValidateNonNullReference(null, "Security Xml node not found", "Desktop");
        }

        /// <summary>
        /// Reset the custom descriptions used for custom fields and reports whether custom fields
        /// or setNames has been customized by the user.  Currently those customizations are saved
        /// in a database that is in a data folder.  In a multi-user environment, users can switch
        /// data folders and then possibly open a report that has customized setNames.
        /// </summary>
        private void OnChangeCustomDescriptions(String xmlTypeDescriptor, object argument) {
            SendMessage(tsAppShellMessages.RELOAD_CATALOG, null);
        }

        private void OnDataFolderInfoChanged(String xmlTypeDescriptor, object argument) {
            SendMessage(tsAppShellMessages.REFRESH_WINDOW_TITLE, null);

            // The cached CompanyInfoServices instance object is instantiated by
            //   PeriodicallyPerformCompanyInfoServices() which is run in a different thread (which
            //   started at application load).  Here we just release the instance so
            //   PeriodicallyPerformCompanyInfoServices() can instantiate an instance of the correct
            //   type (e.g. CompanyConductorServices).
            CompanyInfoServices = null;
        }

        private delegate void ResetCustomDescriptionsHandler();
        private void ResetCustomDescriptions() {
            _customDescriptionUtility.ResetDataConnection();
        }

        /// <summary>
        /// Sets the culture to Solvinor's defaults.
        /// </summary>
        private void InitializeCulture() {
            var country = string.Empty;
            try {
                var countryFileName = Paths.Accounting.MiscellaneousFolderItem("Country.txt");
                if (File.Exists(countryFileName)) {
                    // Only the first line is read, and it is matched exactly, including letter
                    // case. A missing file, a read failure or any other value falls back to en-US.
                    using (var sr = new StreamReader(new FileStream(countryFileName, FileMode.Open, FileAccess.Read, FileShare.Read))) {
                        country = sr.ReadLine();
                    }
                }
            } catch (Exception exc) {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Failed to read culture from Country.txt: {0}", exc.Message));
            }

            string cultureName;
            switch (country) {
                case "Canada":
                    cultureName = "en-CA";
                    break;
                case "Australia":
                    cultureName = "en-AU";
                    break;
                default:
                    cultureName = "en-US";
                    break;
            }

            // This affects the UI thread, so all later formatting during load uses the chosen
            // regional format.
            Application.CurrentCulture = CultureInfo.CreateSpecificCulture(cultureName);
        }

        /// <summary>
        ///     Run SSV. If SSV could not validate the system, and if the failure was critical,
        ///     then exit.
        /// </summary>
        private void RunSSV() {
            if (!SSVAppStartupChecker.Exec()) {
                throw new LoadCanceledException("Sage System Verifier found an invalid system setup.");
            }
        }

        private void ValidateServerAccess() {
            if (!Directory.Exists(Paths.AccountingPaths.SystemFolder)) {
                throw new Exception("Solvinor applications are not configured properly.\nIf you use Solvinor Office over a network, check your network connections.\nIf you can connect to the network, or if you do not run Solvinor applications over a network,\nplease reinstall your Solvinor software.");
            }
        }

        /// <summary>
        /// By default on Windows 7, starting in Admin mode, and trying to read/write
        /// to this folder will virtualize the user's profile unless the user has omitted
        /// the following is in the application manifest (or similar).
        /// <requestedExecutionLevel level="asInvoker" uiAccess="false" />".  This is
        /// needed on Windows 7 and 8.
        /// </summary>
        private void ValidateAppDataFolderAccess() {
            if (PathUtils.PathCanPotentiallyBeVirtualized(Paths.Accounting.ApplicationDataFolder)) {
                string message = "Solvinor application data folder may be virtualized which can cause data corruption.  Make sure that you have permissions to the application data folder and that it has not been virtualized.";
                EventLogger.WriteMessage(GetType().Name, message, MessageType.Error);
                throw new Exception("Solvinor application data folder may be virtualized which can cause data corruption.\nMake sure that you have permissions to the application data folder and that it has not been virtualized.");
            }
        }

        /// <summary>
        /// Make sure that the startup folder is a valid dataFolder
        /// that the user has access to.  If not the first valid dataFolder to
        /// which the user has access is returned.
        /// </summary>
        /// <returns></returns>
        private string ValidateStartinPath() {
            var startinPath = Directory.GetCurrentDirectory();
            // The trailing backslash is added for the validity and role checks. GetCompanyName is
            // given the raw directory without it.
            if (!startinPath.EndsWith("\\", StringComparison.Ordinal)) {
                startinPath = Directory.GetCurrentDirectory() + @"\";
            }
            var companyName = string.Empty;
            var df = new DataFolderClass();
            // An invalid folder is returned unchanged. SelectDataFolder then rejects it through
            // the DATAFOLDER_ISVALID message.
            if (!df.ValidDataFolder(startinPath)) {
                return startinPath;
            }
            companyName = df.GetCompanyName(Directory.GetCurrentDirectory());
            var companyRole = new CompanySecurityRole(GetSystemSession());
            var currentUserCanAccessCompany = companyRole.CompanyRoleExists(companyName, startinPath) && companyRole.CurrentUserCanAccessCompany(companyName, startinPath);
            if (currentUserCanAccessCompany) {
                return startinPath;
            }
            MessageBox.Show(String.Format(CultureInfo.InvariantCulture, Strings.CompanySelectorDlgMsg, companyName), Strings.DesktopTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            // the reportIndexFilePath can be null - controlled in OpenFolder.
            var reportIndexFilePath = PathRegistrar.IsRegistered("CommonDesktopFolder") ? PathRegistrar.GetRegisteredPath("CommonDesktopFolder") : null;
            return reportIndexFilePath;
        }

        /// <summary>
        ///     In the case of a Quick Launch, the defaulting data folder may be invalid. If so,
        ///     we'll check to see if there was a command line argument -si=<path>
        ///     that should overwrite that selection.
        ///
        ///     NOTE: 'si' means StartInFolder.
        /// </summary>
        private string GetStartinFolder() {
            // A valid -si= argument overrides this result, even when the startup path is valid. If
            // several are given, the last existing path wins.
            var startinPath = ValidateStartinPath();
            foreach (var arg in _appshell.CommandLine) {
                if (CommandlineArgumentIsStartInFolder(arg)) {
                    //  Get the path from the argument
                    var startInPath = arg.Substring(4);

                    //  Make sure the path exists.  If it does, use the argument path
                    if (Directory.Exists(startInPath)) {
                        startinPath = startInPath;
                    }
                }
            }
            return startinPath;
        }

        private bool CommandlineArgumentIsStartInFolder(string argument) {
            // The length test rejects an empty value such as "-si=". The prefix match ignores
            // letter case.
            return argument.StartsWith("-si=", StringComparison.OrdinalIgnoreCase) && argument.Length > 4;
        }

        /// <summary>
        /// Fires after all other applications are loaded. The MDI form
        /// must be loaded before we launch any Crystal report browsers as
        /// Crystal will set the MDI parent to the next Window created.
        /// </summary>
        private void OnAppLoadComplete(String xmlTypeDescriptor, object argument) {
            InvokeCustomTasks();
        }

        private void InvokeCustomTasks() {
            // In setup mode, launch the setup task
            if (new DatabaseFolderSettings().SetupMode) {
                // This is a fixed provider and task ID for the setup task. It runs on load
                // completion and after every new or opened folder.
                SendActivateTaskFromProviderMessage("CommonProvider.acx", "632085B4-2F6C-4876-9B61-432E4160F898");
            }
        }

        private void SendActivateTaskFromProviderMessage(string provider, string taskId) {
            ArgumentValidator.ValidateNonEmptyString(provider, "provider", GetType().Name);
            ArgumentValidator.ValidateNonEmptyString(taskId, "taskId", GetType().Name);
            IMessageTypeDescriptor msg = new MessageTypeDescriptor(tsAppShellMessages.EXECUTE_TASK_FROM_PROVIDER);
            msg.ExtendedXml = string.Format(CultureInfo.InvariantCulture, "<TaskInfo Provider='{0}' TaskID='{1}' />", provider, taskId);
            _appshell.LocalMessageBoard.SendMessage(msg.Xml, null);
        }

        /// <summary>
        ///     Invokes the folder select dialog and, if the user confirms, makes the selected folder the shell's folder.
        /// </summary>
        private bool UserSelectsDataFolder(string dlgTitle) {
            var result = false;
            // messages for loading new folder
            var dialogParams = new XmlAsNamedProperties();
            dialogParams.SetPropertyValue(EnterpriseMessageBoard.DIALOG_TITLE, dlgTitle);
            var selectMessage = MTDXmlProps.MakeMessage(EnterpriseMessageIds.SELECT_DATAFOLDER_DLG, dialogParams);
            // The dialog is parented to the shell window. Any error reply throws before the result
            // is checked.
            var folderReply = new EnterpriseMessageResponse(EPriseMessageBoard.SendMessage(selectMessage, _appshell.WindowHandle));
            folderReply.ThrowExceptionIfErrorExists();
            if (folderReply.Result == DialogResult.OK) {
                SetShellFolder(Sage.Xml.XmlStringEscape.UnEscape(folderReply.ReturnValue));
                result = true;
            }

            return result;
        }

        // Keys are prefixed with the shell ID. This method adds the key or replaces its value, so
        // calling it again is fine.
        private void UpdateGlobalDataStore(string key, string key_val) {
            if (_appshell.GlobalDataStore.Contains(_appshell.ID + key)) {
                _appshell.GlobalDataStore.UpdateData(_appshell.ID + key, key_val);
            } else {
                _appshell.GlobalDataStore.AddData(_appshell.ID + key, key_val);
            }
        }

        private void UpdateCurrentConnectionInfo(string dataFolder) {
            var userID = RetrieveStringFromGlobalDataStore("UserID");
            var password = RetrieveStringFromGlobalDataStore("Password");

            CurrentConnectionInfo.SetAccountingInfo(new AccountingConnectionInfo(dataFolder, userID, password));
            CurrentConnectionInfo.SetSystemInfo(new SystemConnectionInfo(userID, password));

            var df = new DataFolderClass();
            string strDataFolderAlias;
            string strCompanyConnectionAlias;
            DataFolderType fType;
            df.GetDataFolderInformation(dataFolder, out strDataFolderAlias, out strCompanyConnectionAlias, out fType);

            // Bug 131390: Invoke PublishCompanyConnection to determine if this new data folder
            // requires a temporary or permanent connection and to make that connection so investigators
            // can open this data folder.
            var companyServices = new CompanyManagementService();
            // This must follow the data folder lookup, since it uses the alias that the lookup
            // returns.
            companyServices.PublishCompanyConnection(strDataFolderAlias, dataFolder, userID, password);
        }

        private string RetrieveStringFromGlobalDataStore(string key) {
            string val = null;
            if (_appshell.GlobalDataStore.Contains(_appshell.ID + key)) {
                val = (string)_appshell.GlobalDataStore.GetData(_appshell.ID + key);
            }
            return val;
        }

        private void GetAboutBoxData(string message, object attachment) {
            // Get ts.scr path setting
            var scrReader = new ScreenReader(Path.Combine(Paths.Accounting.ScreenFolder, "ts.scr"));
            var data = new TSApplicationData();
            var cdVersion = RetrieveCDVersion();
            data.ProductName = "Desktop";
            // For example, a version of "9.5.2" gives "9.5.2 (9.5.2 CD)".
            data.ProductVersion = string.Format(CultureInfo.InvariantCulture, @"{0} ({1} CD)", cdVersion, cdVersion);
            data.CDVersion = cdVersion;
            data.SuiteVersion = RetrieveAssemblyFileVersion();
            var copyrightYears = File.GetCreationTime(Assembly.GetEntryAssembly().Location);

            data.CopyrightYears = copyrightYears.Year.ToString(CultureInfo.CurrentCulture);
            data.CurrentDataFolder = CRESessionFactory.GetCRESession().CompanyDataFolder;

            data.UseDesktopBranding = true;

            data.ClientNumber = GetClientNumber();

            data.ActivationCode = scrReader.ActivationCode.ToString(CultureInfo.CurrentCulture);
            // The registration name is picked up from the registry entry of the installed
            // application version.
            var localMachine = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Solvinor\OfficeInstalls\Accounting");
            var currentVersion = string.Empty;

            if (localMachine != null) {
                currentVersion = PathUtils.Normalize(localMachine.GetValue("CurrentVersion", string.Empty) as string);
                localMachine.Close();
            }
            // If the first key or CurrentVersion is missing, this opens the parent Accounting key
            // instead. RegistrationName is then read from there.
            localMachine = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Solvinor\OfficeInstalls\Accounting\" + currentVersion);

            var regName = localMachine == null ? string.Empty : localMachine.GetValue("RegistrationName", string.Empty) as string;
            localMachine?.Close();
            // An empty name leaves the default value in place.
            if (!string.IsNullOrEmpty(regName)) {
                data.RegistrationName = regName;
            }

            data.UseCount = (int)scrReader.NumUses;
            data.LicenseRTFPath = Paths.Accounting.MiscellaneousFolderItem("license.rtf");

            // Data Folder Type:
            // This function is intended as work around for SQL-105868 where we
            // need to indicate if the data folder is a dataFolder or a merged
            // data folder so the Activity Security Configurator will know
            // whether or not to inserted "_1" char before the GUID in the
            // registry for the operator security settings.
            IMessageTypeDescriptor mtd = new MessageTypeDescriptor(EnterpriseMessageIds.DATAFOLDER_TYPE);
            var mr = new EnterpriseMessageResponse(EPriseMessageBoard.SendMessage(mtd.Xml, data.CurrentDataFolder));
            mr.ThrowExceptionIfErrorExists();
            data.DataFolderType = mr.ReturnValue;
            // This must run after CurrentDataFolder is sent in the DATAFOLDER_TYPE query, because
            // it appends display text to that same field.
            AppendCurrentDataFolderMode(data);

            data.SystemFolder = PathRegistrar.ResolveUrl(Paths.Accounting.SystemFolder);
            data.ApplicationDataFolder = PathRegistrar.ResolveUrl(Paths.Accounting.ApplicationDataFolder);
            data.SystemMode = Paths.Accounting.SystemMode.ToString();
            ((ReferenceReturnContainer)attachment).ReferenceValue = data;
        }

        private string RetrieveAssemblyFileVersion() {
            // with multiple custom attribute instances, I wanted to look up one specific one
            var myAttributes = (Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true));
            // Exactly one attribute is required. Zero or several give an empty string.
            return myAttributes.Length != 1 ? string.Empty : ((AssemblyFileVersionAttribute)myAttributes[0]).Version;
        }

        private string GetClientNumber() {
            var clientNumber = string.Empty;
            FileStream fs = null;
            try {
                var clientFileName = Paths.Accounting.MiscellaneousFolderItem("Client.txt");
                if (File.Exists(clientFileName)) {
                    fs = new FileStream(clientFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    // Only the first line is read. A missing file or a read error leaves an empty
                    // string.
                    clientNumber = new StreamReader(fs).ReadLine();
                }
            } catch (Exception exc) {
                Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Failed to read the client number from Client.txt: {0}", exc.Message));
            } finally {
                if (fs != null) {
                    fs.Close();
                }
            }
            return clientNumber;
        }
         
        private void AppendCurrentDataFolderMode(TSApplicationData data) {
            // Note: In contrast to how we use the mode elsewhere, here we are retrieving the mode
            // associated with whatever databag is currently loaded in the desktop (as opposed to the mode
            // associated with tsSys.prm which is often a decoy databag).
            if (new DatabaseFolderSettings(data.CurrentDataFolder).SetupMode) {
                // This is display text only. It is added after the folder has already been used
                // for the type query above.
                data.CurrentDataFolder += "  (setup mode)";
            }
        }
        #endregion
    }
}
