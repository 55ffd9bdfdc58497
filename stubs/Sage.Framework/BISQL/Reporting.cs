// Stand-in for Sage.BISQL.Reporting, the maker's reader of SQL company tables for reports.
// The stand-in's SQL company is the signed-in company (CurrentConnectionInfo): table <PREFIX>.<EXT>
// is the data file of that name in the company's data folder (format: Sage.GoldInterop DataFile),
// and the credentials must be that company's.
using System;
using System.Collections.Generic;
using System.IO;
using Sage.Data.CRE;
using Sage.GoldInterop;

namespace Sage.BISQL
{
    public static class Reporting
    {
        public static void ReadTableRowData(string userName, string password, string filenamePrefix, string filenameExtension, short tableID, List<string> fieldNames, List<List<string>> rows)
        {
            AccountingConnectionInfo info = CurrentConnectionInfo.AccountingInfo;
            if (info == null)
            {
                throw new InvalidOperationException("No company is open.");
            }
            if (userName != info.UserID || password != info.Password)
            {
                throw new UnauthorizedAccessException(string.Format("Login failed for user '{0}'.", userName));
            }
            DataFile.ReadRows(Path.Combine(info.DataFolder, filenamePrefix + "." + filenameExtension), tableID, 0, fieldNames, rows);
        }
    }
}
