namespace Sage.LANRENO.Shell.Interfaces
{
    /// <summary>
    /// Starts a plug-in in a plug-in host process.
    /// </summary>
    public interface IPluginHostProxy
    {
        bool Is64Bit { get; set; }

        /// <summary>
        /// Loads the type from the assembly in a new host, hands it the arguments and returns the
        /// plug-in; failures arrive as <see cref="System.ApplicationException"/> with a readable message.
        /// </summary>
        Plugin LoadPlugin(string assemblyName, string typeName, string[] arguments);
    }
}
