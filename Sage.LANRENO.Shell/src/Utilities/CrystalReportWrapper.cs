/*
 * Holds one loaded Report, which must not be null at construction, and repoints its tables.
 * SetTableLocation selects every table whose current location has the given extension, compared
 * without the dot and ignoring case. It moves each of those tables to the named file in the
 * report's data folder and applies the user ID and password as log-on info. When no table matches,
 * it throws InvalidOperationException and changes nothing.
 */
using System;
using System.IO;
using System.Linq;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using Sage.Business.Reporting;
using Sage.LANRENO.Shell.Interfaces;

namespace Sage.LANRENO.Shell.Utilities
{
    /// <summary>
    /// Points the tables of a loaded business report at data files in its data folder.
    /// </summary>
    public class CrystalReportWrapper : ICrystalReportWrapper
    {
        private readonly Report _report;

        public CrystalReportWrapper(Report report)
        {
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }
            _report = report;
        }

        public void SetTableLocation(string fileExtension, string fileName, string userID, string password)
        {
            var tables = _report.Document.Database.Tables
                .Where(t => string.Equals(Path.GetExtension(t.Location).TrimStart('.'), fileExtension, StringComparison.OrdinalIgnoreCase))
                .ToList();
            if (tables.Count == 0)
            {
                throw new InvalidOperationException(string.Format("The report reads no {0} file.", fileExtension));
            }
            foreach (Table table in tables)
            {
                // A DataFolder of C:\D with file name a.dat gives C:\D\a.dat; a null folder leaves
                // just a.dat.
                table.Location = Path.Combine(_report.DataFolder ?? string.Empty, fileName);
                var logOn = new TableLogOnInfo();
                logOn.ConnectionInfo.UserID = userID;
                logOn.ConnectionInfo.Password = password;
                table.ApplyLogOnInfo(logOn);
            }
        }
    }
}
