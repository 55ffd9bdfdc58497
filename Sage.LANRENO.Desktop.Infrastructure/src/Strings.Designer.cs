namespace Sage.LANRENO.Desktop.Infrastructure {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Strings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Sage.LANRENO.Desktop.Infrastructure.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot save {0}. The file is read-only..
        /// </summary>
        internal static string CannotSaveFileIsReadOnlyFormat {
            get {
                return ResourceManager.GetString("CannotSaveFileIsReadOnlyFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You do not have access to the company {0}..
        /// </summary>
        internal static string CompanySelectorDlgMsg {
            get {
                return ResourceManager.GetString("CompanySelectorDlgMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A critical error has occurred: {0}.
        /// </summary>
        internal static string CriticalErrorHasOccuredFormat {
            get {
                return ResourceManager.GetString("CriticalErrorHasOccuredFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The report {0} cannot be opened: {1}.
        /// </summary>
        internal static string CrystalReportInvalidErrorMessageFormat {
            get {
                return ResourceManager.GetString("CrystalReportInvalidErrorMessageFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Solvinor Office Desktop.
        /// </summary>
        internal static string DesktopTitle {
            get {
                return ResourceManager.GetString("DesktopTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enabling background tasks....
        /// </summary>
        internal static string EnablingBackgroundTasks {
            get {
                return ResourceManager.GetString("EnablingBackgroundTasks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error adding a task from XML: {0}.
        /// </summary>
        internal static string ErrorAddingTaskFromXmlFormat {
            get {
                return ResourceManager.GetString("ErrorAddingTaskFromXmlFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error loading the desktop configuration {0}: {1}.
        /// </summary>
        internal static string ErrorLoadingDesktopConfigurationFormat {
            get {
                return ResourceManager.GetString("ErrorLoadingDesktopConfigurationFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error occured loading the secondary application drivers: {0}.
        /// </summary>
        internal static string ErrorOccuredLoadingSecondaryAppDriversFormat {
            get {
                return ResourceManager.GetString("ErrorOccuredLoadingSecondaryAppDriversFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error occured loading the configuration update components: {0}.
        /// </summary>
        internal static string ErrorOccuredLoadingUpdateComponentsFormat {
            get {
                return ResourceManager.GetString("ErrorOccuredLoadingUpdateComponentsFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error occured saving {0}..
        /// </summary>
        internal static string ErrorOccuredSavingFormat {
            get {
                return ResourceManager.GetString("ErrorOccuredSavingFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred initializing the desktop message handlers. Details: {0}.
        /// </summary>
        internal static string ErrorOccurredInitializingDesktopMessageHandlersFormat {
            get {
                return ResourceManager.GetString("ErrorOccurredInitializingDesktopMessageHandlersFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred sending a message. Details: {0}.
        /// </summary>
        internal static string ErrorOccurredSendingMessageFormat {
            get {
                return ResourceManager.GetString("ErrorOccurredSendingMessageFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The security settings are not compatible with this desktop..
        /// </summary>
        internal static string IncompatibleSecurity {
            get {
                return ResourceManager.GetString("IncompatibleSecurity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing culture....
        /// </summary>
        internal static string InitializingCulture {
            get {
                return ResourceManager.GetString("InitializingCulture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing the company folder....
        /// </summary>
        internal static string InitializingDataFolder {
            get {
                return ResourceManager.GetString("InitializingDataFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing message handlers....
        /// </summary>
        internal static string InitializingMessageHandlers {
            get {
                return ResourceManager.GetString("InitializingMessageHandlers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing security....
        /// </summary>
        internal static string InitializingSecurity {
            get {
                return ResourceManager.GetString("InitializingSecurity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You do not have the .NET rights needed to run the desktop: {0}.
        /// </summary>
        internal static string InsufficientNETRightsToRunFormat {
            get {
                return ResourceManager.GetString("InsufficientNETRightsToRunFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The desktop configuration {0} is not valid..
        /// </summary>
        internal static string InvalidDesktopConfigurationFormat {
            get {
                return ResourceManager.GetString("InvalidDesktopConfigurationFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The master query file (master.qxm) cannot be found..
        /// </summary>
        internal static string MasterQXMCannotBeFound {
            get {
                return ResourceManager.GetString("MasterQXMCannotBeFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to More than one Application node was found in the application settings..
        /// </summary>
        internal static string MoreThanOneApplicationNodeFound {
            get {
                return ResourceManager.GetString("MoreThanOneApplicationNodeFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to My Solvinor start page.
        /// </summary>
        internal static string MySageTaskLongName {
            get {
                return ResourceManager.GetString("MySageTaskLongName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to My Solvinor.
        /// </summary>
        internal static string MySageTaskShortName {
            get {
                return ResourceManager.GetString("MySageTaskShortName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://my.solvinor.example.com.
        /// </summary>
        internal static string MySageTaskURL {
            get {
                return ResourceManager.GetString("MySageTaskURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Application node was found in the application settings..
        /// </summary>
        internal static string NoApplicationNodeFoundInConfiguration {
            get {
                return ResourceManager.GetString("NoApplicationNodeFoundInConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No CatalogProvider node was found in the application settings..
        /// </summary>
        internal static string NoCatalogProviderFoundInConfiguration {
            get {
                return ResourceManager.GetString("NoCatalogProviderFoundInConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please close the following active tasks before closing the desktop:  {0}.
        /// </summary>
        internal static string PleaseShutDownTheFollowingActiveTasksFormat {
            get {
                return ResourceManager.GetString("PleaseShutDownTheFollowingActiveTasksFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Running system verification....
        /// </summary>
        internal static string RunningSystemVerification {
            get {
                return ResourceManager.GetString("RunningSystemVerification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Solvinor customer portal.
        /// </summary>
        internal static string SCPCTaskLongName {
            get {
                return ResourceManager.GetString("SCPCTaskLongName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Customer Portal.
        /// </summary>
        internal static string SCPCTaskShortName {
            get {
                return ResourceManager.GetString("SCPCTaskShortName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://portal.solvinor.example.com.
        /// </summary>
        internal static string SCPCTaskURL {
            get {
                return ResourceManager.GetString("SCPCTaskURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Solvinor support online.
        /// </summary>
        internal static string SSOTaskLongName {
            get {
                return ResourceManager.GetString("SSOTaskLongName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Support Online.
        /// </summary>
        internal static string SSOTaskShortName {
            get {
                return ResourceManager.GetString("SSOTaskShortName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://support.solvinor.example.com.
        /// </summary>
        internal static string SSOTaskURL {
            get {
                return ResourceManager.GetString("SSOTaskURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Solvinor desktop home page.
        /// </summary>
        internal static string SageDefaultHomePageLongName {
            get {
                return ResourceManager.GetString("SageDefaultHomePageLongName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Home.
        /// </summary>
        internal static string SageDefaultHomePageShortName {
            get {
                return ResourceManager.GetString("SageDefaultHomePageShortName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.solvinor.example.com/desktop.
        /// </summary>
        internal static string SageDefaultUrl {
            get {
                return ResourceManager.GetString("SageDefaultUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Solvinor home page.
        /// </summary>
        internal static string SageHomePageLongName {
            get {
                return ResourceManager.GetString("SageHomePageLongName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Solvinor Home.
        /// </summary>
        internal static string SageHomePageShortName {
            get {
                return ResourceManager.GetString("SageHomePageShortName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to https://www.solvinor.example.com.
        /// </summary>
        internal static string SageUrl {
            get {
                return ResourceManager.GetString("SageUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save Desktop Configuration.
        /// </summary>
        internal static string SaveDesktopConfiguration {
            get {
                return ResourceManager.GetString("SaveDesktopConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The log-on was canceled..
        /// </summary>
        internal static string SecurityLogonCanceled {
            get {
                return ResourceManager.GetString("SecurityLogonCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Validating access to the application data folder....
        /// </summary>
        internal static string ValidatingApplicationDataFolderAccess {
            get {
                return ResourceManager.GetString("ValidatingApplicationDataFolderAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Validating server access....
        /// </summary>
        internal static string ValidatingServerAccess {
            get {
                return ResourceManager.GetString("ValidatingServerAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Verifying the installed version....
        /// </summary>
        internal static string VerifyingInstalledVersion {
            get {
                return ResourceManager.GetString("VerifyingInstalledVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initialization from XML is not supported..
        /// </summary>
        internal static string XmlInitializationIsNotSupported {
            get {
                return ResourceManager.GetString("XmlInitializationIsNotSupported", resourceCulture);
            }
        }
    }
}
