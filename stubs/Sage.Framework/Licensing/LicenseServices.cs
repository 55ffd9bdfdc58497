// Stand-in for the licence check of the maker's licensing library (Sage.Licensing). The project
// keeps licence checks in force and ships no licence: every product answers "not licensed".
namespace Sage.Licensing
{
    public static class LicenseServices
    {
        /// <summary>Whether the named product's install on this machine is licensed: always false here.</summary>
        public static bool IsInstallLicensed(string productName)
        {
            return false;
        }
    }
}
