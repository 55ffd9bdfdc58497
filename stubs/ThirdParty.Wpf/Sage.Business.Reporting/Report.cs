// Stand-in for Sage.Business.Reporting.Report, the maker's business report over a Crystal report
// document (kept here, beside the Crystal stand-in, because its Document is a Crystal type; the
// Sage.Framework stand-ins it uses are referenced from this project).
// The data files a table needs are described by the report formula "tsFileSelection(<table name>)",
// a quoted string "<application abbreviation>;<ask|fixed>;<code>,<code>...;<dat|sql|both>": whether
// the user is asked for the file, the file codes offered, and the connections the table can use.
// The table's file extension is that of its Location.
using System;
using System.IO;
using System.Linq;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using Sage.Business.Reporting.Entities;

namespace Sage.Business.Reporting
{
    public class Report : IDisposable
    {
        public Report()
        {
            Document = new ReportDocument();
            Formulas = new ReportFormulas(Document);
        }

        public ReportDocument Document { get; private set; }
        public ReportFormulas Formulas { get; private set; }
        /// <summary>The data folder given to Configure.</summary>
        public string DataFolder { get; private set; }

        public void Load(string reportFilename)
        {
            Document.Load(reportFilename);
        }

        /// <summary>
        /// Sets the company and connection the report reads: tables with one fixed file point at it in
        /// the data folder, and every table logs on with the given user. The stand-in uses none of the
        /// other flags.
        /// </summary>
        public void Configure(string dataFolder, string userID, string password, bool promptForLogOn, bool useSQLConnection, bool showProgress, bool saveData)
        {
            DataFolder = dataFolder;
            foreach (Table table in Document.Database.Tables)
            {
                string[] selection = ReadSelection(table);
                string[] codes = selection == null ? new string[0] : Codes(selection);
                if (selection != null && selection[1] != "ask" && codes.Length == 1)
                {
                    table.Location = Path.Combine(dataFolder, Path.ChangeExtension(codes[0], Path.GetExtension(table.Location)));
                }
                var logOn = new TableLogOnInfo();
                logOn.ConnectionInfo.UserID = userID;
                logOn.ConnectionInfo.Password = password;
                table.ApplyLogOnInfo(logOn);
            }
        }

        /// <summary>True when every table that names its files can be read over SQL only.</summary>
        public bool IsSQLOnly
        {
            get
            {
                var selections = Document.Database.Tables.Select(ReadSelection).Where(s => s != null).ToList();
                return selections.Count > 0 && selections.All(s => s[3] == "sql");
            }
        }

        /// <summary>The file selections of the report's tables for a data-file or SQL connection; throws when a table cannot use that connection.</summary>
        public ReportFileSelectionInfo GetFileSelectionInfo(bool useSQLConnection)
        {
            var info = new ReportFileSelectionInfo
            {
                ReportTitle = Document.SummaryInfo.ReportTitle,
                TableMode = useSQLConnection ? ReportTableSelectionMode.Multi : ReportTableSelectionMode.Single
            };
            foreach (Table table in Document.Database.Tables)
            {
                string[] selection = ReadSelection(table);
                if (selection == null)
                {
                    continue;
                }
                if (selection[3] == (useSQLConnection ? "dat" : "sql"))
                {
                    throw new InvalidOperationException(string.Format("The table {0} cannot be read over a {1} connection.", table.Name, useSQLConnection ? "SQL" : "data file"));
                }
                var fs = new ReportFileSelection
                {
                    AskName = selection[1] == "ask",
                    FileExtension = Path.GetExtension(table.Location).TrimStart('.'),
                    FileLocation = DataFolder,
                    FileType = table.Name,
                    ApplicationAbbreviation = selection[0]
                };
                fs.FileSelectionList.AddRange(Codes(selection).Select(c => new FileSelectionItem { FileName = c }));
                info.List.Add(fs);
            }
            return info;
        }

        public void Dispose()
        {
            // The stand-in's document reads the report file whole in Load and holds nothing open.
        }

        private string[] ReadSelection(Table table)
        {
            string text = Formulas.GetFormulaText("tsFileSelection(" + table.Name + ")");
            if (text == null)
            {
                return null;
            }
            string[] parts = text.Trim().Trim('"').Split(';').Select(p => p.Trim()).ToArray();
            if (parts.Length != 4)
            {
                throw new InvalidDataException(string.Format("The file selection of table {0} is not valid.", table.Name));
            }
            parts[1] = parts[1].ToLowerInvariant();
            parts[3] = parts[3].ToLowerInvariant();
            return parts;
        }

        private static string[] Codes(string[] selection)
        {
            return selection[2].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim()).ToArray();
        }
    }

    public class ReportFormulas
    {
        private readonly ReportDocument _document;

        internal ReportFormulas(ReportDocument document)
        {
            _document = document;
        }

        /// <summary>The formula's text, or null when the report has no formula of that name.</summary>
        public string GetFormulaText(string name)
        {
            FormulaFieldDefinition formula = _document.DataDefinition.FormulaFields.FirstOrDefault(f => f.Name == name);
            return formula == null ? null : formula.Text;
        }
    }
}
