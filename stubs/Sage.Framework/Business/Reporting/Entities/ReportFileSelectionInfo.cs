// Stand-in for the file-selection entities of the maker's business reporting library
// (Sage.Business.Reporting.Entities): the data files or tables a report run needs, and how the
// user picks them. ToXml/FromXml carry them between processes.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Sage.Business.Reporting.Entities
{
    /// <summary>
    /// Holds the data files or tables that a report run needs, one selection per table, and carries
    /// them between processes as XML. ToXml writes null text fields as empty strings, so they come
    /// back from FromXml as empty rather than null. FromXml reads any TableMode other than "Multi"
    /// as Single.
    /// </summary>
    public enum ReportTableSelectionMode
    {
        /// <summary>Each table is a file the user may browse for.</summary>
        Single,
        /// <summary>Tables are chosen by company code from a list (SQL).</summary>
        Multi
    }

    public class FileSelectionItem
    {
        /// <summary>The file name or code, without extension.</summary>
        public string FileName { get; set; }
    }

    public class ReportFileSelection
    {
        public ReportFileSelection()
        {
            FileSelectionList = new List<FileSelectionItem>();
        }

        public bool AskName { get; set; }
        public List<FileSelectionItem> FileSelectionList { get; set; }
        /// <summary>Extension without dot, e.g. "acm".</summary>
        public string FileExtension { get; set; }
        public string FileLocation { get; set; }
        /// <summary>e.g. "ACCOUNTS".</summary>
        public string FileType { get; set; }
        public string ApplicationAbbreviation { get; set; }
    }

    public class ReportFileSelectionInfo
    {
        public ReportFileSelectionInfo()
        {
            List = new List<ReportFileSelection>();
            ReportTitle = string.Empty;
        }

        public List<ReportFileSelection> List { get; set; }
        public string ReportTitle { get; set; }
        public ReportTableSelectionMode TableMode { get; set; }

        public string ToXml()
        {
            return new XElement("ReportFileSelectionInfo",
                new XAttribute("ReportTitle", ReportTitle ?? string.Empty),
                new XAttribute("TableMode", TableMode),
                List.Select(fs => new XElement("Selection",
                    new XAttribute("AskName", fs.AskName),
                    new XAttribute("FileExtension", fs.FileExtension ?? string.Empty),
                    new XAttribute("FileLocation", fs.FileLocation ?? string.Empty),
                    new XAttribute("FileType", fs.FileType ?? string.Empty),
                    new XAttribute("ApplicationAbbreviation", fs.ApplicationAbbreviation ?? string.Empty),
                    fs.FileSelectionList.Select(f => new XElement("File", new XAttribute("FileName", f.FileName ?? string.Empty)))))).ToString();
        }

        public static ReportFileSelectionInfo FromXml(string xml)
        {
            XElement root = XElement.Parse(xml);
            return new ReportFileSelectionInfo
            {
                ReportTitle = (string)root.Attribute("ReportTitle"),
                TableMode = (string)root.Attribute("TableMode") == ReportTableSelectionMode.Multi.ToString() ? ReportTableSelectionMode.Multi : ReportTableSelectionMode.Single,
                List = root.Elements("Selection").Select(e => new ReportFileSelection
                {
                    AskName = (bool)e.Attribute("AskName"),
                    FileExtension = (string)e.Attribute("FileExtension"),
                    FileLocation = (string)e.Attribute("FileLocation"),
                    FileType = (string)e.Attribute("FileType"),
                    ApplicationAbbreviation = (string)e.Attribute("ApplicationAbbreviation"),
                    FileSelectionList = e.Elements("File").Select(f => new FileSelectionItem { FileName = (string)f.Attribute("FileName") }).ToList()
                }).ToList()
            };
        }
    }
}
