/*
 * Declares one asynchronous initialization step that returns a success flag paired with a message
 * string.
 */
using System;
using System.Threading.Tasks;

namespace Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces
{
    public interface IDesktopInitializationService 
    {
        Task<Tuple<bool,string>> InitializeAsync();
    }
}
