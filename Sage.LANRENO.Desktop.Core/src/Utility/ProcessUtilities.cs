using System.Diagnostics;

namespace Sage.LANRENO.Desktop.Core.Utility
{
    public static class ProcessUtilities
    {
        /// <summary>
        /// Whether a process with this name (without ".exe") runs on this machine.
        /// </summary>
        public static bool IsProcessRunning(string processName)
        {
            var processes = Process.GetProcessesByName(processName);
            foreach (var process in processes)
            {
                process.Dispose();
            }

            return processes.Length > 0;
        }
    }
}
