using System.Xml;

namespace Sage.LANRENO.Desktop.Core.Interfaces.Repository_Interfaces
{
    /// <summary>
    /// Where the desktop's application settings and shared files lie, and how tasks are built.
    /// </summary>
    public interface IConfigurationRepository
    {
        /// <summary>
        /// The extension of the older desktop configuration files.
        /// </summary>
        string OldDesktopConfigExtension { get; }
        string GetFilePath();
        XmlDocument GetDocument();
        string GetSharedPath();
        Sage.UI.AppShell.ITaskFactory CreateTaskFactory();
    }
}
