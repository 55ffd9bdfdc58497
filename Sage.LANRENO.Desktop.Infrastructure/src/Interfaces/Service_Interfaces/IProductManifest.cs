/*
 * Declares read-only manifest data: an untyped ArrayList of suites and the current version string.
 */
using System.Collections;
namespace Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces
{
    public interface IProductManifest
    {
        ArrayList Suites { get; }

        string CurrentVersion { get; }
    }
}
