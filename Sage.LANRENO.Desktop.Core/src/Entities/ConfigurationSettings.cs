using Sage.UI.AppShell;

namespace Sage.LANRENO.Desktop.Core.Entities
{
    /// <summary>
    /// The settings of a desktop configuration. The three secondary start pages are shown until a
    /// configuration says otherwise.
    /// </summary>
    public class ConfigurationSettings
    {
        public ConfigurationSettings()
        {
            ShowMySage = true;
            ShowSCPC = true;
            ShowSSO = true;
        }

        public string DefaultWebPage { get; set; }

        public ITask DefaultCrystalReport { get; set; }

        public bool ShowMySage { get; set; }

        public bool ShowSCPC { get; set; }

        public bool ShowSSO { get; set; }
    }
}
