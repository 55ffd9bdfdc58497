// Stand-in for the named-property helpers of the maker's reflection library (Sage.Reflection):
// reads and writes an owner object's public instance properties by name.
using System;
using System.Reflection;

namespace Sage.Reflection
{
    public interface INamedProperty
    {
        object GetPropertyValue(string propName);
        void SetPropertyValue(string propName, object val);
        bool HasProperty(string propName);
    }

    public class PropertyResolver : INamedProperty
    {
        private readonly object _owner;

        public PropertyResolver(object owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }
            _owner = owner;
        }

        public object GetPropertyValue(string propName)
        {
            return Find(propName).GetValue(_owner, null);
        }

        public void SetPropertyValue(string propName, object val)
        {
            Find(propName).SetValue(_owner, val, null);
        }

        public bool HasProperty(string propName)
        {
            return Property(propName) != null;
        }

        private PropertyInfo Property(string propName)
        {
            return _owner.GetType().GetProperty(propName, BindingFlags.Public | BindingFlags.Instance);
        }

        private PropertyInfo Find(string propName)
        {
            PropertyInfo property = Property(propName);
            if (property == null)
            {
                throw new ArgumentException(string.Format("{0} has no public property '{1}'.", _owner.GetType().Name, propName), "propName");
            }
            return property;
        }
    }
}
