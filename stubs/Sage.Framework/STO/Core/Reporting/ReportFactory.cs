// Stand-in for Sage.STO.Core.Reporting.ReportFactory (the maker's reporting core). The report
// it creates has no document loaded: it answers the questions asked of report files and of the
// company's connection. Report files of the stand-ins are XML with the root <Report Version="2">
// (see ThirdParty.Wpf CrystalDecisions ReportDocument); an older or missing Version needs an upgrade.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Sage.Data.CRE;

namespace Sage.STO.Core.Reporting
{
    public class ReportFactory
    {
        public IReport CreateReport()
        {
            return new FileReport();
        }
    }

    internal class FileReport : IReport
    {
        /// <summary>The report file version the stand-ins read.</summary>
        private const int CurrentVersion = 2;

        public IEnumerable<IParameterFieldDefinition> ParameterFieldDefinitions
        {
            get { return Enumerable.Empty<IParameterFieldDefinition>(); }
        }

        public IFormulaFieldDefinition GetFormulaFieldDefinition(string name)
        {
            return null;
        }

        public LetterheadType SelectedLetterheadType { get; set; }

        public string CustomLetterheadImageFilename { get; set; }

        public void InsertCustomLetterhead()
        {
            throw new InvalidOperationException("No report is loaded.");
        }

        /// <summary>Gives the signed-in company's credentials when the folder is that company's data folder.</summary>
        public bool GetSQLConnectionInformation(string directory, ref string userName, ref string password)
        {
            AccountingConnectionInfo info = CurrentConnectionInfo.AccountingInfo;
            if (info == null || string.IsNullOrEmpty(directory) || !SameFolder(info.DataFolder, directory))
            {
                return false;
            }
            userName = info.UserID;
            password = info.Password;
            return true;
        }

        public bool DoesReportNeedUpgrade(string reportFilename)
        {
            XElement root = XDocument.Load(reportFilename).Root;
            if (root == null || root.Name.LocalName != "Report")
            {
                throw new InvalidDataException(string.Format("{0} is not a report file.", reportFilename));
            }
            int version;
            return !int.TryParse((string)root.Attribute("Version"), out version) || version < CurrentVersion;
        }

        private static bool SameFolder(string first, string second)
        {
            return string.Equals(Path.GetFullPath(first).TrimEnd('\\', '/'), Path.GetFullPath(second).TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);
        }
    }
}
