// Stand-in for the namespace Sage.Business.Reporting.ViewModels of the maker's business reporting
// library. The code imports it but uses none of its types.
namespace Sage.Business.Reporting.ViewModels
{
    internal static class NamespaceMarker
    {
    }
}
