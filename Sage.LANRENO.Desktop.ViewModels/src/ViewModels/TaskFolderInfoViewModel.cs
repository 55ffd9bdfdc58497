/*
 * Wraps a task folder as a tree node whose children are built lazily from the folder's
 * sub-elements: subfolders become nested folder view models that keep a link to this node, and
 * tasks become task view models. Expansion state is not stored on the node but held by the desktop
 * services manager under a key built from the chain of ancestor names. Built children stay cached
 * until a child task's visibility or enabled state changes, which drops this node's children, or
 * the folder's contents change, which drops them on this node and every ancestor, so the next
 * LoadChildren rebuilds them. Before building a folder named exactly "Estimating", its own
 * sub-element list is pruned according to the product manifest.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Unity;
using Sage.LANRENO.Desktop.Core.Entities;
using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
using Sage.LANRENO.Desktop.ViewModels.Interfaces;
using Sage.LANRENO.MvvmInfrastructure.ViewModels;
using Sage.UI.AppShell;

namespace Sage.LANRENO.Desktop.ViewModels.ViewModels
{
    public class TaskFolderInfoViewModel : ViewModelBase, ITaskNode
    {
        /// <summary>
        /// Starts empty rather than null, so bindings see a list before the first load and
        /// LoadChildren treats the node as not yet loaded.
        /// </summary>
        private ObservableCollection<ITaskNode> _listChildren = new ObservableCollection<ITaskNode>();

        #region Constructor(s)

        /// <summary>Initializes the Task Folder Info view model.</summary>
        public TaskFolderInfoViewModel(UnityContainer container)
            : this(container, new TaskFolderInfo(), null)
        { }

        /// <summary>
        /// Initializes the Task Folder Info view model.
        /// </summary>
        /// <param name="info">Information outlining this folder.</param>
        /// <param name="parent">The parent viewmodel</param>
        public TaskFolderInfoViewModel(UnityContainer container, TaskFolderInfo info, TaskFolderInfoViewModel parent)
        {
            // Both arguments are used at once below: container resolves the services manager and
            // info gets an event subscription; parent may be null for a root node.
            if (container == null) throw new ArgumentNullException("container");
            if (info == null) throw new ArgumentNullException("info");

            Container = container;
            DesktopServicesManager = container.Resolve<IDesktopServicesManager>();
            SourceTaskFolderInfo = info;
            // Keeps this node in step with its source: a contents change clears this node and its
            // ancestors.
            info.FolderContentsChanged += SourceTaskFolderInfo_FolderContentsChanged;
            Parent = parent;
            // Stays true until the IsExpanded setter actually stores true.
            NeverExpanded = true;
        }

        #endregion Constructor(s)

        #region Public Properties

        public ObservableCollection<ITaskNode> Children
        {
            get { return _listChildren; }
            // LoadChildren and ClearChildren publish changes by swapping in a whole new
            // collection, and this notice makes bindings pick up the new instance.
            set
            {
                _listChildren = value;
                RaisePropertyChanged("Children");
            }
        }
        /// <summary>Gets a value indicating whether [enabled].</summary>
        /// <value><c>true</c> if [enabled]; otherwise, <c>false</c>.</value>
        public bool Enabled
        {
            get { return SourceTaskFolderInfo.Enabled; }
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string ID
        {
            get { return SourceTaskFolderInfo.ID; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is top level menu item folder.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is top level menu item folder; otherwise, <c>false</c>.
        /// </value>
        public bool IsTopLevelMenuItemFolder
        {
            get { return SourceTaskFolderInfo.IsTopLevelMenuItemFolder; }
        }

        /// <summary>Sets or gets if this node is expanded.</summary>
        /// <value><c>true</c> if this instance is expanded; otherwise, <c>false</c>.</value>
        public bool IsExpanded
        {
            // State is looked up by UniqueKey, so two folders with the same ancestor-name path
            // share one expanded state; without a services manager the node reads as collapsed.
            get { return DesktopServicesManager != null && DesktopServicesManager.GetTaskFolderIsExpandedState(UniqueKey); }
            set
            {
                // When tracking is disabled the write is skipped silently, so the getter keeps
                // returning the stored value; comparing with the current IsExpanded avoids
                // redundant writes and notices.
                if (DesktopServicesManager != null && DesktopServicesManager.IsTaskFolderExpansionTrackingEnabled && value != IsExpanded)
                {
                    DesktopServicesManager.SetTaskFolderIsExpandedState(UniqueKey, value);

                    RaisePropertyChanged("IsExpanded");
                    // Only storing true clears NeverExpanded; collapsing later never sets it back.
                    if (value)
                        NeverExpanded = false;
                }
            }
        }

        public bool NeverExpanded { get; private set; }

        /// <summary>Gets the name of this folder information object.</summary>
        public string Name
        {
            get { return SourceTaskFolderInfo.Name; }
        }

        /// <summary>
        /// Walks parent links to the root, prefixing each ancestor's name with a U+0001 separator;
        /// for example a folder "Reports" under "Payroll" under root "Main" gives
        /// "Main\x01Payroll\x01Reports", and a root gives just its own name. It is recomputed on
        /// every call.
        /// </summary>
        public string UniqueKey
        {
            get
            {
                string uniqueKey = Name;
                TaskFolderInfoViewModel parent = Parent;

                while (parent != null)
                {
                    uniqueKey = parent.Name + "\x01" + uniqueKey;
                    parent = parent.Parent;
                }

                return uniqueKey;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [visible]; otherwise, <c>false</c>.
        /// </value>
        public bool Visible
        {
            get { return SourceTaskFolderInfo.Visible; }
        }

        /// <summary>
        /// Gets the XML.
        /// </summary>
        /// <value>
        /// The XML.
        /// </value>
        public string Xml
        {
            get { return SourceTaskFolderInfo.Xml; }
        }

        #endregion Public Properties

        #region Public Events

        public event EventHandler VisibleChanged;

        public event EventHandler EnabledChanged;

        #endregion Public Events

        #region Private Properties

        private UnityContainer Container { get; set; }

        private IDesktopServicesManager DesktopServicesManager { get; set; }

        private bool ShowDisabledTasks
        {
            get
            {
                return DesktopServicesManager.UserPrefersDisabled;
            }
        }

        /// <summary>
        /// Gets or sets the source task folder information.
        /// </summary>
        private TaskFolderInfo SourceTaskFolderInfo { get; set; }

        /// <summary>
        /// Null for a root node; set once in the constructor and used for UniqueKey and to carry
        /// ClearChildren(true) upward.
        /// </summary>
        private TaskFolderInfoViewModel Parent { get; set; }

        #endregion Private Properties

        #region Private Methods

        /// <summary>
        /// Builds children only while the current collection is empty, so repeated calls are cheap
        /// until ClearChildren swaps in an empty collection. A folder with no eligible children
        /// ends up empty again and is rebuilt on every call.
        /// </summary>
        public void LoadChildren()
        {
            if (Children != null && Children.Count > 0)
                return;

            // Children are gathered locally and published once in finally, so if building throws,
            // whatever was gathered so far still becomes Children and the exception still
            // propagates.
            List<ITaskNode> listChildren = new List<ITaskNode>();

            try
            {
                //This next call makes the COM call significantly faster because the application doesn't reload the
                //registry for every tasks.
                DesktopServicesManager.EvaluateInScannerCacheContext(
                    () =>
                    {
                        // A null source or sub-element list leaves the local list empty, giving an
                        // empty Children.
                        if (SourceTaskFolderInfo != null && SourceTaskFolderInfo.SubElements != null)
                        {
                            // Pruning runs before the loop because it removes entries from the
                            // same SubElements list the loop walks, so the loop sees the pruned
                            // list.
                            if (SourceTaskFolderInfo.Name == "Estimating")
                            {
                                ValidateEstimatingTasks();
                            }

                            foreach (ITaskElement element in SourceTaskFolderInfo.SubElements)
                            {
                                // The folder test wins, so an element that is both a folder and a
                                // task becomes a folder node.
                                ITaskFolder folder = element as ITaskFolder;
                                ITask curTask = element as ITask;

                                if (folder != null)
                                {
                                    // Each child folder shares the container, links back to this
                                    // node for its key, and loads its own children only when its
                                    // LoadChildren is called.
                                    listChildren.Add(new TaskFolderInfoViewModel(Container, new TaskFolderInfo(folder), this));
                                }
                                else if (curTask != null && !curTask.IsTopLevelMenuItem)
                                {
                                    // Tasks flagged as top-level menu items are skipped entirely
                                    // and get no view model.
                                    TaskInfoViewModel vm = new TaskInfoViewModel(new TaskInfo(curTask));

                                    // Handlers are attached even to hidden tasks that are not
                                    // added, so a hidden task that becomes visible clears this
                                    // node and the next load includes it.
                                    vm.VisibleChanged += vm_VisibleChanged;
                                    vm.EnabledChanged += vm_EnabledChanged;
                                    if (curTask.Visible)
                                        listChildren.Add(vm);
                                }
                            }
                        }
                    });
            }
            finally
            {
                Children = new ObservableCollection<ITaskNode>(listChildren);
            }
        }

        /// <summary>
        /// Swaps in an empty collection so the next LoadChildren rebuilds; with true it recurses
        /// through every ancestor, making the whole path from the root down to here reload.
        /// </summary>
        internal void ClearChildren(bool bClearParentChildren)
        {
            Children = new ObservableCollection<ITaskNode>();
            if (bClearParentChildren && Parent != null)
                Parent.ClearChildren(true);
        }

        /// <summary>
        /// Removes estimating and digitizer tasks from this folder according to which products the
        /// manifest lists for the "Solvinor Office" suite at the current version. If no such
        /// suite is found, all four flags stay false.
        /// </summary>
        private void ValidateEstimatingTasks()
        {
            // Resolved on every call; a null manifest skips all pruning.
            var productManifest = Container.Resolve<IProductManifest>();

            if (productManifest != null
                && SourceTaskFolderInfo != null
                && SourceTaskFolderInfo.SubElements != null)
            {
                ITask estimatingStandardTask = null;
                ITask estimatingExtendedTask = null;
                ITask estimatingDigitizerStandardTask = null;
                ITask estimatingDigitizerExtendedTask = null;

                // OfType passes over subfolders, so only direct tasks can be matched and removed.
                foreach (ITask curTask in SourceTaskFolderInfo.SubElements.OfType<ITask>())
                {
                    // Tasks are matched by exact ShortName (subfolders are passed over). If two
                    // share a name, the last one wins and only that one can be removed.
                    switch (curTask.ShortName)
                    {
                        case "Estimating - Standard":
                            estimatingStandardTask = curTask;
                            break;
                        case "Estimating - Extended":
                            estimatingExtendedTask = curTask;
                            break;
                        case "Estimating Digitizer - Standard":
                            estimatingDigitizerStandardTask = curTask;
                            break;
                        case "Estimating Digitizer - Extended":
                            estimatingDigitizerExtendedTask = curTask;
                            break;
                    }
                }

                // default values to false
                bool hasEstApp = false;
                bool hasDigApp = false;
                var hasStdApp = false;
                var hasExtApp = false;

                // Takes the first suite whose name matches and whose version equals the manifest's
                // current version.
                var manifestSuite = productManifest.Suites.Cast<Sage.Services.Suite>().FirstOrDefault(s => s.Name == "Solvinor Office" && s.Version == productManifest.CurrentVersion);
                if (manifestSuite != null)
                {
                    // Each flag is set from one product code exactly as written: hasEstApp from
                    // EST_APP_STANDARD, hasDigApp from EST_APP_EXTENDED, hasStdApp from
                    // EST_DIG_STANDARD, hasExtApp from EST_DIG_EXTENDED; the branches below use
                    // the flags by these names.
                    hasEstApp = manifestSuite.Products.Cast<Sage.Services.Product>().Any(p => p.ProductName == "EST_APP_STANDARD");
                    hasDigApp = manifestSuite.Products.Cast<Sage.Services.Product>().Any(p => p.ProductName == "EST_APP_EXTENDED");
                    hasStdApp = manifestSuite.Products.Cast<Sage.Services.Product>().Any(p => p.ProductName == "EST_DIG_STANDARD");
                    hasExtApp = manifestSuite.Products.Cast<Sage.Services.Product>().Any(p => p.ProductName == "EST_DIG_EXTENDED");
                }

                // At most one digitizer task is removed: with hasExtApp the standard digitizer
                // task goes, otherwise the extended digitizer task goes whether or not hasStdApp
                // is set.
                if (hasExtApp)
                {
                    if (estimatingDigitizerStandardTask != null)
                        SourceTaskFolderInfo.SubElements.Remove(estimatingDigitizerStandardTask);
                }
                else if (hasStdApp)
                {
                    if (estimatingDigitizerExtendedTask != null)
                        SourceTaskFolderInfo.SubElements.Remove(estimatingDigitizerExtendedTask);
                }
                else
                {
                    if (estimatingDigitizerExtendedTask != null)
                        SourceTaskFolderInfo.SubElements.Remove(estimatingDigitizerExtendedTask);
                }

                // With both flags set, neither estimating task is removed. Traced cases: neither
                // flag removes the extended task; hasDigApp alone removes the standard task;
                // hasEstApp alone removes the extended task.
                if (hasDigApp && hasEstApp)
                    return;

                if (!hasDigApp && !hasEstApp)
                {
                    if (estimatingExtendedTask != null)
                        SourceTaskFolderInfo.SubElements.Remove(estimatingExtendedTask);
                }
                else
                {
                    if (hasDigApp && estimatingStandardTask != null)
                        SourceTaskFolderInfo.SubElements.Remove(estimatingStandardTask);

                    if (hasEstApp && estimatingExtendedTask != null)
                        SourceTaskFolderInfo.SubElements.Remove(estimatingExtendedTask);
                }
            }
        }
        #endregion Private Methods

        #region Private Event Handlers

        /// <summary>
        /// A child task's visibility change clears only this node, not its ancestors, so this
        /// folder rebuilds on its next load.
        /// </summary>
        private void vm_VisibleChanged(object sender, EventArgs args)
        {
            ClearChildren(false);
        }

        /// <summary>
        /// Same as for visibility: only this node's children are dropped.
        /// </summary>
        private void vm_EnabledChanged(object sender, EventArgs args)
        {
            ClearChildren(false);
        }

        /// <summary>
        /// A change in the folder's own contents clears this node and every ancestor.
        /// </summary>
        private void SourceTaskFolderInfo_FolderContentsChanged(object sender, EventArgs args)
        {
            ClearChildren(true);
        }

        #endregion private Event Handlers
    }
}
