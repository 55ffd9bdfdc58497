using System.Threading.Tasks;
using Sage.LANRENO.Desktop.Core.Interfaces.Service_Interfaces;

namespace Sage.LANRENO.Desktop.Core.Services
{
    /// <summary>
    /// The message boards of this desktop run inside its own process, so there is no separate
    /// messaging host to start: the returned task is already complete.
    /// </summary>
    public class MessagingHostService : IMessagingHostService
    {
        public Task StartAsync()
        {
            return Task.FromResult(true);
        }
    }
}
