// Stand-in for the application shell contract of the maker's UI library (Sage.UI.AppShell):
// IAppShell (what the shell offers its drivers, tasks and providers), the shell's message names,
// the load-cancel exception, the title event, the status bar and the shell's icon list.
using System;
using System.Collections.Generic;
using System.Drawing;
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
        /// <summary>Stores a copy of the icon under key and returns its index in the shell's image list.</summary>
        int AddIconToImageList(string key, IntPtr iconHandle);
    }

    public class ImageManager : IImageManager
    {
        private readonly List<string> _keys = new List<string>();
        private readonly List<Icon> _icons = new List<Icon>();

        public int AddIconToImageList(string key, IntPtr iconHandle)
        {
            Icon icon = (Icon)Icon.FromHandle(iconHandle).Clone();
            int index = _keys.IndexOf(key);
            if (index >= 0)
            {
                _icons[index] = icon;
                return index;
            }
            _keys.Add(key);
            _icons.Add(icon);
            return _icons.Count - 1;
        }

        public Icon this[int index]
        {
            get { return _icons[index]; }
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
