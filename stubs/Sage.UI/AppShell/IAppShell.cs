// Stand-in for the application shell contract of the maker's UI library (Sage.UI.AppShell):
// IAppShell (what the shell offers its drivers, tasks and providers), the shell's message names,
// the load-cancel exception, the title event, the status bar and the shell's icon list.
using System;
using System.Collections.Generic;
using Sage.Messaging;
using Sage.Reflection;

namespace Sage.UI.AppShell
{
    public interface IAppShell
    {
        string ID { get; }
        IMessageBoard LocalMessageBoard { get; }
        IMessageBoard BroadcastMessageBoard { get; }
        IGlobalDataStore GlobalDataStore { get; }
        IActiveTaskRegistry ActiveTaskRegistry { get; }
        /// <summary>The application settings, readable by property name.</summary>
        INamedProperty ApplicationInfo { get; }
        IStatusBar StatusBar { get; }
        IImageManager ImageManager { get; }
        /// <summary>The shell's content windows: executed tasks add their windows here.</summary>
        IContentWindows ContentWindows { get; }
        IEnumerable<string> CommandLine { get; }
        bool IsClosing { get; }
        int WindowHandle { get; set; }
        string DefaultWebPage { get; set; }
        event EventHandler<TitleUpdateEventArgs> BeforeWindowTitleUpdate;
    }

    public class TitleUpdateEventArgs : EventArgs
    {
    }

    public interface IStatusBar
    {
        string Text { get; set; }
        bool Visible { get; set; }
        void ShowProgress(string description, int minValue, int maxValue, int initialValue, int step);
        void IncrementProgress();
        void DecrementProgress();
    }

    public interface IImageManager
    {
        /// <summary>Returns the index of key in the shell's image list, adding it first when it is new.</summary>
        int AddIconToImageList(string key, IntPtr iconHandle);
    }

    /// <summary>Nothing here draws the icons, so only the keys are kept.</summary>
    public class ImageManager : IImageManager
    {
        private readonly List<string> _keys = new List<string>();

        public int AddIconToImageList(string key, IntPtr iconHandle)
        {
            int index = _keys.IndexOf(key);
            if (index >= 0)
            {
                return index;
            }
            _keys.Add(key);
            return _keys.Count - 1;
        }
    }

    public static class tsAppShellMessages
    {
        public const string REFRESH_WINDOW_TITLE = "REFRESH_WINDOW_TITLE";
        public const string APPSHELL_CLOSING = "APPSHELL_CLOSING";
        public const string APPSHELL_CLOSING_ABORTED = "APPSHELL_CLOSING_ABORTED";
        public const string APPSHELL_CLOSE = "APPSHELL_CLOSE";
        public const string APP_DRIVERS_INITIALIZATION_COMPLETE = "APP_DRIVERS_INITIALIZATION_COMPLETE";
        public const string APP_LOAD_COMPLETE = "APP_LOAD_COMPLETE";
        public const string LOAD_CATALOG = "LOAD_CATALOG";
        public const string RELOAD_CATALOG = "RELOAD_CATALOG";
        public const string EXECUTE_TASK_FROM_PROVIDER = "EXECUTE_TASK_FROM_PROVIDER";
    }

    [Serializable]
    public class LoadCanceledException : Exception
    {
        public LoadCanceledException()
            : base("Loading was canceled.")
        {
        }

        public LoadCanceledException(string message)
            : base(message)
        {
        }

        public LoadCanceledException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
