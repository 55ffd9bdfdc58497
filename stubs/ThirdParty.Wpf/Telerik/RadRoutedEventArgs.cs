// Stand-in for Telerik UI for WPF's routed event arguments (Telerik.Windows.RadRoutedEventArgs):
// a WPF RoutedEventArgs for handlers of the form (object sender, RadRoutedEventArgs e).
using System;
using System.Windows;

namespace Telerik.Windows
{
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((EventHandler<RadRoutedEventArgs>)genericHandler)(genericTarget, this);
        }
    }
}
