/*
 * Checks for the QXM master through a repository and returns a tuple of the result and a message.
 * The synchronous repository call runs inside Task.Run, so the awaiting caller is not blocked. The
 * message is the localized not-found text when the check fails and empty when it passes.
 */
using Sage.LANRENO.Desktop.Core.Interfaces.Repository_Interfaces;
using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
using Sage.LANRENO.Desktop.Infrastructure.Repositories;
using System;
using System.Threading.Tasks;

namespace Sage.LANRENO.Desktop.Infrastructure.Services
{
    /// <summary>
    /// QXM Service
    /// </summary>
    public class QxmService : IQxmService
    {
        /// <summary>
        /// Check that QXM Master exits
        /// </summary>
        /// <returns></returns>
        public async Task<Tuple<bool, string>> QxmMasterExistsAsync()
        {
            return await Task.Run( () => 
            {
                // A new repository is created on every call, so no state is kept between checks.
                IQxmMasterRepository qxmMasterReg = new QxmMasterRepository();
                bool bRetVal = qxmMasterReg.QxmMasterExists();
                string strMessage = string.Empty;

                if(!bRetVal)
                {
                    strMessage = Strings.MasterQXMCannotBeFound;
                }
                
                return new Tuple<bool, string>(bRetVal, strMessage);
            });
        }
    }
}
