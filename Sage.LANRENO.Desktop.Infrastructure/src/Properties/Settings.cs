using System.Configuration;
using System.Globalization;

namespace Sage.LANRENO.Desktop.Infrastructure.Properties
{
    /// <summary>
    /// Settings of the desktop from the program's configuration file (appSettings); a missing or
    /// unreadable value gives the default.
    /// </summary>
    internal static class Settings
    {
        /// <summary>
        /// Whether the task information file is refreshed in the background (default false).
        /// </summary>
        public static bool UseTaskInformationFile
        {
            get
            {
                bool value;
                return bool.TryParse(ConfigurationManager.AppSettings["UseTaskInformationFile"], out value) && value;
            }
        }

        /// <summary>
        /// Minutes between refreshes of the task information file (default 60).
        /// </summary>
        public static int UpdateTaskInformationFileIntervalInMinutes
        {
            get
            {
                int value;
                return int.TryParse(ConfigurationManager.AppSettings["UpdateTaskInformationFileIntervalInMinutes"],
                    NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 60;
            }
        }
    }
}
