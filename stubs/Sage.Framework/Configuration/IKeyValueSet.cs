// Stand-in for Sage.Configuration.IKeyValueSet (the maker's configuration library): one key of
// the DataRegistry store with its value (null for a key stored without a value).
namespace Sage.Configuration
{
    public interface IKeyValueSet
    {
        string Key { get; }

        string Value { get; set; }
    }
}
