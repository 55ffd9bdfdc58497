using Sage.LANRENO.ShellInterfaces;
using Sage.UI.AppShell;
using Xunit;

namespace Sage.Tests
{
    public class ShellSettingsTests
    {
        // MarshallablePlugin itself needs System.AddIn.Contract, which Mono lacks; the proxy is its desktop end.
        // ReportUserControlViewModel (the plug-in's arguments) does not load either: its FrameworkElement field needs PresentationFramework.
        [Fact]
        public void SettingsChange_IsRelayedAsItsXml()
        {
            var proxy = new SettingsChangedEventProxy();
            string relayed = null;
            proxy.SettingsChanged += xml => relayed = xml;

            proxy.HandleSettingsChangedEvent(this, new SettingsChangedEventArguments("<Settings><IsUsable>true</IsUsable></Settings>"));

            Assert.Equal("<Settings><IsUsable>true</IsUsable></Settings>", relayed);
        }
    }
}
