namespace Sage.Desktop
{
    using System;
    using System.Linq;

    using Sage.Configuration;
    using Sage.Diagnostics;
    
    /// <summary>
    /// Provides common functionality among registrars
    /// </summary>
    internal class RegistrarBase
    {
        /// <summary>
        /// String Literal constants used to represent registry paths.
        /// </summary>
        protected const string _applicationPath = "Common Desktop\\Extensions";
        /// <summary>
        /// Same path and table as DesktopRegistrar, so every extension type and the desktop list
        /// share one table.
        /// </summary>
        protected const string _dataTable = "Extensions";

        /// <summary>
        /// Default constructor
        /// </summary>
        public RegistrarBase()
        {            
        }

        /// <summary>
        /// Registers a new key value for the registry.
        /// </summary>
        /// <param name="key">The key of the data item.</param>
        /// <param name="extensionValue">The value of the data item.</param>
        /// <param name="dataPath">The path of the data item.</param>
        protected void RegisterExtension(string key, string extensionValue, string dataPath)
        {
            // Setting an existing key replaces its value without a check.
            DataRegistry.CreateKeyedValueSet(DataScope.LocalMachine, _applicationPath, _dataTable).SetValue(dataPath, key, extensionValue);
        }

        protected void UnRegisterExtension(string key, string dataPath)
        {
            IKeyedValues registry = DataRegistry.CreateKeyedValueSet(DataScope.LocalMachine, _applicationPath, _dataTable);
            // Checked first so that removing an unknown key is a no-op.
            if (registry.Contains(dataPath, key))
            {
                registry.RemoveKey(dataPath, key);
            }
        }

        /// <summary>
        /// Reserves a key for a Desktop Extension.
        /// </summary>
        /// <param name="key">Unique identifier for the desktop.</param>
        protected void RegisterKey(string key, string dataPath)
        {
            // Creates the key with no value, the same way desktops are registered.
            DataRegistry.CreateKeyedValueSet(DataScope.LocalMachine, _applicationPath, _dataTable).CreateKey(dataPath, key);
        }

        /// <summary>
        /// Gets a list of registered desktop extensions
        /// </summary>
        /// <returns>A list of all registered extensions under the given path; empty if none are registered.</returns>
        protected IExtensionSet[] GetRegisteredExtensions(string DataPath)
        {
            IExtensionSet[] retVal = null;
            IKeyedValues kvs = DataRegistry.CreateKeyedValueSet(DataScope.LocalMachine, _applicationPath, _dataTable);
            // Keys reserved without a value (RegisterKey) are not extensions and are passed over.
            IKeyValueSet[] keyValues = kvs.GetAllKeyValueSets(DataPath).Where(keyValue => !string.IsNullOrEmpty(keyValue.Value)).ToArray();

            // Sized to the table's count, so an empty path gives an empty array, never null.
            retVal = new IExtensionSet[keyValues.Length];
           
            if (keyValues.Length != 0)
            {
                for (int i = 0; i < keyValues.Length; i++)
                {
                    // Each listed entry has a value; an empty key would still make ExtensionSet
                    // throw and the whole call fail.
                    retVal[i] = new ExtensionSet(keyValues[i].Key, keyValues[i].Value);
                }
            }

            return retVal;
        }
    }
}
