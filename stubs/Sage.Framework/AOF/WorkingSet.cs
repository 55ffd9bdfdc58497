// Stand-in for the working set and session of the maker's application object framework
// (Sage.AOF): named values shared within a scope (here: this process).
using System;
using System.Collections.Generic;

namespace Sage.AOF
{
    public interface ISession
    {
        object GetObject(string name);
    }

    public enum WorkingSetScope
    {
        ThisProcess
    }

    public static class Constants
    {
        public const string Session = "Session";
    }

    public class WorkingSet : IDisposable
    {
        private static readonly Dictionary<string, object> _process = new Dictionary<string, object>();

        public bool Contains(string name, WorkingSetScope scope)
        {
            lock (_process)
            {
                return _process.ContainsKey(name);
            }
        }

        public object GetValue(string name, WorkingSetScope scope)
        {
            lock (_process)
            {
                object value;
                return _process.TryGetValue(name, out value) ? value : null;
            }
        }

        public void SetValue(string name, object value, WorkingSetScope scope)
        {
            lock (_process)
            {
                _process[name] = value;
            }
        }

        public void Dispose()
        {
        }
    }
}
