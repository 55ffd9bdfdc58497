// Stand-in for Sage.GoldInterop.tsxCore, the interop face of the maker's accounting engine:
// preferences and reads of data files. Machine preferences lie in <root>\Preferences\Machine.xml as
// <Preferences><Section Name="XPREF_TSPREF"><Preference Name="XPREF_LETTERHEAD_STYLE" Value="3"/>
// </Section></Preferences> (root: LibraryManager, env SAGE_DESKTOP_ROOT). Data files: see DataFile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Sage.Configuration;

namespace Sage.GoldInterop
{
    public enum XPref
    {
        XPREF_TSPREF,
        XPREF_LETTERHEAD_STYLE,
        XPREF_LETTERHEAD_PATH
    }

    public static class tsxCore
    {
        public enum PrefLocation
        {
            tsxPrefLocationMachine
        }

        /// <summary>The stand-in engine needs no company to read preferences and data files.</summary>
        public static void Initialize(string dataFolder, string userID, string password)
        {
        }

        /// <summary>The stored preference; when none is stored, the letterhead style is "1" (none) and others are empty.</summary>
        public static string GetPreference(PrefLocation location, XPref section, XPref key)
        {
            // The only location there is: the machine.
            string file = Path.Combine(Path.Combine(LibraryManager.Root, "Preferences"), "Machine.xml");
            string value = null;
            if (File.Exists(file))
            {
                value = XDocument.Load(file).Root.Elements("Section")
                    .Where(s => (string)s.Attribute("Name") == section.ToString())
                    .Elements("Preference")
                    .Where(p => (string)p.Attribute("Name") == key.ToString())
                    .Select(p => (string)p.Attribute("Value"))
                    .FirstOrDefault();
            }
            return value ?? (key == XPref.XPREF_LETTERHEAD_STYLE ? "1" : string.Empty);
        }

        /// <summary>Adds one row per record of the table, the values in the order of the field names.</summary>
        public static void ReadTableRowData(string filePath, short tableID, short keyNumber, List<string> fieldNames, List<List<string>> rows)
        {
            DataFile.ReadRows(filePath, tableID, keyNumber, fieldNames, rows);
        }
    }
}
