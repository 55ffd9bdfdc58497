// Stand-in for Sage.Diagnostics.MessageType (the maker's diagnostics library): the kind of an
// event-log message.
namespace Sage.Diagnostics
{
    public enum MessageType
    {
        Error,
        Warning,
        Information
    }
}
