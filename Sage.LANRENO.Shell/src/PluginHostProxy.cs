using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using Sage.LANRENO.Shell.Interfaces;
using Sage.LANRENO.ShellInterfaces;

namespace Sage.LANRENO.Shell
{
    /// <summary>
    /// Starts one plug-in host process (Sage.LANRENO.ShellPluginHost.exe, beside this assembly) per
    /// plug-in and loads the plug-in there through the host's <see cref="IPluginLoader"/>, reached over
    /// a .NET remoting IPC channel. The host is started as "&lt;exe&gt; &lt;channel name&gt; &lt;desktop process id&gt;";
    /// it publishes its loader at ipc://&lt;channel name&gt;/PluginLoader and then sets the named event
    /// &lt;channel name&gt; that this proxy created.
    /// </summary>
    public class PluginHostProxy : IPluginHostProxy
    {
        public const string HostFileName = "Sage.LANRENO.ShellPluginHost.exe";
        public const string PluginLoaderUri = "PluginLoader";
        private static readonly TimeSpan StartTimeout = TimeSpan.FromSeconds(30);
        private static readonly object _channelLock = new object();
        private static bool _channelRegistered;

        /// <summary>
        /// Only a host that prefers 32 bits is built; the setting is kept for callers.
        /// </summary>
        public bool Is64Bit { get; set; }

        public Plugin LoadPlugin(string assemblyName, string typeName, string[] arguments)
        {
            // The desktop needs a channel of its own: the host calls back into it for settings changes.
            lock (_channelLock)
            {
                if (!_channelRegistered)
                {
                    RegisterChannel("Sage.LANRENO.Shell." + Process.GetCurrentProcess().Id + "." + Guid.NewGuid().ToString("N"));
                    _channelRegistered = true;
                }
            }

            string channelName = "Sage.LANRENO.ShellPluginHost." + Guid.NewGuid().ToString("N");
            using (var ready = new EventWaitHandle(false, EventResetMode.ManualReset, channelName))
            {
                string hostFile = Path.Combine(Path.GetDirectoryName(typeof(PluginHostProxy).Assembly.Location), HostFileName);
                Process host;
                try
                {
                    host = Process.Start(new ProcessStartInfo(hostFile, channelName + " " + Process.GetCurrentProcess().Id) { UseShellExecute = false });
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(string.Format("The plug-in host {0} could not be started: {1}", hostFile, ex.Message));
                }
                DateTime deadline = DateTime.UtcNow + StartTimeout;
                while (!ready.WaitOne(100))
                {
                    if (host.HasExited || DateTime.UtcNow > deadline)
                    {
                        throw new ApplicationException(string.Format("The plug-in host {0} did not start.", hostFile));
                    }
                }
            }

            var loader = (IPluginLoader)Activator.GetObject(typeof(IPluginLoader), "ipc://" + channelName + "/" + PluginLoaderUri);
            try
            {
                return new Plugin(loader.LoadPlugin(assemblyName, typeName, arguments), loader);
            }
            catch
            {
                loader.Terminate();
                throw;
            }
        }

        /// <summary>
        /// Registers an IPC channel that serves the given port and accepts objects and delegates
        /// passed by reference.
        /// </summary>
        public static void RegisterChannel(string portName)
        {
            var properties = new Hashtable { { "portName", portName } };
            var serverProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
            ChannelServices.RegisterChannel(new IpcChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider), false);
        }
    }
}
