// Stand-in for the type factory of the maker's activation library (Sage.Activation):
// creates the .NET type an XML element names through its attributes ActivationType="DOT_NET",
// Assembly (simple name), Type (full name) and optional Codebase (folder or registered path).
using System;
using System.Reflection;
using System.Xml;

namespace Sage.Activation
{
    public static class TypeFactory
    {
        public static object CreateObject(XmlNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            string activationType = Attribute(node, "ActivationType");
            if (activationType.Length > 0 && activationType != "DOT_NET")
            {
                throw new NotSupportedException(string.Format("Activation type '{0}' is not supported.", activationType));
            }
            string typeName = Attribute(node, "Type");
            if (typeName.Length == 0)
            {
                throw new ArgumentException(string.Format("Element '{0}' names no Type.", node.Name), "node");
            }
            return Activator.CreateInstance(FindType(Attribute(node, "Assembly"), typeName, Attribute(node, "Codebase")));
        }

        /// <summary>
        /// Looks in the named assembly first (already loaded, in the codebase folder, or beside the
        /// program), then in every loaded assembly.
        /// </summary>
        internal static Type FindType(string assemblyName, string typeName, string codebase)
        {
            Assembly assembly = assemblyName.Length > 0 ? LoadAssembly(assemblyName, codebase) : null;
            Type type = assembly != null ? assembly.GetType(typeName) : null;
            if (type == null)
            {
                foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = loaded.GetType(typeName);
                    if (type != null)
                    {
                        break;
                    }
                }
            }
            if (type == null)
            {
                throw new TypeLoadException(string.Format("Type '{0}' was not found in assembly '{1}' or in any loaded assembly.", typeName, assemblyName));
            }
            return type;
        }

        private static Assembly LoadAssembly(string assemblyName, string codebase)
        {
            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (string.Equals(loaded.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase))
                {
                    return loaded;
                }
            }
            string codebaseFolder = CodebaseFolder(codebase);
            string programFolder = AppDomain.CurrentDomain.BaseDirectory;
            return Sage.Configuration.LibraryManager.LoadFromFolders(string.IsNullOrEmpty(codebaseFolder) ? new[] { programFolder } : new[] { codebaseFolder, programFolder }, assemblyName);
        }

        private static string CodebaseFolder(string codebase)
        {
            if (codebase.Length == 0)
            {
                return null;
            }
            string key = codebase.StartsWith("[") && codebase.EndsWith("]") ? codebase.Substring(1, codebase.Length - 2) : codebase;
            try
            {
                return Sage.Configuration.PathRegistrar.ResolveUrl(key);
            }
            catch (Exception)
            {
                return codebase;
            }
        }

        private static string Attribute(XmlNode node, string name)
        {
            XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[name];
            return attribute == null ? string.Empty : attribute.Value;
        }
    }
}
