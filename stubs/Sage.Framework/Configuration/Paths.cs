// Stand-in for Sage.Configuration.Paths, IPaths and AccountingPaths (the maker's configuration
// library): where program files and the accounting program's folders lie.
// The accounting folders are the PathRegistrar URLs tspath://Accounting.Global, tspath://Accounting.Workstation
// and tspath://Accounting.System (a registered path, else a folder under <root>/Programs).
using System;
using System.IO;

namespace Sage.Configuration
{
    public interface IPaths
    {
        AccountingPaths AccountingPaths { get; }
    }

    public class AccountingPaths
    {
        public string GlobalFolder
        {
            get { return PathRegistrar.ResolveUrl("tspath://Accounting.Global"); }
        }

        public string WorkstationFolder
        {
            get { return PathRegistrar.ResolveUrl("tspath://Accounting.Workstation"); }
        }

        public string SystemFolder
        {
            get { return PathRegistrar.ResolveUrl("tspath://Accounting.System"); }
        }
    }

    public class Paths : IPaths
    {
        private readonly AccountingPaths _accountingPaths = new AccountingPaths();

        public AccountingPaths AccountingPaths
        {
            get { return _accountingPaths; }
        }

        /// <summary>
        /// Full path of an assembly file found beside the program or in a folder given to
        /// LibraryManager.AddSupplementaryResolveDirectory.
        /// </summary>
        /// <exception cref="FileNotFoundException">No such file in those folders.</exception>
        public static string AssemblyFullPath(string assemblyFileName)
        {
            foreach (string folder in LibraryManager.ResolveDirectories)
            {
                string file = Path.Combine(folder, assemblyFileName);
                if (File.Exists(file))
                {
                    return file;
                }
            }
            throw new FileNotFoundException("Assembly file not found.", assemblyFileName);
        }
    }
}
