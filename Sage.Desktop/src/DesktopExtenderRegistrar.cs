namespace Sage.Desktop
{
    /// <summary>
    /// Specialized extension registrar for Desktop Extenders.
    /// </summary>
    internal class DesktopExtenderRegistrar : ExtensionRegistrarBase
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public DesktopExtenderRegistrar()
            : base()
        {
        }

        /// <summary>
        /// Gets the registry path for Desktop Extenders
        /// </summary>
        protected override string DataPath
        {
            get
            {
                // Extender entries are kept under this path; the name differs from the
                // "DesktopExtenders" string that GetRegistrar switches on.
                return "Extenders";
            }
        }
    }
}
