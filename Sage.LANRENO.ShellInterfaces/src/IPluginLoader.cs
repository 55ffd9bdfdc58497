using System.Runtime.Remoting.Messaging;

namespace Sage.LANRENO.ShellInterfaces
{
    /// <summary>
    /// Interface for the loading of plugins in separate AppDomains
    /// </summary>
    public interface IPluginLoader
    {
        /// <summary>
        /// Load a plugin in a separate AppDomain and return a MarshallablePlugin
        /// </summary>
        /// <param name="strAssemblyName">Name or path of assembly to load</param>
        /// <param name="strTypeName">Full type name of class implementing plugin</param>
        /// <param name="straArgument">A list of arguments to be passed</param>
        MarshallablePlugin LoadPlugin(string strAssemblyName, string strTypeName, string[] straArgument);
        /// <summary>
        /// Stop running plugins and close the AppDomain
        /// </summary>
        [OneWay]
        void Terminate(); // OneWay means that we don't wait for this to respond;
    }
}
