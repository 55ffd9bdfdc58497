namespace Sage.Desktop
{
    /// <summary>
    /// Specialized extension registrar for Home Page Folders.
    /// </summary>
    internal class HomePageFolderRegistrar : ExtensionRegistrarBase
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public HomePageFolderRegistrar()
            : base()
        {
        }

        /// <summary>
        /// Gets the registry path for Homepage folders
        /// </summary>
        protected override string DataPath
        {
            // Home page folders are stored under this path; the GetRegistrar name
            // "HomePageFolders" matches it.
            get
            {
                return "HomePageFolders";
            }
        }
    }
}
