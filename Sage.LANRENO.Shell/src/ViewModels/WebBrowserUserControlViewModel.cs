/*
 * Hosts a web browser control that is loaded as a plugin and forwards its settings to the shell
 * through ISettings. Construction stores the start and home URLs and loads at once. Load, which
 * LoadCommand also runs, asks a PluginHostProxy to create the plugin from AssemblyName and
 * ClassName and passes it both URLs. Assigning SelectedPlugin routes the plugin's SettingsChanged
 * events to this object's SettingsChanged event and exposes the plugin's view. The ISettings
 * properties forward to the current plugin, and OnWindowClosed disposes it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using Sage.UI.AppShell;

using Sage.LANRENO.ShellInterfaces;
using Sage.LANRENO.Shell.Utilities;

namespace Sage.LANRENO.Shell.ViewModels {
	internal class WebBrowserUserControlViewModel : ISettings, INotifyPropertyChanged {
		private Plugin _piSelectedPlugin = null;
		private System.Windows.FrameworkElement _view;

		public WebBrowserUserControlViewModel(string strInitialURL,string strHomeURL) {
			InitialURL = strInitialURL;
			HomeURL = strHomeURL;
			LoadCommand = new DelegateCommand(Load);
			Load();
		}

		#region methods

		private void Load() {
			try {
				// Bitness is fixed at 32, so Is64Bit is false and the proxy is asked for a 32-bit
				// host.
				PluginHostProxy pluginHostProxy = new PluginHostProxy { Is64Bit = (Bitness == 64) };
				SelectedPlugin = pluginHostProxy.LoadPlugin(AssemblyName,ClassName,new string[] { InitialURL,HomeURL });
			}
			catch (Exception exception) {
				MessageBox.Show(exception.ToString(),"Error",MessageBoxButton.OK,MessageBoxImage.Error);
			}
		}

		public void OnWindowClosed() {
			if (SelectedPlugin != null) {
				try {
					// Disposal errors are ignored, so the plugin cannot stop the window from
					// closing.
					SelectedPlugin.Dispose();
				}
				catch { }
			}
		}

		#endregion

		#region event handlers

		public event PropertyChangedEventHandler PropertyChanged;
		private void RaisePropertyChanged(string strPropertyName) {
			if (PropertyChanged != null) PropertyChanged(this,new PropertyChangedEventArgs(strPropertyName));
		}

		#endregion

		#region properties

		public ICommand LoadCommand { get; private set; }

		public SettingsChangedEventProxy SettingsChangedEventProxy { get; set; }

		public Plugin SelectedPlugin {
			set {
				// A reload disposes the plugin it replaces, which ends that plugin's host. Errors
				// are swallowed, as on close, so a host that already ended does not stop the reload.
				if (_piSelectedPlugin != null) {
					try {
						_piSelectedPlugin.Dispose();
					}
					catch { }
				}
				_piSelectedPlugin = value;
				SettingsChangedEventProxy = new SettingsChangedEventProxy();
				// Events go from the plugin to the proxy and then to
				// SettingsChangedEventProxy_SettingsChanged, which re-raises them as this object's
				// SettingsChanged carrying the settings XML.
				_piSelectedPlugin.SettingsChanged += SettingsChangedEventProxy.HandleSettingsChangedEvent;
				SettingsChangedEventProxy.SettingsChanged += SettingsChangedEventProxy_SettingsChanged;
				RaisePropertyChanged("SelectedPlugin");
				// The plugin's own view becomes the bindable View, which notifies only when it
				// differs from the current one.
				View = _piSelectedPlugin.View;
			}
			get {
				return _piSelectedPlugin;
			}
		}

		private void SettingsChangedEventProxy_SettingsChanged(string strSettingsXML) {
			if (SettingsChanged != null) {
				SettingsChanged(this,new SettingsChangedEventArguments(strSettingsXML));
			}
		}

		public FrameworkElement View {
			get { return _view; }
			set {
				if (_view != value) {
					_view = value;
					RaisePropertyChanged("View");
				}
			}
		}

		/// <summary>
		/// Together with ClassName, this names the type that Load asks the plugin host to create.
		/// </summary>
		public string AssemblyName {
			get { return "Sage.LANRENO.Shell"; }
		}

		public string ClassName {
			get { return "Sage.LANRENO.Shell.Plugins.HostWebBrowserUserControlPlugin"; }
		}

		private string InitialURL { get; set; }

		private string HomeURL { get; set; }

		public int Bitness { get { return 32; } }

		/// <summary>
		/// While no plugin is loaded, these properties read as defaults (false, empty or null) and
		/// ignore writes.
		/// </summary>
		public bool IsUsable {
			get { return (SelectedPlugin == null) ? false : SelectedPlugin.IsUsable; }
			set { if (SelectedPlugin != null) SelectedPlugin.IsUsable = value; }
		}

		public bool IsActive {
			get { return (SelectedPlugin == null) ? false : SelectedPlugin.IsActive; }
			set { if (SelectedPlugin != null) SelectedPlugin.IsActive = value; }
		}

		public string DocumentTitle {
			get { return (SelectedPlugin == null) ? "" : SelectedPlugin.DocumentTitle; }
			set { if (SelectedPlugin != null) SelectedPlugin.DocumentTitle = value; }
		}

		public string XML {
			get { return (SelectedPlugin == null) ? null : SelectedPlugin.XML; }
			set { if (SelectedPlugin != null) SelectedPlugin.XML = value; }
		}

		public event EventHandler<SettingsChangedEventArguments> SettingsChanged;

		#endregion
	}
}
