/*
 * Exercises reference counting in the product registrar. Each RegisterProduct or RegisterModule
 * call for an id adds one to its count, and each unregister call takes one away. The last removal
 * moves the entry from the installed list into history. Both lists are read as the
 * InstalledProducts and ProductHistory XML strings, which are parsed back so XPath can check
 * attributes and nesting. The first test takes a product with a module through two removals and
 * checks that events fire, module first, only on the final one. The second removes a module on its
 * own while its product stays.
 */
using System.Collections.Generic;
using System.Xml;
using Sage.Desktop;
using Xunit;

namespace Sage.Tests
{
    public class RegistrationProductTests : TempRootTestBase
    {
        /// <summary>
        /// Loads a registrar XML string into a new document and returns its root, so XPath queries
        /// run relative to Products or to the history root.
        /// </summary>
        private static XmlElement Parse(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            return document.DocumentElement;
        }

        [Fact]
        public void Products_AreCountedAndMovedToHistoryWithTheirModules()
        {
            // The cast gives access to the ProductUnregistered and ModuleUnregistered events,
            // which are subscribed through the concrete type.
            ProductRegistrar registrar = (ProductRegistrar)DesktopRegistrar.ProductRegistrar;
            List<string> events = new List<string>();
            registrar.ProductUnregistered += (sender, id) => events.Add("product " + id);
            registrar.ModuleUnregistered += (sender, id) => events.Add("module " + id);
            registrar.RegisterProduct("P1", "Accounts", "Info", "Customer", "1.0", "R1");
            // Registering P1 a second time raises its count to two and changes its version to 1.1
            // instead of adding a second Product element.
            registrar.RegisterProduct("P1", "Accounts", "Info", "Customer", "1.1", "R1");
            registrar.RegisterModule("P1", "M1", "Payroll", "2.0", "R2");
            // A module whose product was never registered is ignored, as the IsModuleRegistered
            // check below shows.
            registrar.RegisterModule("Unknown", "M2", "Ignored", "1.0", "R3");

            XmlElement installed = Parse(DesktopRegistrar.ProductRegistrar.InstalledProducts);
            XmlElement product = (XmlElement)installed.SelectSingleNode("Product[@id='P1']");
            Assert.Equal("Customer", product.GetAttribute("customer"));
            Assert.Equal("1.1", product.GetAttribute("version"));
            Assert.True(product.HasAttribute("installDate"));
            Assert.Equal("P1", ((XmlElement)product.SelectSingleNode("Module[@id='M1']")).GetAttribute("productId"));
            Assert.False(registrar.IsModuleRegistered("Unknown", "M2"));

            // This removal only lowers P1's count from two to one, so its module stays and no
            // event is raised.
            registrar.UnRegisterProduct("P1");
            Assert.True(registrar.IsModuleRegistered("P1", "M1"));
            Assert.Empty(events);

            // The count reaches zero, so the module is unregistered before its product. Products
            // is left empty and events holds M1 and then P1.
            registrar.UnRegisterProduct("P1");
            Assert.False(registrar.IsProductRegistered("P1"));
            Assert.Equal("<Products />", registrar.InstalledProducts);
            Assert.Equal(new[] { "module M1", "product P1" }, events);
            XmlElement history = Parse(registrar.ProductHistory);
            // In history the removed product keeps no Module children. Its module is recorded
            // separately under Modules, and both carry removeDate.
            Assert.Equal(0, history.SelectNodes("Products/Product[@id='P1']/Module").Count);
            Assert.True(((XmlElement)history.SelectSingleNode("Products/Product[@id='P1']")).HasAttribute("removeDate"));
            Assert.True(((XmlElement)history.SelectSingleNode("Modules/Module[@id='M1']")).HasAttribute("removeDate"));

            // Registered again after its product was removed, the module counts from one.
            registrar.RegisterProduct("P1", "Accounts", "Info", "Customer", "1.2", "R1");
            registrar.RegisterModule("P1", "M1", "Payroll", "2.0", "R2");
            // If the count from before the removal had carried over, the module would still be
            // registered after this one call.
            registrar.UnRegisterModule("P1", "M1");
            Assert.False(registrar.IsModuleRegistered("P1", "M1"));
        }

        [Fact]
        public void Modules_AreCountedAndRemovedAloneWithoutRemoveDate()
        {
            IProductRegistrar registrar = DesktopRegistrar.ProductRegistrar;
            // P0 and M0 go into history through a product removal, so history holds a module entry
            // with removeDate, unlike the M1 entry checked at the end.
            registrar.RegisterProduct("P0", "Old", "Info", "Customer", "1.0", "R0");
            registrar.RegisterModule("P0", "M0", "Removed with its product", "1.0", "R0");
            registrar.UnRegisterProduct("P0");
            registrar.RegisterProduct("P1", "Accounts", "Info", "Customer", "1.0", "R1");
            registrar.RegisterModule("P1", "M1", "Payroll", "2.0", "R2");
            // Registering M1 again keeps a single Module element, raises its count to two and
            // takes version 2.1.
            registrar.RegisterModule("P1", "M1", "Payroll", "2.1", "R2");
            Assert.Equal(1, Parse(registrar.InstalledProducts).SelectNodes("Product/Module").Count);

            // The first removal only lowers the count to one.
            registrar.UnRegisterModule("P1", "M1");
            Assert.True(registrar.IsModuleRegistered("P1", "M1"));

            registrar.UnRegisterModule("P1", "M1");
            Assert.False(registrar.IsModuleRegistered("P1", "M1"));
            Assert.True(registrar.IsProductRegistered("P1"));
            // A module removed alone, while its product is still installed, goes into history with
            // its last version and no removeDate attribute.
            XmlElement module = (XmlElement)Parse(registrar.ProductHistory).SelectSingleNode("Modules/Module[@id='M1']");
            Assert.Equal("2.1", module.GetAttribute("version"));
            Assert.False(module.HasAttribute("removeDate"));
        }
    }
}
