using System;
using System.Windows.Input;
using Sage.UI.AppShell;
using Sage.LANRENO.Shell.Interfaces.Services;
using Unity;
using Sage.LANRENO.Shell.Utilities;
using Sage.LANRENO.Shell.Interfaces;
using Sage.LANRENO.ShellInterfaces;
using System.Windows;

namespace Sage.LANRENO.Shell
{
    /// <summary>
    /// A view model for a crystal report user control using the plugin architecture.
    /// </summary>
    public class ReportUserControlViewModel :
        ISettings, System.ComponentModel.INotifyPropertyChanged
    {
        private Plugin _piSelectedPlugin;
        private FrameworkElement _view;
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportUserControlViewModel"/> class.
        /// </summary>
        /// <param name="container">The unity container.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="container"/> is <see langword="null"/>.</para>
        /// <para>-or-</para>
        /// <para><paramref name="strDataFolder"/> is <see langword="null"/> or empty.</para>
        /// <para>-or-</para>
        /// <para><paramref name="strUserID"/> is <see langword="null"/>.</para>
        /// <para>-or-</para>
        /// <para><paramref name="strPassword"/> is <see langword="null"/>.</para>
        /// <para>-or-</para>
        /// <para><paramref name="strReportFilename"/> is <see langword="null"/> or empty.</para>
        /// </exception>
        public ReportUserControlViewModel(IUnityContainer container, string strDataFolder, string strUserID, string strPassword, string strReportFilename, bool bCrystalReportsFromContentPaneAllowed)
        {
            // User ID and password may be empty but not null. The data folder and report file name
            // must be non-empty, and an empty string also raises ArgumentNullException.
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            if (string.IsNullOrEmpty(strDataFolder))
            {
                throw new ArgumentNullException("strDataFolder");
            }

            if (strUserID == null)
            {
                throw new ArgumentNullException("strUserID");
            }

            if (strPassword == null)
            {
                throw new ArgumentNullException("strPassword");
            }

            if (string.IsNullOrEmpty(strReportFilename))
            {
                throw new ArgumentNullException("strReportFilename");
            }

            this.DataFolder = strDataFolder;
            this.UserID = strUserID;
            this.Password = strPassword;
            this.ReportFilename = strReportFilename;
            this.CrystalReportsFromContentPaneAllowed = bCrystalReportsFromContentPaneAllowed;

            this.CrystalReportService = container.Resolve<ICrystalReportService>();
            this.PluginHostProxy = container.Resolve<IPluginHostProxy>();
            // LoadCommand runs the same Load, so a reload reads the current property values.
            this.LoadCommand = new DelegateCommand(this.Load);

            // Load reports its own errors, so construction succeeds even when the plugin cannot be
            // loaded.
            this.Load();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportUserControlViewModel"/> class.
        /// This constructor is intended for Unit Testing.
        /// </summary>
        /// <param name="crs">The crystal report service.</param>
        /// <param name="php">The plugin host proxy.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="crs"/> is <see langword="null"/>.</para>
        /// <para>-or-</para>
        /// <para><paramref name="php"/> is <see langword="null"/>.</para>
        /// <para>-or-</para>
        /// <para><paramref name="strDataFolder"/> is <see langword="null"/> or empty.</para>
        /// <para>-or-</para>
        /// <para><paramref name="strUserID"/> is <see langword="null"/>.</para>
        /// <para>-or-</para>
        /// <para><paramref name="strPassword"/> is <see langword="null"/>.</para>
        /// <para>-or-</para>
        /// <para><paramref name="strReportFilename"/> is <see langword="null"/> or empty.</para>
        /// </exception>
        protected ReportUserControlViewModel(
            ICrystalReportService crs,
            IPluginHostProxy php,
            string strDataFolder,
            string strUserID,
            string strPassword,
            string strReportFilename,
            bool bCrystalReportsFromContentPaneAllowed)
        {
            // Same checks and loading as the other constructor, but the services are passed in
            // rather than resolved from a container.
            if (crs == null)
            {
                throw new ArgumentNullException("crs");
            }

            if (php == null)
            {
                throw new ArgumentNullException("php");
            }

            if (string.IsNullOrEmpty(strDataFolder))
            {
                throw new ArgumentNullException("strDataFolder");
            }

            if (strUserID == null)
            {
                throw new ArgumentNullException("strUserID");
            }

            if (strPassword == null)
            {
                throw new ArgumentNullException("strPassword");
            }

            if (string.IsNullOrEmpty(strReportFilename))
            {
                throw new ArgumentNullException("strReportFilename");
            }

            this.DataFolder = strDataFolder;
            this.UserID = strUserID;
            this.Password = strPassword;
            this.ReportFilename = strReportFilename;
            this.CrystalReportsFromContentPaneAllowed = bCrystalReportsFromContentPaneAllowed;

            // Both services must be set before Load, which uses them at once.
            this.CrystalReportService = crs;
            this.PluginHostProxy = php;
            this.LoadCommand = new DelegateCommand(this.Load);

            this.Load();
        }
        #endregion constructors

        #region Loading
        /// <summary>
        /// Loads the plugin and never throws. ApplicationException shows only its message, and any
        /// other error shows its full text. On failure SelectedPlugin keeps its earlier value,
        /// which is null on first load.
        /// </summary>
        private void Load()
        {
            try
            {
                // Bitness always returns 32, so Is64Bit is always set to false before the plugin
                // is loaded.
                this.PluginHostProxy.Is64Bit = (this.Bitness == 64);

                bool bSQLOnlyReport = this.CrystalReportService.IsSQLOnlyReport(this.ReportFilename);

                bool bCrystalReportsFromContentPaneAllowed = this.CrystalReportsFromContentPaneAllowed;

                Business.Reporting.Entities.ReportFileSelectionInfo rfiDatabaseTableSelectionInfo = this.CrystalReportService.GetTableSelectionInfo(
                    this.ReportFilename,
                    this.UserID,
                    this.Password,
                    this.DataFolder,
                    false);

                // The constructor calls Load before any caller can set UseSQLConnection, so on
                // that first load it is always false. Only later runs through LoadCommand see a
                // value set from outside.
                bool bUseSQLConnection = this.UseSQLConnection;
                bool bUseConnection = true;

                Business.Reporting.Entities.ReportFileSelectionInfo rfiSQLTableSelectionInfo = null;
                
                // A failure here is not fatal. The report still loads on the database connection,
                // with the SQL connection turned off and an empty selection.
                try
                {
                    rfiSQLTableSelectionInfo = this.CrystalReportService.GetTableSelectionInfo(
                        this.ReportFilename,
                        this.UserID,
                        this.Password,
                        this.DataFolder,
                        true);
                }
                catch (Exception)
                {
                    bUseSQLConnection = false;
                    // An empty ReportFileSelectionInfo keeps ToXml below working, so the plugin
                    // always gets a string in the SQL position.
                    rfiSQLTableSelectionInfo = new Business.Reporting.Entities.ReportFileSelectionInfo();
                }

                string strDatabaseRFIXml = rfiDatabaseTableSelectionInfo.ToXml();
                string strSQLRFIXml = rfiSQLTableSelectionInfo.ToXml();

                // A SQL-only report overrides the values above. It forces the SQL connection on
                // even when the SQL selection failed and is empty, and turns the other connection
                // off.
                if (bSQLOnlyReport)
                {
                    bUseSQLConnection = true;
                    bUseConnection = false;
                }

                // These nine strings are passed by position, so keep their order. The three flags
                // arrive as "True" or "False" from bool.ToString.
                this.SelectedPlugin = this.PluginHostProxy.LoadPlugin(
                    this.AssemblyName,
                    this.ClassName,
                    new string[]
                        {
                            this.DataFolder,
                            this.UserID,
                            this.Password,
                            this.ReportFilename,
                            strDatabaseRFIXml,
                            strSQLRFIXml,
                            bCrystalReportsFromContentPaneAllowed.ToString(),
                            bUseSQLConnection.ToString(),
                            bUseConnection.ToString()
                        });
            }
            catch (ApplicationException appEx)
            {
                MessageBox.Show(appEx.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion Loading

        #region CloseWindow

        /// <summary>
        /// Called when the parent window has been closed
        /// </summary>
        public void OnWindowClosed()
        {
            // Errors from Dispose are swallowed so closing the window never fails. Does nothing
            // when no plugin was loaded.
            if (this.SelectedPlugin != null)
            {
                try
                {
                    this.SelectedPlugin.Dispose();
                }
                catch
                { }
            }
        }

        #endregion CloseWindow

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value is changed.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="strPropertyName">Name of the property.</param>
        private void RaisePropertyChanged(string strPropertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(
                    this,
                    new System.ComponentModel.PropertyChangedEventArgs(strPropertyName));
            }
        }
        #endregion INotifyPropertyChanged Members

        #region properties
        /// <summary>
        /// The plugin host proxy
        /// </summary>
        private IPluginHostProxy PluginHostProxy
        {
            get;
            set;
        }

        /// <summary>
        /// The crystal report service
        /// </summary>
        private ICrystalReportService CrystalReportService
        {
            get;
            set;
        }
        /// <summary>
        /// Gets the command that loads the report plugin.
        /// </summary>
        public ICommand LoadCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// The MVVM proxy for the settings changed event.
        /// </summary>
        public SettingsChangedEventProxy SettingsChangedEventProxy
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the selected plugin.
        /// </summary>
        public Plugin SelectedPlugin
        {
            // A null value is ignored, so a failed reload leaves the current plugin in place; a
            // new plugin disposes the one it replaces, which ends that plugin's host (errors are
            // swallowed, as on close, so a host that already ended does not stop the reload). The
            // proxy is wired before the change notices, so listeners see settings events already
            // relayed. View is set last, which raises its own notice.
            set
            {
                if (value != null)
                {
                    if (_piSelectedPlugin != null)
                    {
                        try
                        {
                            _piSelectedPlugin.Dispose();
                        }
                        catch
                        { }
                    }
                    _piSelectedPlugin = value;
                    this.SettingsChangedEventProxy = new SettingsChangedEventProxy();
                    _piSelectedPlugin.SettingsChanged += this.SettingsChangedEventProxy.HandleSettingsChangedEvent;
                    this.SettingsChangedEventProxy.SettingsChanged += SettingsChangedEventProxy_SettingsChanged;
                    this.RaisePropertyChanged("SelectedPlugin");
                    this.View = _piSelectedPlugin.View;
                }
            }

            get
            {
                return _piSelectedPlugin;
            }
        }

        /// <summary>
        /// Forwards the plugin's settings XML with this view model as sender, so hosts only
        /// subscribe here.
        /// </summary>
        private void SettingsChangedEventProxy_SettingsChanged(string strSettingsXML)
        {
            if (SettingsChanged != null)
            {
                SettingsChanged(this, new SettingsChangedEventArguments(strSettingsXML));
            }
        }

        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <returns>The view.</returns>
        public FrameworkElement View
        {
            get
            {
                return _view;
            }

            set
            {
                // Raises a change only when the reference differs, so setting the same element
                // again is silent.
                if (_view != value)
                {
                    _view = value;
                    this.RaisePropertyChanged("View");
                }
            }
        }

        /// <summary>
        /// Gets the name of the assembly.
        /// </summary>
        /// <value>The name of the assembly.</value>
        public string AssemblyName
        {
            get
            {
                // This name and ClassName below are passed to LoadPlugin, so both must match the
                // built assembly and type.
                return "Sage.LANRENO.Shell";
            }
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <value>The name of the class.</value>
        public string ClassName
        {
            get
            {
                return "Sage.LANRENO.Shell.Plugins.HostReportUserControlPlugin";
            }
        }

        public string DataFolder
        {
            get;
            set;
        }

        public string UserID
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }

        public string ReportFilename
        {
            get;
            set;
        }

        /// <summary>
        /// Fixed at 32, so the plugin host always runs in 32-bit mode.
        /// </summary>
        public int Bitness
        {
            get
            {
                return 32;
            }
        }

        public bool UseSQLConnection
        {
            get;
            set;
        }

        private bool CrystalReportsFromContentPaneAllowed
        {
            get;
            set;
        }
        #endregion properties

        #region ISettings Members
        /// <summary>
        /// Gets or sets a value indicating whether this instance is usable.
        /// </summary>
        /// <value><c>true</c> if this instance is usable; otherwise, <c>false</c>.</value>
        public bool IsUsable
        {
            get
            {
                // Before a plugin loads, IsUsable and IsActive read false, DocumentTitle reads "",
                // XML reads null, and all setters are dropped.
                return (SelectedPlugin != null) && ((SelectedPlugin.IsUsable));
            }

            set
            {
                if (SelectedPlugin != null) SelectedPlugin.IsUsable = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
        public bool IsActive
        {
            get
            {
                return (SelectedPlugin != null) && ((SelectedPlugin.IsActive));
            }

            set
            {
                if (SelectedPlugin != null) SelectedPlugin.IsActive = value;
            }
        }

        /// <summary>
        /// Gets the name of the document.
        /// </summary>
        /// <value>The name of the document.</value>
        public string DocumentTitle
        {
            get
            {
                // Returns an empty string, not null, when no plugin is loaded.
                return SelectedPlugin == null ? "" : SelectedPlugin.DocumentTitle;
            }

            set
            {
                if (SelectedPlugin != null) SelectedPlugin.DocumentTitle = value;
            }
        }

        /// <summary>
        /// Gets or sets the XML representation of this setting.
        /// </summary>
        /// <returns>The XML representation of this settings.</returns>
        public string XML
        {
            get
            {
                // Returns null, not an empty string, when no plugin is loaded.
                return SelectedPlugin == null ? null : SelectedPlugin.XML;
            }

            set
            {
                if (SelectedPlugin != null) SelectedPlugin.XML = value;
            }
        }

        /// <summary>
        /// Occurs when the settings are changed.
        /// </summary>
        public event EventHandler<SettingsChangedEventArguments> SettingsChanged;
        #endregion
    }
}
