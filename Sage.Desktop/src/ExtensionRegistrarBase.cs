namespace Sage.Desktop
{
    using System.Diagnostics.CodeAnalysis;

   using Sage.Configuration;
   using Sage.Diagnostics;

    /// <summary>
    /// Class to publish, query, and remove extensions to a registered desktop.
    /// </summary>    
    internal class ExtensionRegistrarBase : RegistrarBase, IExtensionRegistrar
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ExtensionRegistrarBase()
            : base()
        {
        }

        /// <summary>
        /// Gets the extension path.
        /// </summary>
        protected virtual string DataPath
        {
            get
            {
                // Fallback path for the base class used directly; every registrar built by
                // GetRegistrar overrides it.
                return "InvalidExtensions";
            }
        }

        /// <summary>
        /// Register a specific desktop extension.
        /// </summary>
        /// <param name="Key">The extension key.</param>
        /// <param name="Path">.</param>
        public void RegisterExtension(string Key, string Path)
        {
            // Both arguments must be non-empty; the path is stored as the value under the key.
            ArgumentValidator.ValidateNonEmptyString(Key, "Key", "Sage.Desktop.ExtensionRegistrar");
            ArgumentValidator.ValidateNonEmptyString(Path, "Path", "Sage.Desktop.ExtensionRegistrar");

            // Setting an existing key overwrites its path, so a key holds one path at a time.
            RegisterExtension(Key, Path, this.DataPath);
        }

        /// <summary>
        /// UnRegister a specific desktop extension.
        /// </summary>
        /// <param name="Key">extension Id</param>
        public void UnRegisterExtension(string Key)
        {
            ArgumentValidator.ValidateNonEmptyString(Key, "Key", "Sage.Desktop.ExtensionRegistrar");

            // Removing a key that is not registered does nothing, as RegistrarBase checks first.
            UnRegisterExtension(Key, this.DataPath);
        }

        /// <summary>
        /// Gets a list of registered desktop extensions
        /// </summary>
        /// <returns>A list of all registered extensions; empty if none are registered.</returns>
        public IExtensionSet[] GetRegisteredExtensions()
        {
            return GetRegisteredExtensions(this.DataPath);
        }
    }
}
