// Stand-in for the about-box data of the maker's common dialogs library (Sage.UI.CommonDialogs):
// the values an about box shows.
namespace Sage.UI.CommonDialogs
{
    /// <summary>Source of the about box's data.</summary>
    public interface IGetAboutBoxData
    {
    }

    public class TSApplicationData : IGetAboutBoxData
    {
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string CDVersion { get; set; }
        public string SuiteVersion { get; set; }
        public string CopyrightYears { get; set; }
        public string CurrentDataFolder { get; set; }
        public bool UseDesktopBranding { get; set; }
        public string ClientNumber { get; set; }
        public string ActivationCode { get; set; }
        public string RegistrationName { get; set; }
        public int UseCount { get; set; }
        public string LicenseRTFPath { get; set; }
        public string DataFolderType { get; set; }
        public string SystemFolder { get; set; }
        public string ApplicationDataFolder { get; set; }
        public string SystemMode { get; set; }
    }
}
