// Stand-in for Sage.Configuration.LibraryManager (the maker's configuration library).
// All stand-in folders lie under one root: the environment variable SAGE_DESKTOP_ROOT,
// read at each call, else the folder "SageData" beside the running program.
// Supplementary resolve directories: assemblies not found beside the program are loaded from them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Sage.Configuration
{
    public static class LibraryManager
    {
        private static readonly List<string> _resolveDirectories = new List<string>();

        internal static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("SAGE_DESKTOP_ROOT");
                return string.IsNullOrEmpty(root) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SageData") : root;
            }
        }

        public static string SharedConfigLocation
        {
            get { return Path.Combine(Root, "Shared"); }
        }

        public static string UserConfigLocation
        {
            get { return Path.Combine(Root, "User"); }
        }

        /// <summary>The program's folder, then the supplementary resolve directories in the order added.</summary>
        internal static string[] ResolveDirectories
        {
            get
            {
                lock (_resolveDirectories)
                {
                    List<string> folders = new List<string> { AppDomain.CurrentDomain.BaseDirectory };
                    folders.AddRange(_resolveDirectories);
                    return folders.ToArray();
                }
            }
        }

        public static void AddSupplementaryResolveDirectory(string directory)
        {
            lock (_resolveDirectories)
            {
                if (_resolveDirectories.Count == 0)
                {
                    AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
                }
                if (!_resolveDirectories.Contains(directory))
                {
                    _resolveDirectories.Add(directory);
                }
            }
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            return LoadFromFolders(ResolveDirectories, new AssemblyName(args.Name).Name);
        }

        /// <summary>Loads name.dll or name.exe from the first folder holding one; null when none does.</summary>
        internal static Assembly LoadFromFolders(IEnumerable<string> folders, string name)
        {
            foreach (string folder in folders)
            {
                foreach (string extension in new[] { ".dll", ".exe" })
                {
                    string file = Path.Combine(folder, name + extension);
                    if (File.Exists(file))
                    {
                        return Assembly.LoadFrom(file);
                    }
                }
            }
            return null;
        }
    }
}
