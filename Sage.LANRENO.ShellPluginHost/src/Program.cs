using System;
using System.Runtime.Remoting;
using System.Threading;
using System.Windows;
using Sage.LANRENO.Shell;
using Sage.LANRENO.ShellInterfaces;

namespace Sage.LANRENO.ShellPluginHost
{
    /// <summary>
    /// Started by <see cref="PluginHostProxy"/> as "Sage.LANRENO.ShellPluginHost.exe &lt;channel name&gt;
    /// &lt;desktop process id&gt;": serves a <see cref="PluginLoader"/> on the IPC channel of that name,
    /// tells the desktop through the named event of that name that it is ready, and runs until the
    /// loader is told to terminate.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: Sage.LANRENO.ShellPluginHost <channel name> <desktop process id>");
                return 1;
            }
            var application = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            PluginHostProxy.RegisterChannel(args[0]);
            RemotingServices.Marshal(new PluginLoader(application.Dispatcher), PluginHostProxy.PluginLoaderUri, typeof(IPluginLoader));
            EventWaitHandle ready;
            if (EventWaitHandle.TryOpenExisting(args[0], out ready))
            {
                ready.Set();
                ready.Dispose();
            }
            return application.Run();
        }
    }
}
