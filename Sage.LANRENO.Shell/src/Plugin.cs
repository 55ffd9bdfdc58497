using System;
using System.AddIn.Pipeline;
using System.Windows;
using Sage.LANRENO.ShellInterfaces;
using Sage.UI.AppShell;

namespace Sage.LANRENO.Shell
{
    /// <summary>
    /// The desktop's side of a plug-in running in a host process: its window and its settings,
    /// relayed to the host's <see cref="MarshallablePlugin"/>. Dispose ends the host.
    /// </summary>
    public class Plugin : IDisposable
    {
        private readonly MarshallablePlugin _plugin;
        private IPluginLoader _loader;
        private FrameworkElement _view;

        internal Plugin(MarshallablePlugin plugin, IPluginLoader loader)
        {
            _plugin = plugin;
            _loader = loader;
        }

        /// <summary>
        /// The host's window shown in this process; made on first use, on the calling (UI) thread.
        /// </summary>
        public FrameworkElement View
        {
            get
            {
                if (_view == null && _loader != null)
                {
                    _view = FrameworkElementAdapters.ContractToViewAdapter(_plugin.Window);
                }
                return _view;
            }
        }

        public bool IsUsable
        {
            get { return _plugin.GetSettingsIsUsable(); }
            set { _plugin.SetSettingsIsUsable(value); }
        }

        public bool IsActive
        {
            get { return _plugin.GetSettingsIsActive(); }
            set { _plugin.SetSettingsIsActive(value); }
        }

        public string DocumentTitle
        {
            get { return _plugin.GetSettingsDocumentTitle(); }
            set { _plugin.SetSettingsDocumentTitle(value); }
        }

        public string XML
        {
            get { return _plugin.GetSettingsXML(); }
            set { _plugin.SetSettingsXML(value); }
        }

        /// <summary>
        /// Handlers are passed to the host; they must be methods of objects the host can call back
        /// (a <see cref="SettingsChangedEventProxy"/>).
        /// </summary>
        public event EventHandler<SettingsChangedEventArguments> SettingsChanged
        {
            add { _plugin.SettingsChanged += value; }
            remove { _plugin.SettingsChanged -= value; }
        }

        public void Dispose()
        {
            IPluginLoader loader = _loader;
            _loader = null;
            _view = null;
            if (loader != null)
            {
                loader.Terminate();
            }
        }
    }
}
