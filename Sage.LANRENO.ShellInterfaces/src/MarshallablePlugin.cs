using System;
using System.AddIn.Contract;
using System.Windows;
using Sage.UI.AppShell;

namespace Sage.LANRENO.ShellInterfaces
{
    /// <summary>
    /// A marshallable wrapper around Sage AppShell plugins
    /// Contains settings as well as a hosting window to display UI that the
    /// plugin generates
    /// </summary>
    public class MarshallablePlugin : MarshalByRefObject
    {
        /// <summary>
        /// Constructor requires a non-null settings object, because it subscribes to its event
        /// right away even though the accessors below tolerate a null Settings.
        /// </summary>
        public MarshallablePlugin(ISettings settings, INativeHandleContract window)
        {
            Settings = settings;
            Window = window;
            // The wrapper stays subscribed for the life of the settings object, so that object
            // keeps this wrapper reachable until it is released.
            Settings.SettingsChanged += Settings_SettingsChanged;
        }
        /// <summary>
        /// Marshallable Window
        /// </summary>
        public INativeHandleContract Window { get; set; }
        /// <summary>
        /// Sage settings interface, either local or remote
        /// depending on side of AppDomain boundary Plugin is running in
        /// </summary>
        private ISettings Settings { get; set; }
        /// <summary>
        /// Triggered when the settings change
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<SettingsChangedEventArguments> SettingsChanged;

        /// <summary>
        /// Request infinite lifetime for this object
        /// </summary>
        /// <returns>null if successful</returns>
        public override object InitializeLifetimeService()
        {
            // Returning null gives the remoting lease an infinite lifetime, so the proxy held by
            // the host never expires while idle; the object then lives until its AppDomain
            // unloads.
            return null;
        }
        /// <summary>
        /// Passthrough event handler for settings changed event
        /// </summary>
        /// <param name="sender">Object that raised teh event</param>
        /// <param name="args"><see cref="SettingsChangedEventArguments"/> for event</param>
        private void Settings_SettingsChanged(object sender, SettingsChangedEventArguments args)
        {
            // Re-raises the event with this wrapper as sender, so handlers on the other side of
            // the domain boundary see the marshallable object rather than the underlying settings.
            SettingsChanged?.Invoke(this, args);
        }
        /// <summary>
        /// Set whether the settings can be used
        /// </summary>
        /// <param name="bIsUsable">Can the settings vbe used</param>
        public void SetSettingsIsUsable(bool bIsUsable)
        {
            if (Settings != null)
            {
                Settings.IsUsable = bIsUsable;
            }
        }
        /// <summary>
        /// Is the present settings object usable
        /// </summary>
        /// <returns>true if settings object can be and is used</returns>
        public bool GetSettingsIsUsable()
        {
            // A missing settings object reads as not usable instead of throwing.
            return Settings != null && Settings.IsUsable;
        }
        /// <summary>
        /// Set settings object to be active
        /// </summary>
        /// <param name="bIsActive">is settings active or not</param>
        public void SetSettingsIsActive(bool bIsActive)
        {
            if (Settings != null)
            {
                Settings.IsActive = bIsActive;
            }
        }
        /// <summary>
        /// Is the settings object active
        /// </summary>
        /// <returns></returns>
        public bool GetSettingsIsActive()
        {
            return Settings != null && Settings.IsActive;
        }
        /// <summary>
        /// Set the title of the settings document
        /// </summary>
        /// <param name="strDocumentTitle"></param>
        public void SetSettingsDocumentTitle(string strDocumentTitle)
        {
            if (Settings != null)
            {
                Settings.DocumentTitle = strDocumentTitle;
            }
        }
        /// <summary>
        /// Get the settings document title
        /// </summary>
        /// <returns></returns>
        public string GetSettingsDocumentTitle()
        {
            // A missing settings object yields an empty title here, whereas GetSettingsXML returns
            // null in the same case.
            return Settings == null ? "" : Settings.DocumentTitle;
        }

        /// <summary>
        /// Set the serialized XML of the sessings
        /// </summary>
        /// <param name="strXML">Serialized settings to be loaded</param>
        public void SetSettingsXML(string strXML)
        {
            // Setters silently do nothing when there is no settings object, so callers get no
            // signal that the value was dropped.
            if (Settings != null)
            {
                Settings.XML = strXML;
            }
        }
        /// <summary>
        /// Get the serialized XML of the settings
        /// </summary>
        /// <returns>
        /// Settings contents as an XML string,
        /// or null if the settings are not valid
        /// </returns>
        public string GetSettingsXML()
        {
            return Settings == null ? null : Settings.XML;
        }
    }
}
