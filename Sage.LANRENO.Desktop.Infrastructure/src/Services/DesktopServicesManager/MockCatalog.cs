/*
 * Provides a catalog whose tree view is rebuilt from the task service's top-level task folders on
 * every read of Tree. The first top-level folder supplies the display name and one node per
 * subfolder, while each other top-level folder becomes a single node. Each node's tag holds a
 * TaskProviderFolder named after the node and carrying its elements. Dispose releases the tree
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Unity;
using Sage.LANRENO.Desktop.Core.Entities;
using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
using Sage.UI.AppShell;

namespace Sage.LANRENO.Desktop.Infrastructure.Services.DesktopServicesManager {
    public class MockCatalog : ICatalog, IDisposable {
        private TreeView tree;

        /// <summary>
        /// The task service is resolved at construction, so ITaskService must be registered in the
        /// container before this catalog is built.
        /// </summary>
        public MockCatalog(UnityContainer container) {
            if (container == null) {
                throw new ArgumentNullException("container");
            }

            taskService = container.Resolve<ITaskService>();
        }

        public ICatalogNodes CatalogNodes {
            get {
                throw new NotImplementedException();
            }
        }

        public string DisplayName {
            get;
            private set;
        }

        private ITaskService taskService;

        /// <summary>
        /// Each read clears and refills the same tree. With folders Root (subfolders P1, P2), X and
        /// Y, it yields nodes P1, P2, X and Y and sets DisplayName to Root; with no folders the
        /// tree is empty and DisplayName keeps its value.
        /// </summary>
        public TreeView Tree {
            get {
                if (tree == null) {
                    tree = new TreeView();
                }
                tree.Nodes.Clear();

                IList<TaskFolderInfo> catalog = taskService.TopLevelTaskFolders.ToList();
                if (catalog.Count == 0) {
                    return tree;
                }
                var rootFolderInfo = catalog[0];

                DisplayName = rootFolderInfo.Name;
                foreach (TaskFolder provider in rootFolderInfo.SubElements) {
                    var node = tree.Nodes.Add(provider.Name);
                    var id = provider.Name;
                    var elements = new TaskElements();
                    elements.Add(provider);
                    node.Tag = new TaskProviderFolder(id, elements);
                }
                for (var i = 1; i < catalog.Count; i++) {
                    var topLevelFolder = catalog[i];
                    tree.Nodes.Add(topLevelFolder.Name).Tag = new TaskProviderFolder(topLevelFolder.Name, topLevelFolder.SubElements as TaskElements);
                }
                return tree;
            }
        }

        public void Dispose() {
            if (Interlocked.Increment(ref _disposeCount) == 1) {
                // Pass true in because we're not actually in the finalizer.
                Dispose(true);

                // Since Dispose has been called, there's no need for the
                // finalizer to be run.
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Setting tree to null after disposing makes a later Tree read create a new view.
        /// </summary>
        protected virtual void Dispose(bool bDisposing) {
            if (bDisposing && tree != null) {
                tree.Dispose();
                tree = null;
            }
        }

        private volatile int _disposeCount;
    }
}
