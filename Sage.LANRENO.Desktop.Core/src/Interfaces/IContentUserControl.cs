using Sage.UI.AppShell;

namespace Sage.LANRENO.Desktop.Core.Interfaces
{
    /// <summary>
    /// The view that shows content windows as tabs.
    /// </summary>
    public interface IContentUserControl
    {
        void InsertTab(int index, ITask task, IContentWindow window);
        void ShowWindowAt(int index);
        void EnsureTabSelected(object tabViewModel);
    }
}
