using System.Collections.Generic;
using Sage.Business.Reporting;
using Sage.Business.Reporting.Entities;

namespace Sage.LANRENO.Shell.Interfaces.Services
{
    /// <summary>
    /// Questions asked of report files and data files before and while a report runs.
    /// </summary>
    public interface ICrystalReportService
    {
        bool IsSQLOnlyReport(string reportFilename);

        /// <summary>The data files or SQL tables a run of the report needs; throws when the report cannot use that connection.</summary>
        ReportFileSelectionInfo GetTableSelectionInfo(string reportFilename, string userID, string password, string dataFolder, bool sql);

        /// <summary>Throws with a readable message when the file cannot be used.</summary>
        void ValidateFileForReport(string fileLocation, string fileName, Report report, string userID, string password);

        /// <summary>Selections naming the source files of the report's tsRange lookups.</summary>
        List<ReportFileSelection> GetTSRangeSourceSelectionInformation(Report report, string userID, string password, bool useSQL);
    }
}
