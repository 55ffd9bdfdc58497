using System;
using System.Threading.Tasks;

namespace Sage.LANRENO.Desktop.Core.Interfaces.Service_Interfaces
{
    public interface IConfigHubService
    {
        /// <summary>
        /// False, with a message, while Config Hub is running.
        /// </summary>
        Task<Tuple<bool, string>> VerifyConfigHubNotRunningAsync();
    }
}
