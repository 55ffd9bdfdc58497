namespace Sage.Desktop
{
    /// <summary>
    /// Specialized extension registrar for Help Systems.
    /// </summary>
    internal class HelpRegistrar : ExtensionRegistrarBase
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public HelpRegistrar() : base()
        {
        }

        /// <summary>
        /// Gets the registry path for Help Systems
        /// </summary>
        protected override string DataPath
        {
            // Help systems are stored under this path in the shared extension table.
            get
            {
                return "HelpFolders";
            }
        }
    }
}
