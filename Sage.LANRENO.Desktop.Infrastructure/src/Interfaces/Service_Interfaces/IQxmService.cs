/*
 * Declares an asynchronous QxmMaster existence check that returns a success flag with a message
 * string.
 */
using System.Threading.Tasks;

namespace Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces
{
    public interface IQxmService
    {
        Task<System.Tuple<bool, string>> QxmMasterExistsAsync();
    }
}
