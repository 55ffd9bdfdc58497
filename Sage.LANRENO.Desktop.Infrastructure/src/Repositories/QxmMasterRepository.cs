/*
 * Reports whether the QxmMaster file exists in the accounting global folder.
 */
using System.IO;
using Sage.LANRENO.Desktop.Core.Interfaces.Repository_Interfaces;
using Sage.LANRENO.Desktop.Infrastructure.Utilities;

namespace Sage.LANRENO.Desktop.Infrastructure.Repositories
{
    public class QxmMasterRepository : IQxmMasterRepository
    {
        #region IQxmMasterRepository Members
        public bool QxmMasterExists()
        {
            Sage.Configuration.IPaths paths = Paths.GetSolvinorPaths();
            // A null paths object yields false without touching the file system. File.Exists also
            // returns false, rather than throwing, for invalid paths or denied access.
            return paths != null && File.Exists(paths.AccountingPaths.GlobalFolder + @"\master.qxm");
        }
        #endregion
    }
}
