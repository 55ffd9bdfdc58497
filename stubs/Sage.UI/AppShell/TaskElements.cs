// Stand-in for the task catalogue contracts of the maker's UI library (Sage.UI.AppShell): task
// elements (tasks and folders), ordered element lists, provider folders and the task provider.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Sage.UI.AppShell
{
    public enum TaskType
    {
        Normal,
        StartUp,
        SecondStartup
    }

    public interface ITaskElement
    {
        /// <summary>Reads the element's settings from its &lt;TaskInfo&gt; XML.</summary>
        void InitializeFromXml(IAppShell appShell, string xml);
    }

    public interface ITask : ITaskElement
    {
        string ID { get; set; }
        string ShortName { get; set; }
        string LongName { get; set; }
        /// <summary>What the task opens, e.g. "Web Address: &lt;url&gt;" or "Crystal Report: &lt;file&gt;".</summary>
        string TypeDescription { get; }
        /// <summary>&lt;Task ActivationType Assembly Type&gt;&lt;TaskInfo ID=… …/&gt;&lt;/Task&gt;</summary>
        string Xml { get; }
        TaskType TaskType { get; set; }
        bool Enabled { get; }
        bool Visible { get; }
        bool IsTopLevelMenuItem { get; }
        bool IsPrimaryApplication { get; }
        IList DisabledReasons { get; }
        event EventHandler EnabledChanged;
        event EventHandler VisibleChanged;
        void Execute();
    }

    public interface ITaskElements : IEnumerable<ITaskElement>
    {
        int Count { get; }
        void Add(ITaskElement element);
        void Remove(ITaskElement element);
    }

    public interface ITaskFolder : ITaskElement
    {
        string ID { get; }
        string Name { get; }
        bool Visible { get; }
        bool Enabled { get; }
        bool IsTopLevelMenuItemFolder { get; }
        ITaskElements SubElements { get; }
        event EventHandler FolderContentsChanged;
    }

    public interface ITaskProvider
    {
        void Iniitialize(IAppShell appshell);
        ITaskElements Tasks { get; }
    }

    /// <summary>Elements in the order they were added.</summary>
    public class TaskElements : ITaskElements
    {
        private readonly List<ITaskElement> _elements = new List<ITaskElement>();

        public int Count
        {
            get { return _elements.Count; }
        }

        public void Add(ITaskElement element)
        {
            _elements.Add(element);
        }

        public void Remove(ITaskElement element)
        {
            _elements.Remove(element);
        }

        public IEnumerator<ITaskElement> GetEnumerator()
        {
            return _elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A folder of task elements; from XML it reads the TaskInfo attributes ID, Name and Visible.</summary>
    public class TaskFolder : ITaskFolder
    {
        public TaskFolder()
        {
            Visible = true;
            Enabled = true;
            SubElements = new TaskElements();
        }

        public string ID { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public bool IsTopLevelMenuItemFolder { get; set; }

        public ITaskElements SubElements { get; protected set; }

        public event EventHandler FolderContentsChanged;

        public virtual void InitializeFromXml(IAppShell appShell, string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            XmlElement info = document.DocumentElement;
            ID = info.GetAttribute("ID");
            Name = info.GetAttribute("Name");
            Visible = !string.Equals(info.GetAttribute("Visible"), "false", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>The folder holding one task provider's elements, named by the provider.</summary>
    public class TaskProviderFolder : TaskFolder
    {
        public TaskProviderFolder(string name, TaskElements elements)
        {
            ID = name;
            Name = name;
            IsTopLevelMenuItemFolder = true;
            SubElements = elements ?? new TaskElements();
        }

        /// <summary>The folder needs nothing from the shell.</summary>
        public void Initialize(IAppShell appShell)
        {
        }
    }
}
