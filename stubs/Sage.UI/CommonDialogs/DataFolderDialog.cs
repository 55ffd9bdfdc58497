// Stand-in for the company-folder dialog of the maker's common dialogs libraries
// (Sage.UI.CommonDialogsInterfaces contract, Sage.UI.CommonDialogs implementation): asks the user
// for a company folder to open, or for a new one to create.
using System;
using System.Windows.Forms;
using Sage.UI.CommonDialogsInterfaces;

namespace Sage.UI.CommonDialogsInterfaces
{
    public interface IDataFolderDialog
    {
        /// <summary>Asks for a folder; OK gives it in folder (made first when createNew is true).</summary>
        DialogResult Show(IntPtr owner, string title, bool createNew, out string folder);
    }
}

namespace Sage.UI.CommonDialogs
{
    public class DataFolderDialog : IDataFolderDialog
    {
        public DialogResult Show(IntPtr owner, string title, bool createNew, out string folder)
        {
            folder = null;
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = title;
                dialog.ShowNewFolderButton = createNew;
                Control ownerControl = owner == IntPtr.Zero ? null : Control.FromHandle(owner);
                DialogResult result = ownerControl == null ? dialog.ShowDialog() : dialog.ShowDialog(ownerControl);
                if (result == DialogResult.OK)
                {
                    folder = dialog.SelectedPath;
                    if (createNew)
                    {
                        System.IO.Directory.CreateDirectory(folder);
                    }
                }
                return result;
            }
        }
    }
}
