// Stand-in for the AppShell settings contract of the maker's UI library (Sage.UI.AppShell):
// ISettings (what a tab window or task exposes for saving/restoring its state) and the
// serializable event arguments that carry the settings XML.
using System;

namespace Sage.UI.AppShell
{
    /// <summary>Settings a tab window or task exposes; XML holds its state as a &lt;Settings&gt; document.</summary>
    public interface ISettings
    {
        bool IsUsable { get; set; }
        bool IsActive { get; set; }
        string DocumentTitle { get; set; }
        string XML { get; set; }
        event EventHandler<SettingsChangedEventArguments> SettingsChanged;
    }

    /// <summary>Carries the new settings XML; serializable so it can cross process boundaries.</summary>
    [Serializable]
    public class SettingsChangedEventArguments : EventArgs
    {
        public SettingsChangedEventArguments(string xml)
        {
            XML = xml;
        }

        public string XML { get; private set; }
    }
}
