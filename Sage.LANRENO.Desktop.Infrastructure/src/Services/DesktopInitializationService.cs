/*
 * Runs the desktop startup checks in order and starts the messaging host only when both pass. The
 * constructor resolves the Config Hub, messaging host and QXM services from the Unity container.
 * InitializeAsync first confirms Config Hub is not running, then that the QXM master exists, and
 * returns the first tuple whose Item1 is false. Exceptions are caught and returned as a false
 * tuple with a formatted message.
 */
using System;
using System.Security;
using System.Threading.Tasks;
using Unity;
using Sage.LANRENO.Desktop.Core.Interfaces.Service_Interfaces;
using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;

namespace Sage.LANRENO.Desktop.Infrastructure.Services
{
    /// <summary>
    /// Desktop Initialization Service 
    /// </summary>
    public class DesktopInitializationService : IDesktopInitializationService
    {
        /// <summary>
        /// DesktopInitializationService constructor
        /// </summary>
        /// <param name="container"></param>
        public DesktopInitializationService(UnityContainer container)
        {
            Container = container;
            // All three services are resolved here, so a failed registration throws from the
            // constructor rather than from InitializeAsync.
            ConfigHubService = container.Resolve<IConfigHubService>();
            MessagingHostService = container.Resolve<IMessagingHostService>();
            this.QxmService = container.Resolve<IQxmService>();
        }

        UnityContainer Container { get; set; }

        IConfigHubService ConfigHubService { get; set; }

        IMessagingHostService MessagingHostService { get; set; }

        IQxmService QxmService { get; set; }

        /// <summary>
        /// Start Initialization on async threads
        /// </summary>
        /// <returns></returns>
        public async Task<Tuple<bool, string>> InitializeAsync()
        {
            // Holds the latest check's result; when StartAsync completes, the QXM check's tuple is
            // what gets returned.
            Tuple<bool, string> retVal;

            try
            {
                //// Verify that Config Hub is not running
                retVal = await ConfigHubService.VerifyConfigHubNotRunningAsync();
                // Returning here keeps the later steps from running, so the messaging host never
                // starts after a failed check.
                if (!retVal.Item1)
                {
                    return retVal;
                }

                //// Verify that QXM\MASTER exits
                retVal = await this.QxmService.QxmMasterExistsAsync();
                if (!retVal.Item1)
                {
                    return retVal;
                }

                //// Start Messaging Host Service
                await MessagingHostService.StartAsync();
            }
            catch (SecurityException secExe)
            {
                var message = String.Format (Strings.InsufficientNETRightsToRunFormat, secExe.Message);
                return new Tuple<bool, string> (false, message);
            }
            catch (Exception e)
            {
                var message = String.Format(Strings.CriticalErrorHasOccuredFormat, e.Message);
                return new Tuple<bool, string> (false, message);
            }

            return retVal;
        }
    }
}
