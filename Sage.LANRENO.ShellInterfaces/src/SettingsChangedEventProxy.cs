using System;
using Sage.UI.AppShell;

namespace Sage.LANRENO.ShellInterfaces
{
    /// <summary>
    /// Delegate for settings changed events
    /// </summary>
    /// <param name="strSettingsXML">New settings</param>
    [Serializable]
    public delegate void SettingsChangedEventDelegate(string strSettingsXML);

    /// <summary>
    /// Proxy class that allows a serializable settings changed event handler
    /// This is needed, because any event that is serializable must have its
    /// handlers all be from the same AppDomain.  This object allows us to
    /// use the SettingsChangedEventArguments from the Sage plugin APIs and
    /// pass them across AppDomain boundaries
    /// </summary>
    public class SettingsChangedEventProxy : MarshalByRefObject
    {
        /// <summary>
        /// Destination for settings changed events for this proxy
        /// </summary>
        public event SettingsChangedEventDelegate SettingsChanged;
        /// <summary>
        /// Request an infinite lifetime for the proxy
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService()
        {
            // Null means an infinite remoting lease, so subscribers in another domain keep a live
            // proxy however long no settings change arrives.
            return null;
        }
        /// <summary>
        /// Event handler for settings changed events from the Sage Plugin API
        /// </summary>
        /// <param name="sender">Object that raised the event</param>
        /// <param name="args">Settings Changed event arguments</param>
        public void HandleSettingsChangedEvent(object sender, SettingsChangedEventArguments args)
        {
            // Copies the event into a local so that a handler removed on another thread between
            // the check and the call cannot cause a null invocation.
            SettingsChangedEventDelegate handler = SettingsChanged;
            if (handler != null)
            {
                // Only the XML string is forwarded, so handlers receive plain serializable data
                // and never the sender or the full argument object.
                handler(args.XML);
            }
        }
    }
}
