// Stand-in for Sage.Configuration.PathRegistrar (the maker's configuration library): turns the URL
// forms the callers use into folder or file paths.
//   specialpath://librarymanager.SharedConfigLocation\rest  -> <LibraryManager.SharedConfigLocation>/rest
//   specialpath://librarymanager.UserConfigLocation\rest    -> <LibraryManager.UserConfigLocation>/rest
//   tspath://key[/rest]                                     -> <registered path of key, else <root>/Programs/key>/rest
//   key (a registered key)                                  -> its registered path
//   anything else                                           -> unchanged
// Registered paths are the keys of the DataRegistry table (User scope) "Common"/"PathRegistrar",
// path "Paths": key -> folder. Nothing in this code base writes them; an installer or a user may.
using System;
using System.IO;

namespace Sage.Configuration
{
    public class PathRegistrar : IPathRegistrar
    {
        private const string SpecialPathPrefix = "specialpath://librarymanager.";
        private const string ProgramPathPrefix = "tspath://";

        public PathRegistrar()
        {
        }

        string IPathRegistrar.ResolveUrl(string url)
        {
            return ResolveUrl(url);
        }

        public static string ResolveUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            if (url.StartsWith(SpecialPathPrefix, StringComparison.OrdinalIgnoreCase))
            {
                string rest = url.Substring(SpecialPathPrefix.Length);
                int split = rest.IndexOfAny(new[] { '\\', '/' });
                string name = split < 0 ? rest : rest.Substring(0, split);
                string folder;
                if (string.Equals(name, "SharedConfigLocation", StringComparison.OrdinalIgnoreCase))
                {
                    folder = LibraryManager.SharedConfigLocation;
                }
                else if (string.Equals(name, "UserConfigLocation", StringComparison.OrdinalIgnoreCase))
                {
                    folder = LibraryManager.UserConfigLocation;
                }
                else
                {
                    throw new ArgumentException("Unknown special path '" + name + "'.", "url");
                }
                return split < 0 ? folder : Append(folder, rest.Substring(split + 1));
            }
            if (url.StartsWith(ProgramPathPrefix, StringComparison.OrdinalIgnoreCase))
            {
                string rest = url.Substring(ProgramPathPrefix.Length);
                int split = rest.IndexOfAny(new[] { '\\', '/' });
                string key = split < 0 ? rest : rest.Substring(0, split);
                string folder = RegisteredPathOr(key, Path.Combine(LibraryManager.Root, "Programs", key));
                return split < 0 ? folder : Append(folder, rest.Substring(split + 1));
            }
            return RegisteredPathOr(url, url);
        }

        public static bool IsRegistered(string key)
        {
            return !string.IsNullOrEmpty(GetRegisteredPath(key));
        }

        public static string GetRegisteredPath(string key)
        {
            return DataRegistry.CreateKeyedValueSet(DataScope.User, "Common", "PathRegistrar").GetValue("Paths", key);
        }

        /// <summary>The registered path of key, else otherwise (one read of the store).</summary>
        private static string RegisteredPathOr(string key, string otherwise)
        {
            string registered = GetRegisteredPath(key);
            return string.IsNullOrEmpty(registered) ? otherwise : registered;
        }

        private static string Append(string folder, string rest)
        {
            return Path.Combine(folder, rest.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar));
        }
    }
}
