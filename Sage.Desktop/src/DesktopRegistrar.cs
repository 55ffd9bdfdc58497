/*
 * Lets COM and .NET callers register desktops and obtain registrars for their extensions. Each
 * explicit interface member only forwards to the static member of the same name, so both entry
 * points share one implementation. Desktop ids are kept as keys under "RegisteredDesktops" in the
 * local-machine "Extensions" table of "Common Desktop\Extensions". That is the same table
 * RegistrarBase writes extensions to, under other data paths. Each desktop call opens the table
 * afresh, so no call order is needed.
 */
namespace Sage.Desktop
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    using Sage.Diagnostics;
    using Sage.Configuration;

    
    /// <summary>
    /// Publically exposed registration utilities for registering desktops and their extensions
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Sage.Desktop.DesktopRegistrar")]
    [Guid("C54E8248-587C-4ec5-A678-4C086914E1AE")]
    public class DesktopRegistrar : IDesktopRegistrar
    {
        /// <summary>
        /// These match RegistrarBase's path and table, so desktops and their extensions share one
        /// table and differ only by data path.
        /// </summary>
        private const string _applicationPath = "Common Desktop\\Extensions";
        private const string _dataTable = "Extensions";
        /// <summary>
        /// Desktop ids are stored here as bare keys with no value.
        /// </summary>
        private const string _dataPath = "RegisteredDesktops";

        
        /// <summary>
        /// IDesktopRegistrar.ProductRegistrar
        /// </summary>
        IProductRegistrar IDesktopRegistrar.ProductRegistrar
        {
            get
            {
                return DesktopRegistrar.ProductRegistrar;
            }
        }
        
        /// <summary>
        /// IDesktopRegistrar.PathRegistrar
        /// </summary>
        IPathRegistrar IDesktopRegistrar.PathRegistrar
        {
            get
            {
                return DesktopRegistrar.PathRegistrar;
            }
        }

        /// <summary>
        /// IDesktopRegistrar.TaskRegistrar
        /// </summary>
        ITaskRegistrar IDesktopRegistrar.TaskRegistrar
        {
            get
            {
                return DesktopRegistrar.TaskRegistrar;
            }
        }

        /// <summary>
        /// IDesktopRegistrar.GetRegistrar
        /// </summary>
        IExtensionRegistrar IDesktopRegistrar.GetRegistrar(string extensionType)
        {
            return DesktopRegistrar.GetRegistrar(extensionType);
        }

        /// <summary>
        /// IDesktopRegistrar.RegisterDesktop
        /// </summary>
        void IDesktopRegistrar.RegisterDesktop(string ID)
        {
            DesktopRegistrar.RegisterDesktop(ID);
        }

        /// <summary>
        /// IDesktopRegistrar.UnregisterDesktop
        /// </summary>
        void IDesktopRegistrar.UnregisterDesktop(string ID)
        {
            DesktopRegistrar.UnregisterDesktop(ID);
        }

        /// <summary>
        /// IDesktopRegistrar.GetRegisteredDesktops
        /// </summary>
        string[] IDesktopRegistrar.GetRegisteredDesktops()
        {
            return DesktopRegistrar.GetRegisteredDesktops();
        }
        
        /// <summary>
        /// Each get creates a new ProductRegistrar with its own lazily opened tables and its own
        /// events, so handlers attached to one instance never fire for changes made through
        /// another.
        /// </summary>
        public static IProductRegistrar ProductRegistrar
        {
            get
            {
                return new ProductRegistrar();
            }
        }
       
        /// <summary>
        /// A new instance is created on every get.
        /// </summary>
        public static IPathRegistrar PathRegistrar
        {
            get
            {
                return new PathRegistrar();
            }
        }

        /// <summary>
        /// A new instance is created on every get.
        /// </summary>
        public static ITaskRegistrar TaskRegistrar
        {
            get
            {
                return new TaskRegistrar();
            }
        }

        /// <summary>
        /// Maps an exact, case-sensitive type name to a new registrar. For example, "Snapins" gives
        /// a SnapinRegistrar that stores under the "Snapins" data path, while "snapins" throws.
        /// </summary>
        public static IExtensionRegistrar GetRegistrar(string extensionType)
        {
            // Null or empty names are rejected before the switch is reached.
            ArgumentValidator.ValidateNonEmptyString(extensionType, "extensionType", typeof(DesktopRegistrar).FullName);
            
            IExtensionRegistrar registrar = null;

            switch (extensionType)
            {
                case ("Help"):
                    {
                        registrar = new HelpRegistrar();
                        break;
                    }
                case ("HomePageFolders"):
                    {
                        registrar = new HomePageFolderRegistrar();
                        break;
                    }
                case ("TemplateFolders"):
                    {
                        registrar = new TemplateFolderRegistrar();
                        break;
                    }
                // The type name differs from the storage path: this registrar writes under
                // "Extenders".
                case ("DesktopExtenders"):
                    {
                        registrar = new DesktopExtenderRegistrar();
                        break;
                    }
                case ("ConfigurationUpdaters"):
                    {
                        registrar = new ConfigUpdaterRegistrar();
                        break;
                    }
                case ("Snapins"):
                    {
                        registrar = new SnapinRegistrar();
                        break;
                    }
                case ("UserAssistanceLinks"):
                    {
                        registrar = new UserAssistanceLinksRegistrar();
                        break;
                    }
                default:
                    {
                        // Any name not listed above throws, including a listed name with different
                        // casing.
                        throw new ArgumentException(Strings.InvalidRegistrarRequested, "extensionType");
                    }
            }

            return registrar;
        }

        public static void RegisterDesktop(string ID)
        {
            // Only a key is created, with no value, which is all GetRegisteredDesktops reads back.
            DataRegistry.CreateKeyedValueSet(DataScope.LocalMachine, _applicationPath, _dataTable).CreateKey(_dataPath, ID);
        }

        public static void UnregisterDesktop(string ID)
        {
            IKeyedValues kvs = DataRegistry.CreateKeyedValueSet(DataScope.LocalMachine, _applicationPath, _dataTable);
            // Removes the key from the same table and data path that RegisterDesktop writes to.
            kvs.RemoveKey(_dataPath, ID);
        }

        public static string[] GetRegisteredDesktops()
        {
            IKeyedValues kvs = DataRegistry.CreateKeyedValueSet(DataScope.LocalMachine, _applicationPath, _dataTable);
            // Only the keys are used; values are ignored, so unlike GetRegisteredExtensions no
            // entry is filtered out.
            IKeyValueSet[] keyValues = kvs.GetAllKeyValueSets(_dataPath);

            // Sized to the key count, so with no desktops registered the result is an empty array,
            // not null.
            string[] ids = new string[keyValues.Length];

            for (int i = 0; i < keyValues.Length; i++)
            {
                ids[i] = keyValues[i].Key;
            }

            return ids;        
        }
    }
}
