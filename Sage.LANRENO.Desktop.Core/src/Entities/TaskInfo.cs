using System;
using System.Collections;
using Sage.LANRENO.Desktop.Core.Helpers;
using Sage.UI.AppShell;

namespace Sage.LANRENO.Desktop.Core.Entities
{
    /// <summary>
    /// A task as the desktop shows it: reads pass through to the source task, while Xml and
    /// ReferenceName may be given values of their own that do not change the source task.
    /// </summary>
    public class TaskInfo : ITask
    {
        private string _xml;

        public TaskInfo(ITask task)
        {
            ValidateParameter.IsNotNull(task, "task");
            SourceTask = task;
        }

        public ITask SourceTask { get; private set; }

        public string ID
        {
            get { return SourceTask.ID; }
            set { SourceTask.ID = value; }
        }

        public string ShortName
        {
            get { return SourceTask.ShortName; }
            set { SourceTask.ShortName = value; }
        }

        public string LongName
        {
            get { return SourceTask.LongName; }
            set { SourceTask.LongName = value; }
        }

        public string TypeDescription
        {
            get { return SourceTask.TypeDescription; }
        }

        /// <summary>
        /// The source task's XML until a value is set here.
        /// </summary>
        public string Xml
        {
            get { return _xml ?? SourceTask.Xml; }
            set { _xml = value; }
        }

        public string ReferenceName { get; set; }

        public TaskType TaskType
        {
            get { return SourceTask.TaskType; }
            set { SourceTask.TaskType = value; }
        }

        public bool Enabled
        {
            get { return SourceTask.Enabled; }
        }

        public bool Visible
        {
            get { return SourceTask.Visible; }
        }

        public bool IsTopLevelMenuItem
        {
            get { return SourceTask.IsTopLevelMenuItem; }
        }

        public bool IsPrimaryApplication
        {
            get { return SourceTask.IsPrimaryApplication; }
        }

        public IList DisabledReasons
        {
            get { return SourceTask.DisabledReasons; }
        }

        /// <summary>
        /// Handlers are attached to the source task, so they hear its changes.
        /// </summary>
        public event EventHandler EnabledChanged
        {
            add { SourceTask.EnabledChanged += value; }
            remove { SourceTask.EnabledChanged -= value; }
        }

        public event EventHandler VisibleChanged
        {
            add { SourceTask.VisibleChanged += value; }
            remove { SourceTask.VisibleChanged -= value; }
        }

        public void Execute()
        {
            SourceTask.Execute();
        }

        public void InitializeFromXml(IAppShell appShell, string xml)
        {
            SourceTask.InitializeFromXml(appShell, xml);
        }
    }
}
