using System.Xml;
using Sage.UI.AppShell;

namespace Sage.LANRENO.Desktop.Core.Entities
{
    /// <summary>
    /// One favourite: a task and the name it is shown under.
    /// </summary>
    public class FavoritesItem
    {
        private string _name;

        public FavoritesItem(ITask task)
        {
            Task = task;
        }

        public ITask Task { get; private set; }

        /// <summary>
        /// Until a name is set, the name saved with the task (TaskInfo/@ReferenceName of its XML),
        /// else the task's short name.
        /// </summary>
        public string Name
        {
            get { return _name ?? NameFromTask(); }
            set { _name = value; }
        }

        private string NameFromTask()
        {
            if (Task == null)
            {
                return null;
            }

            var document = new XmlDocument();
            document.LoadXml(Task.Xml);
            var referenceName = document.SelectSingleNode("/Task/TaskInfo/@ReferenceName");
            return referenceName != null && referenceName.Value.Length > 0 ? referenceName.Value : Task.ShortName;
        }
    }
}
