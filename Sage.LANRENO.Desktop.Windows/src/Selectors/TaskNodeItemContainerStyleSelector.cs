/*
 * Chooses a tree container style for task nodes by view-model type: TaskFolderInfoViewModel gets
 * TaskFolderStyle and TaskInfoViewModel gets TaskStyle.
 */
using System.Windows;
using System.Windows.Controls;

using Sage.LANRENO.Desktop.ViewModels.ViewModels;

namespace Sage.LANRENO.Desktop.Windows.Selectors
{
    public class TaskNodeItemContainerStyleSelector : StyleSelector
    {
        public TaskNodeItemContainerStyleSelector() { }

        public Style TaskFolderStyle { get; set; }
        public Style TaskStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            // The folder check comes first, so an item that matches both types gets the folder
            // style.
            if (item is TaskFolderInfoViewModel)
            {
                return TaskFolderStyle;
            }
            else if (item is TaskInfoViewModel)
            {
                return TaskStyle;
            }

            // Other item types return null and keep the default container style.
            return null;
        }
    }
}
