// Stand-in for the shell's global data store and active task registry of the maker's UI library
// (Sage.UI.AppShell): named values shared by the shell's parts, and the tasks running now with
// their window and process.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sage.UI.AppShell
{
    public interface IGlobalDataStore
    {
        void AddData(string key, object value);
        void UpdateData(string key, object value);
        bool Contains(string key);
        object GetData(string key);
    }

    public class GlobalDataStore : IGlobalDataStore
    {
        private readonly Dictionary<string, object> _data = new Dictionary<string, object>();

        /// <exception cref="ArgumentException">The key is already there.</exception>
        public void AddData(string key, object value)
        {
            lock (_data)
            {
                _data.Add(key, value);
            }
        }

        /// <exception cref="KeyNotFoundException">The key is not there.</exception>
        public void UpdateData(string key, object value)
        {
            lock (_data)
            {
                if (!_data.ContainsKey(key))
                {
                    throw new KeyNotFoundException(key);
                }
                _data[key] = value;
            }
        }

        public bool Contains(string key)
        {
            lock (_data)
            {
                return _data.ContainsKey(key);
            }
        }

        public object GetData(string key)
        {
            lock (_data)
            {
                return _data[key];
            }
        }
    }

    public interface ITaskInstance
    {
        bool IsModal { get; }
        IntPtr WindowHandle { get; }
        int ProcessId { get; }
    }

    public class TaskInstance : ITaskInstance
    {
        public TaskInstance(ITask task, int processId, IntPtr windowHandle, bool isModal)
        {
            Task = task;
            ProcessId = processId;
            WindowHandle = windowHandle;
            IsModal = isModal;
        }

        public ITask Task { get; private set; }
        public bool IsModal { get; private set; }
        public IntPtr WindowHandle { get; private set; }
        public int ProcessId { get; private set; }
    }

    public class TaskInstancesCollection : IEnumerable<ITaskInstance>
    {
        private readonly List<ITaskInstance> _instances;

        internal TaskInstancesCollection(List<ITaskInstance> instances)
        {
            _instances = instances;
        }

        public ITaskInstance this[int index]
        {
            get { return _instances[index]; }
        }

        public IEnumerator<ITaskInstance> GetEnumerator()
        {
            return _instances.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public interface IActiveTaskRegistry
    {
        int Count { get; }
        ITask[] RunningTasks { get; }
        TaskInstancesCollection RunningTaskInstances();
    }

    public interface IActiveTaskRegistryProvider
    {
        IActiveTaskRegistry ActiveTaskRegistry { get; }
    }

    public class ActiveTaskRegistry : IActiveTaskRegistry
    {
        private readonly List<TaskInstance> _instances = new List<TaskInstance>();

        public int Count
        {
            get { lock (_instances) { return _instances.Count; } }
        }

        public ITask[] RunningTasks
        {
            get { lock (_instances) { return _instances.ConvertAll(i => i.Task).ToArray(); } }
        }

        public TaskInstancesCollection RunningTaskInstances()
        {
            lock (_instances)
            {
                return new TaskInstancesCollection(_instances.ConvertAll(i => (ITaskInstance)i));
            }
        }

        public void Add(TaskInstance instance)
        {
            lock (_instances)
            {
                _instances.Add(instance);
            }
        }

        public void Remove(TaskInstance instance)
        {
            lock (_instances)
            {
                _instances.Remove(instance);
            }
        }
    }
}
