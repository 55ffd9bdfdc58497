using System;
using System.IO;

namespace Sage.LANRENO.AccountingUI
{
    /// <summary>
    /// Opens a topic of a compiled help (.chm) file.
    /// </summary>
    public class WindowsHelp
    {
        /// <param name="helpFile">help file; a relative name is taken from the program's folder</param>
        /// <param name="helpTopic">topic path inside the help file, e.g. "Favorites/page.htm"</param>
        public void ShowHelp(string helpFile, string helpTopic)
        {
            if (string.IsNullOrEmpty(helpFile))
            {
                throw new ArgumentNullException(nameof(helpFile));
            }
            string path = Path.IsPathRooted(helpFile) ? helpFile : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, helpFile);
            if (string.IsNullOrEmpty(helpTopic))
            {
                System.Windows.Forms.Help.ShowHelp(null, path);
            }
            else
            {
                System.Windows.Forms.Help.ShowHelp(null, path, System.Windows.Forms.HelpNavigator.Topic, helpTopic);
            }
        }
    }
}
