/*
 * A remoting object in the plug-in host that the desktop calls across the boundary. LoadPlugin
 * runs on the host's UI thread through the dispatcher. There it loads the assembly, creates the
 * named type as an ILocalPlugin and builds its window. It returns the plug-in's settings with the
 * window adapted to a contract for the other side. Terminate queues application shutdown on that
 * thread without waiting for it.
 */
using System;
using System.AddIn.Pipeline;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Sage.LANRENO.ShellInterfaces;

namespace Sage.LANRENO.ShellPluginHost
{
    /// <summary>
    /// Creates plug-ins on the host's UI thread and hands them to the desktop.
    /// </summary>
    internal class PluginLoader : MarshalByRefObject, IPluginLoader
    {
        private readonly Dispatcher _dispatcher;

        public PluginLoader(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public override object InitializeLifetimeService()
        {
            // Lives as long as the host.
            return null;
        }

        public MarshallablePlugin LoadPlugin(string strAssemblyName, string strTypeName, string[] straArgument)
        {
            try
            {
                return _dispatcher.Invoke(() =>
                {
                    var plugin = (ILocalPlugin)Activator.CreateInstance(Assembly.Load(strAssemblyName).GetType(strTypeName, true));
                    FrameworkElement window = plugin.CreateWindow(straArgument);
                    return new MarshallablePlugin(plugin.Settings, FrameworkElementAdapters.ViewToContractAdapter(window));
                });
            }
            catch (Exception ex)
            {
                // Reflection wraps constructor failures in TargetInvocationException, so the inner
                // exception supplies the message when there is one.
                Exception cause = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                // Only the message crosses to the desktop, which shows it.
                throw new ApplicationException(string.Format("The plug-in {0} could not be loaded: {1}", strTypeName, cause.Message));
            }
        }

        public void Terminate()
        {
            _dispatcher.BeginInvoke(new Action(() => Application.Current.Shutdown()));
        }
    }
}
