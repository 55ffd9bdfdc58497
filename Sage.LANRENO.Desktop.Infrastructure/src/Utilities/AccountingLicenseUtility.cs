using Sage.Licensing;

namespace Sage.LANRENO.Desktop.Infrastructure.Utilities
{
    public static class AccountingLicenseUtility
    {
        /// <summary>
        /// Whether the accounting install on this machine is licensed, as the licensing library says.
        /// </summary>
        public static bool IsAccountingInstallLicensed()
        {
            return LicenseServices.IsInstallLicensed("Accounting");
        }
    }
}
