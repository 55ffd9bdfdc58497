// Stand-ins for the COM interop assemblies of the accounting program (Interop.tsObjectFactory,
// Interop.tsDataFolder, Interop.tsVersionChecker). The COM servers themselves are not here: the
// callers create them by CLSID and handle the failure. DataFolderClass, which callers create with
// new, works on plain folders: a folder is valid when it exists, and its company is its name.
using System;
using System.IO;

namespace Interop.tsObjectFactory
{
    public interface Factory
    {
        string DeveloperID { set; }
        object CreateObject(string progId);
    }
}

namespace Interop.tsVersionChecker
{
    public interface VersionChecker
    {
        bool IsClientCompatible(string appName, string workstationFolder, string applVersion);
    }
}

namespace Interop.tsDataFolder
{
    public enum DataFolderType
    {
        DataFolder,
        MergedDataFolder
    }

    public class DataFolderClass
    {
        public bool ValidDataFolder(string folder)
        {
            return !string.IsNullOrEmpty(folder) && Directory.Exists(folder);
        }

        public string GetCompanyName(string folder)
        {
            return Path.GetFileName(folder.TrimEnd('\\', '/').Replace('\\', Path.DirectorySeparatorChar));
        }

        public void GetDataFolderInformation(string folder, out string alias, out string connectionAlias, out DataFolderType type)
        {
            if (!ValidDataFolder(folder))
            {
                throw new DirectoryNotFoundException(folder);
            }
            alias = GetCompanyName(folder);
            connectionAlias = alias;
            type = DataFolderType.DataFolder;
        }
    }
}
