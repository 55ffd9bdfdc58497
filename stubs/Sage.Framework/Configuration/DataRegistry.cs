// Stand-in for Sage.Configuration.DataRegistry (the maker's configuration library): a persistent
// store of (scope, application path, table) -> path -> key -> optional string value.
// Each table is one XML file, <LibraryManager.Root>/Registry/<scope>/<application path>/<table>.xml:
//   <Table><Path Name="TaskProviders"><Key Name="k" Value="v"/><Key Name="bare"/></Path></Table>
// Every write is saved at once; names compare without regard to case; keys keep the order they
// were first written. Reads in DataScope.User see the user's entries laid over LocalMachine's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Sage.Configuration
{
    public static class DataRegistry
    {
        private static readonly object _lock = new object();

        public static IKeyedValues CreateKeyedValueSet(DataScope scope, string applicationPath, string tableName)
        {
            return new KeyedValues(scope, applicationPath, tableName);
        }

        private sealed class KeyValueSet : IKeyValueSet
        {
            private readonly string _key;

            public KeyValueSet(string key, string value)
            {
                _key = key;
                Value = value;
            }

            public string Key
            {
                get { return _key; }
            }

            public string Value { get; set; }
        }

        private sealed class KeyedValues : IKeyedValues
        {
            private readonly DataScope _scope;
            private readonly string _applicationPath;
            private readonly string _tableName;

            public KeyedValues(DataScope scope, string applicationPath, string tableName)
            {
                _scope = scope;
                _applicationPath = applicationPath ?? string.Empty;
                _tableName = tableName;
            }

            public void SetValue(string path, string key, string value)
            {
                Write(path, key, element => element.SetAttribute("Value", value ?? string.Empty));
            }

            public void CreateKey(string path, string key)
            {
                Write(path, key, element => { });
            }

            public string GetValue(string path, string key)
            {
                XmlElement element = Find(path, key);
                return element == null || !element.HasAttribute("Value") ? null : element.GetAttribute("Value");
            }

            public bool Contains(string path, string key)
            {
                return Find(path, key) != null;
            }

            public void RemoveKey(string path, string key)
            {
                lock (_lock)
                {
                    string file = TableFile(_scope);
                    XmlDocument document = Load(file);
                    XmlElement element = FindKey(FindPath(document, path), key);
                    if (element != null)
                    {
                        element.ParentNode.RemoveChild(element);
                        document.Save(file);
                    }
                }
            }

            public IKeyValueSet[] GetAllKeyValueSets(string path)
            {
                lock (_lock)
                {
                    // Copies: changing a returned set's Value stores nothing.
                    List<IKeyValueSet> sets = new List<IKeyValueSet>();
                    foreach (DataScope scope in ReadScopes())
                    {
                        XmlElement pathElement = FindPath(Load(TableFile(scope)), path);
                        if (pathElement == null)
                        {
                            continue;
                        }
                        foreach (XmlElement element in pathElement.SelectNodes("Key"))
                        {
                            string key = element.GetAttribute("Name");
                            string value = element.HasAttribute("Value") ? element.GetAttribute("Value") : null;
                            int index = sets.FindIndex(set => string.Equals(set.Key, key, StringComparison.OrdinalIgnoreCase));
                            if (index < 0)
                            {
                                sets.Add(new KeyValueSet(key, value));
                            }
                            else
                            {
                                sets[index] = new KeyValueSet(key, value);
                            }
                        }
                    }
                    return sets.ToArray();
                }
            }

            /// <summary>The scopes a read looks in, lowest first.</summary>
            private DataScope[] ReadScopes()
            {
                return _scope == DataScope.User ? new[] { DataScope.LocalMachine, DataScope.User } : new[] { _scope };
            }

            private XmlElement Find(string path, string key)
            {
                lock (_lock)
                {
                    XmlElement found = null;
                    foreach (DataScope scope in ReadScopes())
                    {
                        found = FindKey(FindPath(Load(TableFile(scope)), path), key) ?? found;
                    }
                    return found;
                }
            }

            private void Write(string path, string key, Action<XmlElement> change)
            {
                lock (_lock)
                {
                    string file = TableFile(_scope);
                    XmlDocument document = Load(file);
                    XmlElement pathElement = FindPath(document, path);
                    if (pathElement == null)
                    {
                        pathElement = document.CreateElement("Path");
                        pathElement.SetAttribute("Name", path);
                        document.DocumentElement.AppendChild(pathElement);
                    }
                    XmlElement element = FindKey(pathElement, key);
                    if (element == null)
                    {
                        element = document.CreateElement("Key");
                        element.SetAttribute("Name", key);
                        pathElement.AppendChild(element);
                    }
                    change(element);
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    document.Save(file);
                }
            }

            private string TableFile(DataScope scope)
            {
                string folder = Path.Combine(LibraryManager.Root, "Registry", scope.ToString());
                foreach (string part in _applicationPath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    folder = Path.Combine(folder, part);
                }
                return Path.Combine(folder, _tableName + ".xml");
            }

            private static XmlDocument Load(string file)
            {
                XmlDocument document = new XmlDocument();
                if (File.Exists(file))
                {
                    document.Load(file);
                }
                else
                {
                    document.AppendChild(document.CreateElement("Table"));
                }
                return document;
            }

            private static XmlElement FindPath(XmlDocument document, string path)
            {
                return FindNamed(document.DocumentElement, "Path", path);
            }

            private static XmlElement FindKey(XmlElement pathElement, string key)
            {
                return pathElement == null ? null : FindNamed(pathElement, "Key", key);
            }

            private static XmlElement FindNamed(XmlElement parent, string elementName, string name)
            {
                foreach (XmlElement element in parent.SelectNodes(elementName))
                {
                    if (string.Equals(element.GetAttribute("Name"), name, StringComparison.OrdinalIgnoreCase))
                    {
                        return element;
                    }
                }
                return null;
            }
        }
    }
}
