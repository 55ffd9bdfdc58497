/*
 * Supplies configuration storage details. The settings file path joins the configured folder with
 * a fixed file name. GetDocument parses that file into a new XmlDocument on each call. The shared
 * folder comes from a registered path URL, and the task factory is created fresh on each request.
 */
using System.IO;
using System.Xml;
using Sage.LANRENO.Desktop.Core.Interfaces.Repository_Interfaces;
using Sage.LANRENO.Desktop.Infrastructure.Utilities;
using Sage.UI.AppShell;

namespace Sage.LANRENO.Desktop.Infrastructure.Repositories
{
    public class ConfigurationRepository : IConfigurationRepository
    {
        private const string ConfigurationFileName = "ApplicationSettings.tmbsx";

        #region IConfigurationRepository Members
        public string OldDesktopConfigExtension => ".dsk";

        public string GetFilePath()
        {
            // Path.Combine inserts a separator only when the folder does not already end with one.
            return Path.Combine(Sage.Configuration.ConfigLocator.ConfigurationFolder, ConfigurationFileName);
        }

        public XmlDocument GetDocument()
        {
            XmlDocument myConfiguration = new XmlDocument();
            // Load throws if the file is missing or is not well-formed XML, so callers get no
            // partial document.
            myConfiguration.Load(GetFilePath());
            return myConfiguration;
        }

        public string GetSharedPath()
        {
            return Sage.Configuration.PathRegistrar.ResolveUrl("tspath://shared");
        }

        public Sage.UI.AppShell.ITaskFactory CreateTaskFactory()
        {
            // Each call returns a new factory instance, so callers share no factory state.
            return new TaskReferenceFactory();
        }
        #endregion
    }
}
