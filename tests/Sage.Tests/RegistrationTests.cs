/*
 * Checks the desktop list and the extension registrars that DesktopRegistrar returns for each
 * extension type. A desktop name is kept once, and a repeated extension key keeps only its newest
 * path. Each type's entries are stored under a path name that can differ from the type name, and
 * DataRegistry reads them back in user scope from that path. Unknown type names and empty
 * extension paths are rejected with ArgumentException.
 */
using System;
using System.Linq;
using Sage.Configuration;
using Sage.Desktop;
using Xunit;

namespace Sage.Tests
{
    public class RegistrationTests : TempRootTestBase
    {
        [Fact]
        public void Desktops_AreRegisteredListedAndUnregistered()
        {
            DesktopRegistrar.RegisterDesktop("Accounting");
            DesktopRegistrar.RegisterDesktop("Payroll");
            // Registering Accounting a second time adds no duplicate and leaves the order as
            // Accounting, Payroll.
            DesktopRegistrar.RegisterDesktop("Accounting");
            Assert.Equal(new[] { "Accounting", "Payroll" }, DesktopRegistrar.GetRegisteredDesktops());

            DesktopRegistrar.UnregisterDesktop("Accounting");
            // Unregistering a name that was never registered does not throw and changes nothing.
            DesktopRegistrar.UnregisterDesktop("NeverRegistered");
            Assert.Equal(new[] { "Payroll" }, DesktopRegistrar.GetRegisteredDesktops());
        }

        /// <summary>
        /// Each row pairs the type name passed to GetRegistrar with the name it is stored under.
        /// Only the Help and DesktopExtenders rows differ.
        /// </summary>
        [Theory]
        [InlineData("Help", "HelpFolders")]
        [InlineData("HomePageFolders", "HomePageFolders")]
        [InlineData("TemplateFolders", "TemplateFolders")]
        [InlineData("DesktopExtenders", "Extenders")]
        [InlineData("ConfigurationUpdaters", "ConfigurationUpdaters")]
        [InlineData("Snapins", "Snapins")]
        [InlineData("UserAssistanceLinks", "UserAssistanceLinks")]
        public void Extensions_AreStoredUnderTheirTypesPath(string extensionType, string storedPath)
        {
            IExtensionRegistrar registrar = DesktopRegistrar.GetRegistrar(extensionType);
            registrar.RegisterExtension("Ext1", @"C:\Old");
            // Registering Ext1 again replaces its path, so only C:\New is listed.
            registrar.RegisterExtension("Ext1", @"C:\New");
            registrar.RegisterExtension("Ext2", @"C:\Other");

            // A new GetRegistrar call sees the same entries, so they come from the shared store
            // rather than from the first registrar instance.
            IExtensionSet[] listed = DesktopRegistrar.GetRegistrar(extensionType).GetRegisteredExtensions();
            Assert.Equal(new[] { "Ext1=C:\\New", "Ext2=C:\\Other" }, listed.Select(e => e.Key + "=" + e.Path));
            // The desktop reads the same entries per user (ApplicationManager.AppDriverFiles).
            IKeyValueSet[] stored = DataRegistry.CreateKeyedValueSet(DataScope.User, @"Common Desktop\Extensions", "Extensions").GetAllKeyValueSets(storedPath);
            // There are two entries, not three, because the second Ext1 registration reused its
            // key.
            Assert.Equal(2, stored.Length);
            // A key reserved without a value under the same path is not listed.
            DataRegistry.CreateKeyedValueSet(DataScope.LocalMachine, @"Common Desktop\Extensions", "Extensions").CreateKey(storedPath, "Reserved");

            // The second removal of Ext1 finds nothing and does not throw. The Reserved key,
            // written without a value, is also missing from the list.
            registrar.UnRegisterExtension("Ext1");
            registrar.UnRegisterExtension("Ext1");
            Assert.Equal(new[] { "Ext2" }, registrar.GetRegisteredExtensions().Select(e => e.Key));
        }

        [Fact]
        public void GetRegistrar_RejectsUnknownTypes()
        {
            // Type names match by case, so lowercase help fails just as the empty name does.
            Assert.Throws<ArgumentException>(() => DesktopRegistrar.GetRegistrar("help"));
            Assert.Throws<ArgumentException>(() => DesktopRegistrar.GetRegistrar(""));
            // Even a known type rejects an empty extension path.
            Assert.Throws<ArgumentException>(() => DesktopRegistrar.GetRegistrar("Help").RegisterExtension("Key", ""));
        }
    }
}
