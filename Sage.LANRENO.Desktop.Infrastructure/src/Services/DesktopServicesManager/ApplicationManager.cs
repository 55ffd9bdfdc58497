namespace Sage.LANRENO.Desktop.Infrastructure.Services.DesktopServicesManager
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Xml;
    using Messaging;
    using Unity;
    using Sage.Activation;
    using Sage.LANRENO.Desktop.Core.Utility;
    using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
    using Sage.LANRENO.Desktop.Infrastructure.Properties;
    using Sage.LANRENO.SetupInfrastructure.Services;
    using Sage.Configuration;
    using Sage.Diagnostics;
    using Sage.IO;
    using Sage.Reflection;
    using Sage.UI.AppShell;
    using Sage.Xml;

    /// <summary>
    /// A App Shell Product implementation
    /// </summary>
    public class ApplicationManager : IApplicationManager, INamedProperty, IDisposable
    {
        public const int MIN_NAME_SIZE = 1;
        public const int MAX_NAME_SIZE = 20;
        const string BASE_CONFIG_PATH_ATTRIBUTE = "BaseConfigPath";
        const string _versionIndependentConfigPathAttribute = "ExtensionConfigPath";
        const string _componentsIdentifierAttribute = "ComponentsIdentifier";

        private volatile int _disposeCount;

        private string _name;
        private IAppDriver _appDriver;
        private ITheme _theme;
        private string _taskTypeName;
        private string _instanceStartupTask;
        private string _instanceSecondaryStartupTask;
        private readonly ArrayList _secondaryAppDrivers = new ArrayList();
        private string _modifiedConfigID;

        private INamedProperty _propertyInfo;

        private string _configName;
        private string _versionIndependentConfigPath;
        private string _baseSharedConfigPath;
        private string _baseUserConfigPath;
        private string _catalogProviderInfo;
        private string _catalogProviderQuery = "//CatalogProvider";
        private string NAME_ATTRIBUTE = "Name";
        private string ALLOW_TASKBAR_CUSTOMIZATION_ATTRIBUTE = "AllowTaskCustomization";
        private string TASK_TYPE_NAME_ATTRIBUTE = "TaskTypeName";
        private string ALLOW_STARTUP_TASK_SELECTING_ATTRIBUTE = "AllowStartupTaskSelecting";
        private string CATALOG_NAME_ATTRIBUTE = "CatalogName";
        private string THEME_ATTRIBUTE = "Theme";
        private string _themeName = "Default";
        private bool _allowTaskCustomization = true;
        private bool _allowStartupTaskSelecting = true;
        private string _componentsIdentifier = "AppShell";
        private bool _canClose = true;

        /// <summary>
        /// Creates an instance of ApplicationManager
        /// </summary>
        public ApplicationManager(UnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            Container = container;

            DesktopServicesManager = Container.Resolve<IDesktopServicesManager>();

            ConfigurationService = Container.Resolve<IConfigurationService>();

            InstalledAppService = Container.Resolve<IInstalledApplicationsService>();
        }

        /// <summary>
        /// The name of the application.  Will not exceed 20 characters.
        /// Must have at least one other character.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// The relative config path of the application
        /// </summary>
        public string ConfigName
        {
            get
            {
                return _configName;
            }
        }

        /// <summary>
        /// The name of the application's default catalog
        /// </summary>
        public string CatalogName { get; set; }

        /// <summary>
        /// The global variable which stores the path to where configuration files are stored for this application
        /// </summary>
        public string VersionIndependentConfigPath
        {
            get
            {
                return _versionIndependentConfigPath;
            }
        }

        /// <summary>
        /// The global variable which stores the path to where configuration files are stored for this application
        /// </summary>
        public string BaseSharedConfigPath
        {
            get
            {
                return _baseSharedConfigPath;
            }
        }

        /// <summary>
        /// The global variable which stores the path to where configuration files are stored for each user of this app
        /// </summary>
        public string BaseUserConfigPath
        {
            get
            {
                return _baseUserConfigPath;
            }
        }

        /// <summary>
        /// Gets the components identifier.
        /// </summary>
        /// <value>The components identifier.</value>
        public string ComponentsIdentifier
        {
            get
            {
                return _componentsIdentifier;
            }
        }

        /// <summary>
        /// DesktopDriver
        /// </summary>
        public IAppDriver AppDrivers
        {
            get
            {
                return _appDriver;
            }
        }

        /// <summary>
        /// File name of the application
        /// </summary>
        public string ApplicationFile
        {
            get
            {
                throw new Exception("ApplicationFile getter");
            }
            set
            {
                throw new Exception("ApplicationFile setter");
            }
        }

        /// <summary>
        /// Gets the Theme Name
        /// </summary>
        public string ThemeName
        {
            get
            {
                return _themeName;
            }
        }

        /// <summary>
        /// Gets the Theme
        /// </summary>
        public ITheme Theme
        {
            // The theme is resolved by name on first access and cached. A later change to the
            // theme name does not refresh an already cached theme.
            get
            {
                if (_theme == null)
                {
                    _theme = DesktopServicesManager.ThemeManager.GetTheme(_themeName);
                }

                return _theme;
            }
        }

        /// <summary>
        /// Gets teh taskbar task type name.
        /// </summary>
        public string TaskTypeName
        {
            get
            {
                return _taskTypeName;
            }
        }

        /// <summary>
        /// Gets whether the taskbar config should be written to the user directory
        /// </summary>
        public bool AllowTaskCustomization
        {
            get
            {
                return _allowTaskCustomization;
            }
        }

        /// <summary>
        /// Gets whether to allow the startup task list to be shown
        /// </summary>
        public bool AllowStartupTaskSelecting
        {
            get
            {
                return _allowStartupTaskSelecting;
            }
        }

        /// <summary>
        /// Gets a reference to the taskbar.
        /// </summary>
        public ITaskBar Tasks
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the unparsed XML catalog provider info for the application
        /// </summary>
        public string CatalogProviderInfo
        {
            get
            {
                return _catalogProviderInfo;
            }
        }

        /// <summary>
        /// Gets or sets the instance startup task. This allows the current task to be set after construction.
        /// </summary>
        public string InstanceStartupTask
        {
            get
            {
                return _instanceStartupTask;
            }
            set
            {
                _instanceStartupTask = value;
            }
        }

        /// <summary>
        /// Gets or sets the instance secondary startup task. This allows the current task to be set after construction.
        /// </summary>
        public string InstanceSecondaryStartupTask
        {
            get
            {
                return _instanceSecondaryStartupTask;
            }
            set
            {
                _instanceSecondaryStartupTask = value;
            }
        }

        /// <summary>
        /// Gets or sets the config sage id of the config that was modified.
        /// </summary>
        public string ModifiedConfigID
        {
            get
            {
                return _modifiedConfigID;
            }
            set
            {
                _modifiedConfigID = value;
            }
        }

        /// <summary>
        /// Each permission below is false whenever SolvinorDriver is not loaded, so these
        /// features stay off until secondary drivers load.
        /// </summary>
        public bool DesktopSettingsAllowed
        {
            get
            {
                return SolvinorDriver != null && SolvinorDriver.DesktopSettingsAllowed;
            }
        }

        public bool SecurityAdminAllowed
        {
            get
            {
                return SolvinorDriver != null && SolvinorDriver.SecurityAdminAllowed;
            }
        }

        public bool SystemAdministratorAllowed
        {
            get
            {
                return SolvinorDriver != null && SolvinorDriver.SystemAdministratorAllowed;
            }
        }

        public bool LicenseAdminAllowed
        {
            get
            {
                return SolvinorDriver != null && SolvinorDriver.LicenseAdminAllowed;
            }
        }

        public bool NewConfigAllowed
        {
            get
            {
                return SolvinorDriver != null && SolvinorDriver.NewConfigAllowed;
            }
        }

        public bool OpenConfigAllowed
        {
            get
            {
                return SolvinorDriver != null && SolvinorDriver.OpenConfigAllowed;
            }
        }

        public bool SaveConfigAllowed
        {
            get
            {
                return SolvinorDriver != null && SolvinorDriver.SaveConfigAllowed;
            }
        }

        public bool SaveConfigAsAllowed
        {
            get
            {
                return SolvinorDriver != null && SolvinorDriver.SaveConfigAsAllowed;
            }
        }

        public bool ManageFavoritesAllowed
        {
            get
            {
                return SolvinorDriver != null && SolvinorDriver.ManageFavoritesAllowed;
            }
        }

        public bool NewCompanyFolderAllowed
        {
            get
            {
                return SolvinorDriver != null && SolvinorDriver.NewCompanyFolderAllowed;
            }
        }

        public bool OpenCompanyFolderAllowed
        {
            get
            {
                return SolvinorDriver != null && SolvinorDriver.OpenCompanyFolderAllowed;
            }
        }

        public bool CrystalReportsFromContentPaneAllowed
        {
            get
            {
                return SolvinorDriver != null && SolvinorDriver.CrystalReportsFromContentPaneAllowed;
            }
        }

        public bool UserPrefersDisabled
        {
            get
            {
                return SolvinorDriver != null && SolvinorDriver.UserPrefersDisabled;
            }
        }

        public string ApplicationExtensionsLocation
        {
            get
            {
                // For example, an ExtensionConfigPath of "CRE\Ext" gives "CRE\Ext\Extensions".
                return string.Format(CultureInfo.InvariantCulture, @"{0}\Extensions", VersionIndependentConfigPath);
            }
        }

        public string[] AppDriverFiles
        {
            get
            {
                string[] appDriverFiles = null;
                // Extender locations come from the per-user data registry under the Extensions
                // key. Each one is resolved from a path URL to a local path, and the result is an
                // empty array rather than null when none are listed.
                var extensionLocationSet = DataRegistry.CreateKeyedValueSet(DataScope.User, ApplicationExtensionsLocation, "Extensions");
                var appDriverLocationSets = extensionLocationSet.GetAllKeyValueSets("Extenders");
                if (appDriverLocationSets.Length != 0)
                {
                    appDriverFiles = new string[appDriverLocationSets.Length];
                    for (int index = 0; index < appDriverLocationSets.Length; index++)
                    {
                        appDriverFiles[index] = PathRegistrar.ResolveUrl(appDriverLocationSets[index].Value);
                    }
                }
                else
                {
                    appDriverFiles = new string[0];
                }

                return appDriverFiles;
            }
        }

        internal ArrayList SecondaryAppDrivers
        {
            get
            {
                return _secondaryAppDrivers;
            }
        }

        /// <summary>
        /// The resolver is created lazily over this instance. All INamedProperty calls are
        /// forwarded to it.
        /// </summary>
        private INamedProperty PropertyInfo
        {
            get
            {
                if (_propertyInfo == null)
                {
                    _propertyInfo = new PropertyResolver(this);
                }

                return _propertyInfo;
            }
        }

        private IConfigurationService ConfigurationService { get; }

        private IInstalledApplicationsService InstalledAppService { get; }

        private XmlDocument Document { get; set; }

        private UnityContainer Container { get; }

        private IDesktopServicesManager DesktopServicesManager { get; }

        /// <summary>
        /// This is the first loaded SolvinorDesktopDriver, or null before LoadSecondaryAppDrivers
        /// has run or when that driver failed to load.
        /// </summary>
        private SolvinorDesktopDriver SolvinorDriver
        {
            get
            {
                return _secondaryAppDrivers.OfType<SolvinorDesktopDriver>().FirstOrDefault();
            }
        }

        public object GetPropertyValue(string propName)
        {
            return PropertyInfo.GetPropertyValue(propName);
        }

        public void SetPropertyValue(string propName, object val)
        {
            PropertyInfo.SetPropertyValue(propName, val);
        }

        public bool HasProperty(string propName)
        {
            return PropertyInfo.HasProperty(propName);
        }

        /// <summary>
        /// Loads the application.
        /// </summary>
        public void Load()
        {
            // The document is replaced on every Load, and all fields are parsed again from it.
            Document = ConfigurationService.GetDocument();
            LoadFromXml();
        }

        /// <summary>
        /// APPSHELL_CLOSING is always broadcast first so listeners can react. If closing is
        /// refused, APPSHELL_CLOSING_ABORTED follows so they can undo that.
        /// </summary>
        public bool CanClose()
        {
            var result = true;
            DesktopServicesManager.LocalMessageBoard.SendMessage(new MessageTypeDescriptor(tsAppShellMessages.APPSHELL_CLOSING).Xml, null);
            if (!_canClose)
            {
                result = false;
            }


            if (result)
            {
                if (result)
                {
                    // Secondary drivers are asked in load order and the first refusal stops the
                    // loop. The main driver is asked last and only when every secondary driver
                    // agreed.
                    foreach (var driver in _secondaryAppDrivers)
                    {
                        if (!((IAppDriver)driver).CanClose())
                        {
                            result = false;
                            break;
                        }
                    }

                    if (result && _appDriver != null && !_appDriver.CanClose())
                    {
                        result = false;
                    }
                }
            }

            if (!result)
            {
                DesktopServicesManager.LocalMessageBoard.SendMessage(new MessageTypeDescriptor(tsAppShellMessages.APPSHELL_CLOSING_ABORTED).Xml, null);
            }

            return result;
        }

        /// <summary>
        /// Secondary drivers close before the main driver. A failure in one driver is swallowed so
        /// the rest still get their Close call.
        /// </summary>
        public void Close()
        {
            DesktopServicesManager.LocalMessageBoard.SendMessage(new MessageTypeDescriptor(tsAppShellMessages.APPSHELL_CLOSE).Xml, null);
            foreach (IAppDriver driver in _secondaryAppDrivers)
            {
                try
                {
                    driver.Close();
                }
                catch
                {
                    // Do nothing
                }
            }

            if (_appDriver != null)
            {
                try
                {
                    _appDriver.Close();
                }
                catch
                {
                    // Do nothing
                }
            }
        }

        /// <summary>
        /// Finishes the loading.
        /// </summary>
        public void FinishLoading()
        {
            DesktopServicesManager.LocalMessageBoard.SendMessage(new MessageTypeDescriptor(tsAppShellMessages.APP_DRIVERS_INITIALIZATION_COMPLETE).Xml, null);
        }

        public void LoadAppDrivers()
        {
            // A constructor never yields null, so the check below cannot fire as long as
            // construction is direct.
            _appDriver = new DesktopDriver(ConfigurationService);
            if (_appDriver == null)
            {
                const string sError = "Error creating DesktopDriver";
                EventLogger.WriteMessage("ShellApplicationManager", sError, MessageType.Warning);

                throw new ApplicationException(sError);
            }

            // A driver that declines initialization cancels the whole load; the caller sees
            // LoadCanceledException rather than a logged warning.
            if (!_appDriver.Initialize(DesktopServicesManager))
            {
                throw new LoadCanceledException();
            }
        }

        /// <summary>
        /// The SolvinorDesktopDriver is created and initialized first, so SolvinorDriver, and
        /// through it every *Allowed flag, becomes non-null only after this step succeeds. Until
        /// then those flags all read false.
        /// </summary>
        public void LoadSecondaryAppDrivers()
        {
            try
            {
                IAppDriver desktopDriver = new SolvinorDesktopDriver(Container);
                if (!desktopDriver.Initialize(DesktopServicesManager))
                {
                    throw new LoadCanceledException();
                }

                _secondaryAppDrivers.Add(desktopDriver);

                // Each extender location may be a folder or a single file. Paths that name neither
                // are skipped silently, and any path containing "SolvinorOfficeExtender" is
                // skipped, because that driver was already added above.
                foreach (var driver in AppDriverFiles)
                {
                    if (driver.IndexOf("SolvinorOfficeExtender", StringComparison.CurrentCulture) == -1)
                    {
                        PluginComponentFactory componentFactory = null;
                        if (Directory.Exists(driver))
                        {
                            componentFactory = new PluginComponentFactory(new FolderContentsReader(driver), true);
                        }
                        else if (File.Exists(driver))
                        {
                            componentFactory = new PluginComponentFactory(new FileContentsReader(driver), true);
                        }

                        if (componentFactory != null)
                        {
                            // overriding the component xml expression so that we can locate the correct components element since our parent element has been renamed
                            componentFactory.ComponentsExpression = string.Format(CultureInfo.InvariantCulture, "//Root/{0}/Components", ComponentsIdentifier);
                            componentFactory.Load();

                            // Only plugin components that implement IAppDriver become drivers.
                            // Each one must initialize or the whole load is cancelled.
                            foreach (var component in componentFactory.PluginCache)
                            {
                                if (component is IAppDriver)
                                {
                                    //Initialize the driver if it hasn't already been initialized.  If the driver was set via InitializeAppDriver then it will already be initialized.
                                    desktopDriver = component as IAppDriver;
                                    if (!desktopDriver.Initialize(DesktopServicesManager))
                                    {
                                        throw new LoadCanceledException();
                                    }
                                    _secondaryAppDrivers.Add(desktopDriver);
                                }
                            }
                        }
                    }
                }
            }
            catch (LoadCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var message = string.Format(CultureInfo.InvariantCulture, Strings.ErrorOccuredLoadingSecondaryAppDriversFormat, ex.Message);
                EventLogger.WriteMessage(GetType().Name, message, MessageType.Warning);
            }
        }

        public bool NewDataFolderHandler()
        {
            return SolvinorDriver != null && SolvinorDriver.NewDataFolderHandler();
        }

        public bool OpenDataFolderHandler()
        {
            return SolvinorDriver != null && SolvinorDriver.OpenDataFolderHandler();
        }

        /// <summary>
        /// Dispose method
        /// </summary>
        /// <remarks>
        /// <para> Since Dispose can be called multiple times in an WScript object, we need to be careful to defer any cleanup
        /// code until the last call.</para>
        /// <para> In effect, the first call the first request for a component is also the last disposal request.  The
        /// code will only execute the first time through.  The next call will make
        /// sure the code is not run again, and we are protected from any future leaks. </para>
        /// </remarks>
        public void Dispose()
        {
            // Only the first caller sees the count reach 1, so cleanup runs once even if Dispose
            // is called repeatedly or from several threads; later calls just raise the count and
            // return.
            if (Interlocked.Increment(ref _disposeCount) == 1)
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// A driver supplied here replaces any main driver already held. It is stored as given,
        /// with no Initialize call.
        /// </summary>
        internal void InitializeAppDriver(IAppDriver driver)
        {
            _appDriver = driver;
        }

        /// <summary>
        /// Override the Dispose method to clean up resources for this component.  Do not
        /// count on this to be called in a timely manner.
        /// </summary>
        /// <param name="bDisposing">Flag denoting if calling from the Dispose method or the destructor</param>
        protected virtual void Dispose(bool bDisposing)
        {
            // If this is the destructor call, we do not want to touch any other non
            // finalized objects referenced by our object. this could cause unpredictable
            // results
            if (!bDisposing)
            {
                return;
            }

            // No main driver is held before LoadAppDrivers, and one set through InitializeAppDriver
            // need not be disposable; the secondary drivers are disposed either way.
            (_appDriver as IDisposable)?.Dispose();

            foreach (var driver in _secondaryAppDrivers)
            {
                try
                {
                    ((IDisposable)driver).Dispose();
                }
                catch
                {
                    // Do nothing
                }
            }
        }

        /// <summary>
        /// Closing is refused while the configuration is being applied, so a close request that
        /// arrives mid-load is turned down by CanClose. The finally block restores the flag even
        /// when parsing throws, so a bad configuration does not leave the shell unable to close.
        /// </summary>
        private void LoadFromXml()
        {
            try
            {
                _canClose = false;
                LoadApplicationData();
                ApplyApplicationTheme();
            }
            finally
            {
                _canClose = true;
            }
        }

        private void LoadApplicationData()
        {
            // The configuration must hold exactly one Application element anywhere in the
            // document; zero or several both throw before any field is changed.
            var nodes = Document.SelectNodes("//Application");

            if (nodes.Count == 0)
            {
                throw new InvalidOperationException(Strings.NoApplicationNodeFoundInConfiguration);
            }

            if (nodes.Count > 1)
            {
                throw new InvalidOperationException(Strings.MoreThanOneApplicationNodeFound);
            }

            var node = nodes[0];

            // Required attributes throw through XmlHelper when absent. Name, the two flags,
            // TaskTypeName, BaseConfigPath and ExtensionConfigPath must all be present, and the
            // two flags must parse as "true" or "false" (any case), or Convert.ToBoolean throws a
            // FormatException.
            _name = XmlHelper.GetRequiredAttribute(node, NAME_ATTRIBUTE);
            _allowTaskCustomization = Convert.ToBoolean(XmlHelper.GetRequiredAttribute(node, ALLOW_TASKBAR_CUSTOMIZATION_ATTRIBUTE), CultureInfo.InvariantCulture);
            _taskTypeName = XmlHelper.GetRequiredAttribute(node, TASK_TYPE_NAME_ATTRIBUTE);
            _allowStartupTaskSelecting = Convert.ToBoolean(XmlHelper.GetRequiredAttribute(node, ALLOW_STARTUP_TASK_SELECTING_ATTRIBUTE), CultureInfo.InvariantCulture);

            _configName = XmlHelper.GetRequiredAttribute(node, BASE_CONFIG_PATH_ATTRIBUTE);
            _versionIndependentConfigPath = XmlHelper.GetRequiredAttribute(node, _versionIndependentConfigPathAttribute);

            _baseSharedConfigPath = PathRegistrar.ResolveUrl(string.Format(CultureInfo.InvariantCulture, @"specialpath://librarymanager.SharedConfigLocation\{0}", XmlHelper.GetRequiredAttribute(node, BASE_CONFIG_PATH_ATTRIBUTE)));
            _baseUserConfigPath = PathRegistrar.ResolveUrl(string.Format(CultureInfo.InvariantCulture, @"specialpath://librarymanager.UserConfigLocation\{0}", XmlHelper.GetRequiredAttribute(node, BASE_CONFIG_PATH_ATTRIBUTE)));

            // The optional attributes take their defaults when absent, also on a later Load:
            // ComponentsIdentifier "AppShell", Theme "Default", and CatalogName null.
            _componentsIdentifier = "AppShell";
            _themeName = "Default";
            CatalogName = null;
            if (XmlHelper.AttributeExists(node, _componentsIdentifierAttribute))
            {
                _componentsIdentifier = XmlHelper.GetRequiredAttribute(node, _componentsIdentifierAttribute);
            }

            if (XmlHelper.AttributeExists(node, CATALOG_NAME_ATTRIBUTE))
            {
                CatalogName = XmlHelper.GetRequiredAttribute(node, CATALOG_NAME_ATTRIBUTE);
            }

            if (XmlHelper.AttributeExists(node, THEME_ATTRIBUTE))
            {
                _themeName = XmlHelper.GetRequiredAttribute(node, THEME_ATTRIBUTE);
            }

            // The catalog provider is looked up across the whole document, not only under the
            // Application element. Only the first match is kept, and it is stored as raw XML for
            // the catalog to parse later.
            XmlNode catalogProviderNode = Document.SelectSingleNode(_catalogProviderQuery);
            if (catalogProviderNode == null)
            {
                throw new InvalidOperationException(Strings.NoCatalogProviderFoundInConfiguration);
            }

            _catalogProviderInfo = catalogProviderNode.OuterXml;
        }

        private void ApplyApplicationTheme()
        {
        }
    }
}
