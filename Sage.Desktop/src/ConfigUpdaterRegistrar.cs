namespace Sage.Desktop
{
    /// <summary>
    /// Specialized extension registrar for Configuration Updaters.
    /// </summary>
    internal class ConfigUpdaterRegistrar : ExtensionRegistrarBase
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ConfigUpdaterRegistrar()
            : base()
        {
        }

        /// <summary>
        /// Gets the registry path for Configuration Updates
        /// </summary>
        protected override string DataPath
        {
            get
            {
                // Registered extensions of this kind are stored under this path in the shared
                // "Extensions" table; changing it hides earlier registrations.
                return "ConfigurationUpdaters";
            }
        }
    }
}
