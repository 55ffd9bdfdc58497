using Sage.LANRENO.MvvmInfrastructure.Commands;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Sage.LANRENO.Shell.ViewModels
{
    /// <summary>
    /// Contains application logic to support the HostWebBrowserUserControl.
    /// Implementing the ISettings interface makes this view model eligible to have its state saved and restored as user
    /// preferences.
    /// </summary>
    internal class HostWebBrowserUserControlViewModel : Sage.UI.AppShell.ISettings, INotifyPropertyChanged
    {
        #region constructors
        /// <summary>
        /// Constructs a new instance of HostWebBrowserUserControlViewModel
        /// </summary>
        public HostWebBrowserUserControlViewModel()
        {
            // The command parameter must be the string array that Load expects.
            LoadCommand = new Utilities.DelegateCommand<string[]>(Load);
        }
        #endregion constructors

        #region methods

        /// <summary>
        /// Loads the child user control.
        /// </summary>
        private void Load()
        {
            // InitialURL and HomeURL are read when the queued action runs, not when Load is
            // called.
            System.Action action = () =>
            {
                // Every load builds a fresh child, so a refresh starts again at InitialURL rather
                // than the page last shown. Nothing here copies IsUsable, IsActive, DocumentTitle
                // or XML from the old child to the new one.
                ChildUserControl = new Views.HostWebBrowserChildUserControl(InitialURL, HomeURL);
                ChildUserControl.SettingsChanged += new EventHandler<Sage.UI.AppShell.SettingsChangedEventArguments>(ChildUserControl_SettingsChanged);
                View.Content = ChildUserControl;
            };

            // BeginInvoke queues the build on the view's dispatcher and returns at once, so the
            // child does not exist yet when Load returns. View must already be set, or this line
            // throws a NullReferenceException.
            View.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Loads the child user control.
        /// </summary>
        /// <param name="straArguments">the initial URL followed by the home URL</param>
        private void Load(string[] straArguments)
        {
            // The argument must be an array with at least two entries (initial URL, then home
            // URL). A null array or a shorter one throws, and extra entries are ignored.
            InitialURL = straArguments[0];
            HomeURL = straArguments[1];
            Load();
        }

        /// <summary>
        /// Handles the SettingsChanged event of the ChildUserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The <see cref="Sage.UI.AppShell.SettingsChangedEventArguments"/> instance containing the event data.</param>
        void ChildUserControl_SettingsChanged(object sender, Sage.UI.AppShell.SettingsChangedEventArguments args)
        {
            // Passes the child's event on with this view model as the sender and the same
            // arguments, so the shell sees the change as coming from the panel.
            if(SettingsChanged!=null)
                SettingsChanged(this, args);
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        private void Refresh()
        {
            Load();
        }
        #endregion methods

        #region properties

        /// <summary>
        /// Occurs when a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the property changed.
        /// </summary>
        /// <param name="strPropertyName">Name of the property.</param>
        private void RaisePropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }

        /// <summary>
        /// Gets the load command.
        /// </summary>
        public ICommand LoadCommand
        {
            get;
            private set;
        }

        RelayCommand _cmdRefreshCommandCommand = null;

        /// <summary>
        /// Gets the refresh command.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                // Built once on first access. It can always execute and ignores its parameter.
                return _cmdRefreshCommandCommand ?? (_cmdRefreshCommandCommand = new RelayCommand(o => { Refresh(); }, o => true));
            }
        }

        /// <summary>
        /// Gets or sets the view.
        /// </summary>
        /// <value>
        /// The view.
        /// </value>
        public HostWebBrowserUserControl View
        {
            get { return _view; }

            set
            {
                // Compares by reference, so PropertyChanged is raised only when a different view
                // is assigned.
                if (_view != value)
                {
                    _view = value;
                    RaisePropertyChanged("View");
                }
            }
        }
        private HostWebBrowserUserControl _view;

        /// <summary>
        /// Gets or sets the child user control.
        /// </summary>
        /// <value>
        /// The child user control.
        /// </value>
        Views.HostWebBrowserChildUserControl ChildUserControl { get; set; }

        /// <summary>
        /// Gets or sets the initial URL.
        /// </summary>
        /// <value>
        /// The initial URL.
        /// </value>
        string InitialURL { get; set; }

        /// <summary>
        /// Gets or sets the home URL.
        /// </summary>
        /// <value>
        /// The home URL.
        /// </value>
        string HomeURL { get; set; }

        #region Sage.UI.AppShell.ISettings Members

        /// <summary>
        /// Gets or sets a value indicating whether this instance is usable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is usable; otherwise, <c>false</c>.
        /// </value>
        public bool IsUsable
        {
            get
            {
                // Until the queued load has run, the getters of these ISettings members return
                // false or null, and the setters drop their values.
                if (ChildUserControl == null)
                    return false;
                else
                    return ChildUserControl.IsUsable;
            }
            set
            {
                if (ChildUserControl != null)
                    ChildUserControl.IsUsable = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsActive
        {
            get
            {
                if (ChildUserControl == null)
                    return false;
                else
                    return ChildUserControl.IsActive;
            }
            set
            {
                if (ChildUserControl != null)
                    ChildUserControl.IsActive = value;
            }
        }

        /// <summary>
        /// Gets or sets the document title.
        /// </summary>
        /// <value>
        /// The document title.
        /// </value>
        public string DocumentTitle
        {
            get
            {
                if (ChildUserControl == null)
                    return null;
                else
                    return ChildUserControl.DocumentTitle;
            }
            set
            {
                if (ChildUserControl != null)
                    ChildUserControl.DocumentTitle = value;
            }
        }

        /// <summary>
        /// Gets or sets the XML that holds the user control's state.
        /// </summary>
        /// <value>
        /// The XML.
        /// </value>
        public string XML
        {
            get
            {
                if (ChildUserControl == null)
                    return null;
                else
                    return ChildUserControl.XML;
            }
            set
            {
                if (ChildUserControl != null)
                    ChildUserControl.XML = value;
            }
        }

        /// <summary>
        /// Occurs when the settings of the child user control change.
        /// </summary>
        public event EventHandler<Sage.UI.AppShell.SettingsChangedEventArguments> SettingsChanged;
        #endregion Sage.UI.AppShell.ISettings Members

        #endregion properties

    }

}
