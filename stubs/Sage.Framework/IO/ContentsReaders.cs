// Stand-in for the file helpers of the maker's IO library (Sage.IO): readers that hand over the
// text of one file or of every *.xml file in a folder, and small path checks.
using System;
using System.Collections.Generic;
using System.IO;

namespace Sage.IO
{
    public interface IContentsReader
    {
        IEnumerable<string> ReadContents();
    }

    public class FileContentsReader : IContentsReader
    {
        private readonly string _file;

        public FileContentsReader(string file)
        {
            _file = file;
        }

        public IEnumerable<string> ReadContents()
        {
            return new[] { File.ReadAllText(_file) };
        }
    }

    public class FolderContentsReader : IContentsReader
    {
        private readonly string _folder;

        public FolderContentsReader(string folder)
        {
            _folder = folder;
        }

        public IEnumerable<string> ReadContents()
        {
            string[] files = Directory.GetFiles(_folder, "*.xml");
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                yield return File.ReadAllText(file);
            }
        }
    }

    public static class PathUtils
    {
        /// <summary>Trims the path, uses backslashes and drops a trailing separator.</summary>
        public static string Normalize(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            string normalized = path.Trim().Replace('/', '\\');
            return normalized.Length > 1 ? normalized.TrimEnd('\\') : normalized;
        }

        /// <summary>True for paths under the program-files or Windows folders, which Windows may virtualize per user.</summary>
        public static bool PathCanPotentiallyBeVirtualized(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            string normalized = Normalize(path) + "\\";
            foreach (Environment.SpecialFolder folder in new[] { Environment.SpecialFolder.ProgramFiles, Environment.SpecialFolder.ProgramFilesX86, Environment.SpecialFolder.Windows })
            {
                string root = Environment.GetFolderPath(folder);
                if (!string.IsNullOrEmpty(root) && normalized.StartsWith(Normalize(root) + "\\", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
