// Stand-in for the product manifest of the maker's services library (Sage.Services): the
// installed suites and their products, read from the products that installers register in the
// DataRegistry store (LocalMachine, "Common", table "BestProducts", path "Products": id -> Product
// XML, as Sage.Desktop's ProductRegistrar writes it). Each registered product is a suite named by
// its name attribute with its version; its modules are the suite's products (module id, version).
using System;
using System.Collections;
using System.Xml;
using Sage.Configuration;

namespace Sage.Services
{
    public class ProductManifest : IDisposable
    {
        private readonly bool _installedOnly;
        private ArrayList _suites;

        /// <param name="installedOnly">true: products and modules with a removeDate are left out.</param>
        public ProductManifest(bool installedOnly)
        {
            _installedOnly = installedOnly;
        }

        public ArrayList Suites
        {
            get
            {
                if (_suites == null)
                {
                    _suites = new ArrayList();
                    foreach (IKeyValueSet set in DataRegistry.CreateKeyedValueSet(DataScope.LocalMachine, "Common", "BestProducts").GetAllKeyValueSets("Products"))
                    {
                        if (!string.IsNullOrEmpty(set.Value))
                        {
                            XmlDocument document = new XmlDocument();
                            document.LoadXml(set.Value);
                            XmlElement product = (XmlElement)document.SelectSingleNode("//Product");
                            if (product != null && Included(product))
                            {
                                Suite suite = new Suite(product.GetAttribute("name"), product.GetAttribute("version"));
                                foreach (XmlElement module in product.SelectNodes("Module"))
                                {
                                    if (Included(module))
                                    {
                                        suite.Products.Add(new Product(module.GetAttribute("id"), module.GetAttribute("version")));
                                    }
                                }
                                _suites.Add(suite);
                            }
                        }
                    }
                }
                return _suites;
            }
        }

        public void Dispose()
        {
            _suites = null;
        }

        private bool Included(XmlElement element)
        {
            return !_installedOnly || !element.HasAttribute("removeDate");
        }
    }

    public class Suite
    {
        private readonly ArrayList _products = new ArrayList();

        public Suite(string name, string version)
        {
            Name = name;
            Version = version;
        }

        public string Name { get; private set; }
        public string Version { get; private set; }

        public ArrayList Products
        {
            get { return _products; }
        }
    }

    public class Product
    {
        public Product(string productName, string version)
        {
            ProductName = productName;
            Version = version;
        }

        public string ProductName { get; private set; }
        public string Version { get; private set; }
    }
}
