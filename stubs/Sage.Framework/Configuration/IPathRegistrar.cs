// Stand-in for Sage.Configuration.IPathRegistrar (the maker's configuration library): the COM-visible
// face of PathRegistrar that DesktopRegistrar hands out.
using System.Runtime.InteropServices;

namespace Sage.Configuration
{
    [ComVisible(true)]
    public interface IPathRegistrar
    {
        string ResolveUrl(string url);
    }
}
