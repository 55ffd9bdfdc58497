// Stand-in for Sage.Configuration.DataScope (the maker's configuration library): the part of
// the DataRegistry store a view reads and writes.
namespace Sage.Configuration
{
    public enum DataScope
    {
        /// <summary>Entries shared by every user of the machine.</summary>
        LocalMachine,
        /// <summary>The current user's entries; reads also see the LocalMachine entries beneath them.</summary>
        User
    }
}
