/*
 * Wraps report files loaded through the Report type. IsSQLOnlyReport and GetTableSelectionInfo
 * each load the file into a Report that is disposed on return. GetTableSelectionInfo first
 * configures that Report with the data folder, credentials and SQL choice. ValidateFileForReport
 * checks only that the data file exists. GetTSRangeSourceSelectionInformation works on a Report
 * the caller has already loaded and does not dispose it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CrystalDecisions.CrystalReports.Engine;
using Sage.Business.Reporting;
using Sage.Business.Reporting.Entities;
using Sage.LANRENO.Shell.Interfaces.Services;
using Sage.STO.Core.Reporting;

namespace Sage.LANRENO.Shell.Services
{
    /// <summary>
    /// Reads report files to tell which data files a run needs, and checks data files.
    /// </summary>
    public class CrystalReportService : ICrystalReportService
    {
        public bool IsSQLOnlyReport(string reportFilename)
        {
            using (var report = new Report())
            {
                report.Load(reportFilename);
                return report.IsSQLOnly;
            }
        }

        public ReportFileSelectionInfo GetTableSelectionInfo(string reportFilename, string userID, string password, string dataFolder, bool sql)
        {
            using (var report = new Report())
            {
                report.Load(reportFilename);
                report.Configure(dataFolder, userID, password, false, sql, false, false);
                return report.GetFileSelectionInfo(sql);
            }
        }

        public void ValidateFileForReport(string fileLocation, string fileName, Report report, string userID, string password)
        {
            // A null folder becomes empty, so the bare file name is resolved against the working
            // directory; for example, a null folder with a.dat checks a.dat.
            if (!File.Exists(Path.Combine(fileLocation ?? string.Empty, fileName)))
            {
                throw new FileNotFoundException(string.Format("The data file {0} was not found in {1}.", fileName, fileLocation));
            }
        }

        /// <summary>
        /// One selection per file extension that a tsRange lookup names: the report's own selection
        /// for that extension, else one that asks the user for the file in the report's data folder.
        /// </summary>
        public List<ReportFileSelection> GetTSRangeSourceSelectionInformation(Report report, string userID, string password, bool useSQL)
        {
            // A report whose selection info throws InvalidOperationException still gets fallback
            // selections for every extension found below.
            List<ReportFileSelection> tables;
            try
            {
                tables = report.GetFileSelectionInfo(useSQL).List;
            }
            catch (InvalidOperationException)
            {
                tables = new List<ReportFileSelection>();
            }
            var result = new List<ReportFileSelection>();
            // A parameter is kept only if its name maps to a tsRange criteria formula, that
            // formula's text parses into lookup criteria, and its extension is not already in the
            // result; DAT and dat count as one.
            foreach (ParameterFieldDefinition parameter in report.Document.DataDefinition.ParameterFields)
            {
                // Only the extension is read later; the other variables exist because the parsers
                // fill them by ref.
                string formulaName = "", extension = "", idField = "", descriptionField = "";
                int fileID = 0, keyNumber = 0;
                if (!TSRangeParameterInfo.GetTSRangeLookupCriteriaFormulaName(parameter.ParameterFieldName, ref formulaName) ||
                    !TSRangeParameterInfo.GetTSRangeLookupCriteria(report.Formulas.GetFormulaText(formulaName), ref extension, ref fileID, ref idField, ref keyNumber, ref descriptionField) ||
                    result.Any(fs => string.Equals(fs.FileExtension, extension, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                // A matching selection from the report is reused as is; otherwise the fallback
                // asks the user for the file, with FileType set to the upper-cased extension, so
                // dat gives DAT.
                result.Add(tables.FirstOrDefault(fs => string.Equals(fs.FileExtension, extension, StringComparison.OrdinalIgnoreCase))
                    ?? new ReportFileSelection { AskName = true, FileExtension = extension, FileLocation = report.DataFolder, FileType = extension.ToUpper(), ApplicationAbbreviation = string.Empty });
            }
            return result;
        }
    }
}
