namespace Sage.Desktop
{
    using System.Collections;

    /// <summary>
    /// Implementation of IModuleCollection
    /// </summary>
    internal class ModuleCollection : ArrayList, IModuleCollection
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ModuleCollection()
        {
        }

        /// <summary>
        /// Does the module exist in the collection
        /// </summary>
        /// <param name="id">The unique id of the module.</param>
        /// <returns>True iff the module with the given id exists in the collection.</returns>
        public bool Contains(string id)
        {
            foreach (IModule module in this)
            {
                // Ids are compared ignoring case, so "Mod1" and "MOD1" count as the same module.
                if (string.Compare(module.Id, id, true) == 0)
                {
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Add a new module to the collection.
        /// </summary>
        /// <param name="module">New module to add.</param>
        public void Add(IModule module)
        {
            base.Add(module);
        }

        /// <summary>
        /// Find a module based on the passed in id.
        /// </summary>
        /// <param name="id">The unique id of the module.</param>
        /// <returns>A module represented by the id or null of the product doesn't exists.</returns>
        public IModule Find(string id)
        {
            // Returns the first case-insensitive match; null when none matches.
            foreach (IModule module in this)
            {
                if (string.Compare(module.Id, id, true) == 0)
                {
                    return module;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes a module with a given id from the collection
        /// </summary>
        /// <param name="id">The unique id of the module to remove.</param>
        public void Remove(string id)
        {
            foreach (IModule module in this)
            {
                // Only the first match is removed; the loop stops at once, as changing an
                // ArrayList during foreach would throw.
                if (string.Compare(module.Id, id, true) == 0)
                {
                    base.Remove(module);
                    break;
                }
            }
        }
    }
}
