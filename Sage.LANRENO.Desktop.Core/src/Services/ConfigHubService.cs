/*
 * Checks on a thread-pool task whether a process named ConfigHub is running. It answers with a
 * pair: false plus a message telling the user to close Config Hub, or true plus an empty string.
 */
using System;
using System.Threading.Tasks;
using Sage.LANRENO.Desktop.Core.Interfaces.Service_Interfaces;
using Sage.LANRENO.Desktop.Core.Utility;

namespace Sage.LANRENO.Desktop.Core.Services
{
    /// <summary>
    /// The desktop must not start while Config Hub (process "ConfigHub") is running.
    /// </summary>
    public class ConfigHubService : IConfigHubService
    {
        private const string ConfigHubProcessName = "ConfigHub";

        public Task<Tuple<bool, string>> VerifyConfigHubNotRunningAsync()
        {
            return Task.Run(() => ProcessUtilities.IsProcessRunning(ConfigHubProcessName)
                ? new Tuple<bool, string>(false, "Config Hub is running. Close Config Hub, then start the desktop again.")
                : new Tuple<bool, string>(true, string.Empty));
        }
    }
}
