/*
 * Contract with one asynchronous operation, StartAsync, that returns an awaitable Task.
 */
using System.Threading.Tasks;

namespace Sage.LANRENO.Desktop.Core.Interfaces.Service_Interfaces
{
    public interface IMessagingHostService
    {
        Task StartAsync();
    }
}
