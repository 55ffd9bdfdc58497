// Stand-in data files for the accounting engine (tsxCore) and the SQL reporting reader (BISQL).
// A data file is XML: <DataFile><Table ID="1"><Record ACCTNO="1000" ACCTDESCR="Cash"/>...</Table></DataFile>.
// Key 0 is the order of the records in the file; key n > 0 sorts by the n-th field asked for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Sage.GoldInterop
{
    internal static class DataFile
    {
        internal static void ReadRows(string filePath, short tableID, short keyNumber, List<string> fieldNames, List<List<string>> rows)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException(string.Format("The data file {0} does not exist.", filePath), filePath);
            }
            XElement table = XDocument.Load(filePath).Root.Elements("Table")
                .FirstOrDefault(t => (string)t.Attribute("ID") == tableID.ToString());
            if (table == null)
            {
                throw new InvalidDataException(string.Format("The data file {0} has no table {1}.", filePath, tableID));
            }
            IEnumerable<List<string>> records = table.Elements("Record")
                .Select(r => fieldNames.Select(f => (string)r.Attribute(f) ?? string.Empty).ToList());
            if (keyNumber > 0 && keyNumber <= fieldNames.Count)
            {
                records = records.OrderBy(r => r[keyNumber - 1], StringComparer.OrdinalIgnoreCase);
            }
            rows.AddRange(records);
        }
    }
}
