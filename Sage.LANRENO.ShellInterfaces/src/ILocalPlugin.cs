using System.Windows;
using Sage.UI.AppShell;

namespace Sage.LANRENO.ShellInterfaces
{
    /// <summary>
    /// Interface for plugins that run in the host AppDomain
    /// </summary>
    public interface ILocalPlugin
    {
        /// <summary>
        /// Right now this is used to add a window for plugins that
        /// actually have UI so that they are in the same STA thread
        /// as the host UI, but this could be used for APIs to extend
        /// arguments in other places
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        FrameworkElement CreateWindow(string[] arguments);
        /// <summary>
        /// Local settings object to get the settings directly
        /// </summary>
        ISettings Settings { get; set; }
    }
}
