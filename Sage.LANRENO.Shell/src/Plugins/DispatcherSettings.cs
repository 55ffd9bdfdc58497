/*
 * Wraps another ISettings so that every property read and write runs synchronously on the given
 * Dispatcher's thread. The caller blocks until the call finishes there, and reads return the value
 * found on that thread. The wrapped object's SettingsChanged is raised again with the wrapper as
 * sender, so listeners see the object they subscribed to.
 */
using System;
using System.Windows.Threading;
using Sage.UI.AppShell;

namespace Sage.LANRENO.Shell.Plugins
{
    /// <summary>
    /// Passes settings calls, which arrive on remoting threads, to the plug-in's UI thread.
    /// </summary>
    internal class DispatcherSettings : ISettings
    {
        private readonly ISettings _settings;
        private readonly Dispatcher _dispatcher;

        public DispatcherSettings(ISettings settings, Dispatcher dispatcher)
        {
            _settings = settings;
            _dispatcher = dispatcher;
            // The forwarding handler runs on whatever thread the wrapped object raises its event
            // from; it is not passed through the dispatcher.
            _settings.SettingsChanged += (sender, args) => SettingsChanged?.Invoke(this, args);
        }

        public bool IsUsable
        {
            get { return _dispatcher.Invoke(() => _settings.IsUsable); }
            set { _dispatcher.Invoke(() => _settings.IsUsable = value); }
        }

        public bool IsActive
        {
            get { return _dispatcher.Invoke(() => _settings.IsActive); }
            set { _dispatcher.Invoke(() => _settings.IsActive = value); }
        }

        public string DocumentTitle
        {
            get { return _dispatcher.Invoke(() => _settings.DocumentTitle); }
            set { _dispatcher.Invoke(() => _settings.DocumentTitle = value); }
        }

        public string XML
        {
            get { return _dispatcher.Invoke(() => _settings.XML); }
            set { _dispatcher.Invoke(() => _settings.XML = value); }
        }

        public event EventHandler<SettingsChangedEventArguments> SettingsChanged;
    }
}
