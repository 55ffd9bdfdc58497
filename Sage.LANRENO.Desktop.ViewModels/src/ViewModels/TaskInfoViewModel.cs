using System;
using Sage.LANRENO.Desktop.Core.Entities;
using Sage.LANRENO.Desktop.ViewModels.Interfaces;
using Sage.LANRENO.MvvmInfrastructure.ViewModels;
using Sage.UI.AppShell;

namespace Sage.LANRENO.Desktop.ViewModels.ViewModels
{
    /// <summary>
    /// A leaf of the task tree. It reads every property through to its TaskInfo and re-raises the
    /// TaskInfo change events with itself as sender.
    /// </summary>
    public class TaskInfoViewModel : ViewModelBase, ITaskNode
    {
        #region Constructor(s)

        /// <summary>Initializes a new instance of the <see cref="TaskInfoViewModel"/> class.</summary>
        /// <param name="info">Information regarding this task.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public TaskInfoViewModel(TaskInfo info)
        {
            if (info == null) throw new ArgumentNullException("info");

            // Set only here and checked for null above, so it is never null afterwards.
            SourceTaskInfo = info;
            info.VisibleChanged += info_VisibleChanged;
            info.EnabledChanged += info_EnabledChanged;
        }

        #endregion Constructor(s)

        public TaskInfo SourceTaskInfo { get; private set; }

        #region Public Events

        public event EventHandler VisibleChanged;

        public event EventHandler EnabledChanged;
        #endregion Public Events

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether [enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool Enabled
        {
            get { return SourceTaskInfo.Enabled; }
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string ID
        {
            get { return SourceTaskInfo.ID; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is top level menu item.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is top level menu item; otherwise, <c>false</c>.
        /// </value>
        public bool IsTopLevelMenuItem
        {
            get { return SourceTaskInfo.IsTopLevelMenuItem; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is primary application.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is primary application; otherwise, <c>false</c>.
        /// </value>
        public bool IsPrimaryApplication
        {
            get { return SourceTaskInfo.IsPrimaryApplication; }
        }

        /// <summary>Gets the name of this task.</summary>
        public string LongName
        {
            get { return SourceTaskInfo.LongName; }
        }

        /// <summary>
        /// Gets the short name of this task information object.
        /// </summary>
        public string ShortName
        {
            get { return SourceTaskInfo.ShortName; }
        }

        /// <summary>
        /// Gets the name of the reference.
        /// </summary>
        /// <value>
        /// The name of the reference.
        /// </value>
        public string ReferenceName
        {
            get { return SourceTaskInfo.ReferenceName; }
        }

        /// <summary>
        /// Gets the type of the task.
        /// </summary>
        /// <value>
        /// The type of the task.
        /// </value>
        public TaskType TaskType
        {
            get { return SourceTaskInfo.TaskType; }
        }

        /// <summary>
        /// Gets the type description.
        /// </summary>
        /// <value>
        /// The type description.
        /// </value>
        public string TypeDescription
        {
            get { return SourceTaskInfo.TypeDescription; }
        }

        /// <summary>
        /// Gets a value indicating whether [visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [visible]; otherwise, <c>false</c>.
        /// </value>
        public bool Visible
        {
            get { return SourceTaskInfo.Visible; }
        }

        /// <summary>
        /// Gets the XML.
        /// </summary>
        /// <value>
        /// The XML.
        /// </value>
        public string Xml
        {
            get { return SourceTaskInfo.Xml; }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Executes this task, using information in this information object.
        /// </summary>
        public void Execute()
        {
            SourceTaskInfo.Execute();
        }

        /// <summary>
        /// Returns ShortName, the value ITaskNode requires for sorting.
        /// </summary>
        public string Name
        {
            get { return SourceTaskInfo.ShortName; }
        }

        #endregion Public Methods

        #region Private Event Handlers

        private void info_VisibleChanged(object sender, EventArgs args)
        {
            // The delegate is copied to a local so an unsubscribe between the null check and the
            // call cannot leave it null. The custom event fires before the property notification,
            // so a parent folder clears its children before bindings refresh.
            EventHandler handler = VisibleChanged;
            if (handler != null) handler(this, args);
            RaisePropertyChanged("Visible");
        }

        private void info_EnabledChanged(object sender, EventArgs args)
        {
            EventHandler handler = EnabledChanged;
            if (handler != null) handler(this, args);
            RaisePropertyChanged("Enabled");
        }

        public System.Collections.IList DisabledReasons
        {
            get { return SourceTaskInfo.DisabledReasons; }
        }

        #endregion Private Event Handlers
    }
}
