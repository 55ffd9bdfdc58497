namespace Sage.LANRENO.Desktop.Core.Services
{
    /// <summary>
    /// Company information services of the session current when it is created; the accounting
    /// driver keeps one instance per company folder.
    /// </summary>
    public class CompanyInfoServices
    {
    }
}
