namespace Sage.Desktop
{
    using System.Linq;

    using Sage.Configuration;
    using Sage.Diagnostics;

    /// <summary>
    /// Container for ExtensionSet objects. 
    /// </summary>    
    internal class ExtensionSet : IExtensionSet
    {
        private string _key;
        private string _path;

        /// <summary>
        /// Constructor for the extension set.
        /// </summary>
        /// <param name="Key">The key of the extension.</param>
        /// <param name="Path">.</param>
        public ExtensionSet(string Key, string Path)
        {
            // Both parts must be non-empty, so an entry stored with an empty path makes this
            // constructor throw.
            ArgumentValidator.ValidateNonEmptyString(Key, "key", "Sage.Desktop.ExtensionSet");
            ArgumentValidator.ValidateNonEmptyString(Path, "path", "Sage.Desktop.ExtensionSet");
            _key = Key;
            _path = Path;
        }

        /// <summary>
        /// Instantiates the set from the keyValue Set
        /// </summary>
        /// <param name="keyValueSet">The key value set for the desktop extension</param>
        public ExtensionSet(IKeyValueSet keyValueSet)
        {
            // Same rules as the string constructor, read from a stored key/value pair: Key becomes
            // the key and Value the path.
            ArgumentValidator.ValidateNonNullReference(keyValueSet, "keyValueSet", "Sage.Desktop.ExtensionSet");
            ArgumentValidator.ValidateNonEmptyString(keyValueSet.Key, "key", "Sage.Desktop.ExtensionSet");
            ArgumentValidator.ValidateNonEmptyString(keyValueSet.Value, "path", "Sage.Desktop.ExtensionSet");

            _key = keyValueSet.Key;
            _path = keyValueSet.Value;
        }

        /// <summary>
        /// Retrieves the desktop extension Key.
        /// </summary>
        public string Key
        {
            get
            {
                return _key;
            }
        }

        /// <summary>
        /// Retrieves the desktop extension Path.
        /// </summary>
        public string Path
        {
            get
            {
                return _path;
            }
        }
    }
}
