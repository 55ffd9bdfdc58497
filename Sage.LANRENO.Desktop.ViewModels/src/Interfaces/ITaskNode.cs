using System;

namespace Sage.LANRENO.Desktop.ViewModels.Interfaces
{
    /// <summary>
    /// Interface for nodes in the new tree
    /// </summary>
    public interface ITaskNode
    {
        string Name { get; }  // Needed for sorting

        /// <summary>
        /// A parent folder subscribes to these on its tasks and clears its loaded children.
        /// </summary>
        event EventHandler VisibleChanged;
        event EventHandler EnabledChanged;
    }
}
