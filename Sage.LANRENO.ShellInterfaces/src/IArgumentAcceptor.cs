namespace Sage.LANRENO.ShellInterfaces
{
    /// <summary>
    /// Allows arguments to be set for plugins and plugin loaders
    /// </summary>
    public interface IArgumentAcceptor
    {
        /// <summary>
        /// Set arguments
        /// </summary>
        string[] Arguments { get; set; }
    }
}
