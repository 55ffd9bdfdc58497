/*
 * Read-only holder for a task's key, path and category, all checked once in the constructor and
 * exposed only through getters.
 */
namespace Sage.Desktop
{
    using Sage.Diagnostics;

    internal class TaskInfoSet : ITaskInfoSet
    {
        /// <summary>
        /// These fields are set only in the constructor, so each property returns a value that
        /// passed validation.
        /// </summary>
        private string _key;
        private string _path;
        private string _category;

        /// <summary>
        /// Creates a new TaskInfoSet object.
        /// </summary>
        /// <param name="key">.</param>
        /// <param name="path">.</param>
        /// <param name="category">Category the task</param> 
        public TaskInfoSet( string key, string path, string category)
        {
            // All three values must be non-empty; the first empty one throws, naming that
            // parameter and the TaskProviderInfoInfo source.
            ArgumentValidator.ValidateNonEmptyString(key, "key", "Sage.Desktop.TaskProviderInfoInfo");
            ArgumentValidator.ValidateNonEmptyString(path, "path", "Sage.Desktop.TaskProviderInfoInfo");
            ArgumentValidator.ValidateNonEmptyString(category, "category", "Sage.Desktop.TaskProviderInfoInfo");

            _key = key;
            _path = path;
            _category = category;
        }

        public string Key
        {
            get
            {
                return _key;
            }
        }

        public string Path
        {
            get
            {
                return _path;
            }
        }

        public string Category
        {
            get
            {
                return _category;
            }
        }
    }
}
