using System;
using System.Xml.Linq;
using Sage.LANRENO.Desktop.Core.Helpers;
using Sage.UI.AppShell;

namespace Sage.LANRENO.Desktop.Core.Entities
{
    /// <summary>
    /// A task folder as the desktop shows it; every member reads the source folder, and
    /// SubElements is the folder's own live collection.
    /// </summary>
    public class TaskFolderInfo
    {
        private readonly ITaskFolder _folder;

        /// <summary>
        /// An empty folder, used as a placeholder.
        /// </summary>
        public TaskFolderInfo()
            : this(new TaskFolder())
        {
        }

        public TaskFolderInfo(ITaskFolder folder)
        {
            ValidateParameter.IsNotNull(folder, "folder");
            _folder = folder;
        }

        public string ID
        {
            get { return _folder.ID; }
        }

        public string Name
        {
            get { return _folder.Name; }
        }

        public bool Enabled
        {
            get { return _folder.Enabled; }
        }

        public bool Visible
        {
            get { return _folder.Visible; }
        }

        public bool IsTopLevelMenuItemFolder
        {
            get { return _folder.IsTopLevelMenuItemFolder; }
        }

        public ITaskElements SubElements
        {
            get { return _folder.SubElements; }
        }

        /// <summary>
        /// The folder in the TaskInfo form a folder is read from.
        /// </summary>
        public string Xml
        {
            get
            {
                return new XElement("TaskInfo",
                    new XAttribute("ID", ID ?? string.Empty),
                    new XAttribute("Name", Name ?? string.Empty),
                    new XAttribute("Visible", Visible ? "true" : "false")).ToString(SaveOptions.DisableFormatting);
            }
        }

        public event EventHandler FolderContentsChanged
        {
            add { _folder.FolderContentsChanged += value; }
            remove { _folder.FolderContentsChanged -= value; }
        }
    }
}
