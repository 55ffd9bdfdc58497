// Stand-in for Sage.Configuration.IKeyedValues (the maker's configuration library): a view onto
// one (scope, application path, table) of the DataRegistry store. Paths may contain '\'.
namespace Sage.Configuration
{
    public interface IKeyedValues
    {
        void SetValue(string path, string key, string value);

        string GetValue(string path, string key);

        bool Contains(string path, string key);

        void RemoveKey(string path, string key);

        void CreateKey(string path, string key);

        IKeyValueSet[] GetAllKeyValueSets(string path);
    }
}
