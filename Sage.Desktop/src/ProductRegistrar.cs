namespace Sage.Desktop
{
    using System;
    
    using System.Xml;

    using Sage.Configuration;


    /// <summary>
    /// Registrar object for storing product and module information.
    /// </summary>
    public class ProductRegistrar : IProductRegistrar
    {
        /// <summary>
        /// Tables are opened on first use and then kept per instance.
        /// </summary>
        private IKeyedValues _activeProductTable = null;
        private IKeyedValues _historicProductTable = null;
        private const string _applicationPath = "Common";
        private const string _productDataPath = "Products";
        private const string _moduleDataPath = "Modules";
        private const string _productReferenceDataPath = "ProductReferenceCounts";
        private const string _moduleReferenceDataPath = "ModuleReferenceCounts";
        /// <summary>
        /// Active products, their modules and both reference counts all live in this one table,
        /// under separate paths.
        /// </summary>
        private const string _activeProdutsName = "BestProducts";
        private const string _historicProductsName = "BestProductsHistory";
        

        
        private const string PRODUCTS_ELEMENT_NAME = "Products";
        private const string MODULES_ELEMENT_NAME = "Modules";
        private const string HISTORY_ELEMENT_NAME = "History";
             
        /// <summary>
        /// Notifies listeners that a product registration has been added.
        /// </summary>
        public event ProductRegistrarEventHandler ProductRegistered;

        /// <summary>
        /// Notifies listeners that a module registration has been added.
        /// </summary>
        public event ProductRegistrarEventHandler ModuleRegistered;

        /// <summary>
        /// Notifies listeners that a product registration has been removed.
        /// </summary>
        public event ProductRegistrarEventHandler ProductUnregistered;

        /// <summary>
        /// Notifies listeners that a module registration has been removed.
        /// </summary>
        public event ProductRegistrarEventHandler ModuleUnregistered;

        /// <summary>
        /// Registers a product 
        /// </summary>
        /// <param name="productID">The products unique string identifier.</param>
        /// <param name="productName">The products display name.</param>
        /// <param name="productInfo">Product specific information.</param>
        /// <param name="customerName">Product customer information.</param>
        /// <param name="productVersion">Product version information.</param>
        /// <param name="productRegistration">Product Registration information.</param>
        public void RegisterProduct(string productID, string productName, string productInfo, string customerName, string productVersion, string productRegistration)
        {
            Product product = new Product();
            
            // Re-registering keeps the stored modules, since the old XML is loaded before the
            // fields are overwritten.
            if (IsProductRegistered(productID))
            {
                //Product exists, retrieve details.
                product.Xml = ActiveProducts.GetValue(PRODUCTS_ELEMENT_NAME, productID);                
            }

            product.Id = productID;
            product.Name = productName;
            product.Information = productInfo;
            product.Customer = customerName;
            product.Version = productVersion;
            product.RegistrationNumber = productRegistration;
            // The install date is reset on each registration, so it shows the latest one, not the
            // first.
            product.InstallDate = DateTime.Now;
            ActiveProducts.SetValue(PRODUCTS_ELEMENT_NAME, productID, product.Xml);

            // Each call adds a reference even when the product already exists; the product is
            // removed only after an equal number of UnRegisterProduct calls.
            IncrementReferenceCount(_productReferenceDataPath, productID);
            FireProductRegistered(productID);
        }

        /// <summary>
        /// Registers a new module for a product.
        /// </summary>
        /// <param name="productID">The products unique string identifier.</param>
        /// <param name="moduleID">The String to Uniquely identify the module.</param>
        /// <param name="moduleName">Module display name.</param>
        /// <param name="moduleVersion">Module version information.</param>
        /// <param name="moduleRegistration">Module registration information.</param>
        public void RegisterModule(string productID, string moduleID, string moduleName, string moduleVersion, string moduleRegistration)
        {
            // Registering a module for an unknown product does nothing and fires no event.
            if (IsProductRegistered(productID))
            {
                Product product = new Product();
                product.Xml = ActiveProducts.GetValue(PRODUCTS_ELEMENT_NAME, productID);

                // Any older copy is removed first so the product holds one entry per module id.
                if (product.Modules.Contains(moduleID))
                {
                    //If the module exists, remove the old copy.
                    product.Modules.Remove(moduleID);
                }

                Module module = new Module();
                module.Id = moduleID;
                module.ProductId = productID;
                module.Name = moduleName;                
                module.Version = moduleVersion;
                module.RegistrationNumber = moduleRegistration;
                module.InstallDate = DateTime.Now;                                           

                product.Modules.Add(module);
                                
                ActiveProducts.SetValue(PRODUCTS_ELEMENT_NAME, productID, product.Xml);
                // Counts are kept per product, so the same id under two products has a count in
                // each.
                IncrementReferenceCount(_moduleReferenceDataPath + "\\" + productID, moduleID);
                FireModuleRegistered(moduleID);
            }
        }

        /// <summary>
        /// Removes a product from the list of active products and places it in the Historic list.
        /// </summary>
        /// <param name="productID">Unique product identifier</param>
        public void UnRegisterProduct(string productID)
        {
            if (IsProductRegistered(productID))
            {
                //Get Product.
                Product product = new Product();
                product.Xml = ActiveProducts.GetValue(PRODUCTS_ELEMENT_NAME, productID);
                
                //decrement the reference count and get the value.                                
                int value = DecrementReferenceCount(_productReferenceDataPath, productID);                

                // Above zero only the count drops; the product stays active with its modules
                // unchanged.
                if (value == 0)
                {
                    //No more references, remove the product from the available products list.
                    ActiveProducts.RemoveKey(PRODUCTS_ELEMENT_NAME, productID);

                    // Each module goes to history with the product's removal time, and its
                    // reference count goes with it.
                    foreach (IModule module in product.Modules)
                    {
                        ActiveProducts.RemoveKey(_moduleReferenceDataPath + "\\" + productID, module.Id);
                        //mark the modules as removed from the system and add them to the Historic Products list.
                        module.RemoveDate = DateTime.Now;
                        HistoricProducts.SetValue(MODULES_ELEMENT_NAME, module.Id, module.Xml);
                        FireModuleUnregistered(module.Id);
                    }
                    // Cleared so the product's history entry holds no modules; they are stored
                    // separately under "Modules".
                    product.Modules.Clear();

                    product.RemoveDate = DateTime.Now;                    
                    HistoricProducts.SetValue(PRODUCTS_ELEMENT_NAME, productID, product.Xml);
                    FireProductUnregistered(productID);
                }                       
            }
        }

        /// <summary>
        /// Removes a module from the collection of available modules.
        /// </summary>
        /// <param name="productID">The products unique string identifier to uniquely identify the owner of the module</param>
        /// <param name="moduleID">The Unique identifier for the module</param>
        public void UnRegisterModule(string productID, string moduleID)
        {
            if (IsModuleRegistered(productID, moduleID))
            {
                //Get the owner Product
                Product product = new Product();                
                product.Xml = ActiveProducts.GetValue(PRODUCTS_ELEMENT_NAME, productID);

                //Get the module to be removed
                IModule module = product.Modules.Find(moduleID);                

                // The module was already found by IsModuleRegistered, so Find does not return null
                // here.
                int value = DecrementReferenceCount(_moduleReferenceDataPath + "\\" + productID, moduleID);                

                if (value == 0)
                {
                    //Remove the module and save off to the Historic Products
                    product.Modules.Remove(moduleID);                
                    // No removal date is set on the module, so its history entry has none, unlike
                    // modules removed with their product.
                    HistoricProducts.SetValue(MODULES_ELEMENT_NAME, moduleID, module.Xml);
                    ActiveProducts.SetValue(PRODUCTS_ELEMENT_NAME, productID, product.Xml);
                    FireModuleUnregistered(moduleID);
                }
            }
        }

        /// <summary>
        /// Queries the registry to determine if the pased in product is registered
        /// </summary>
        /// <param name="productID">The product to lookup</param>
        /// <returns>True iff the product is registered</returns>
        public bool IsProductRegistered(string productID)
        {
            return ActiveProducts.Contains(PRODUCTS_ELEMENT_NAME, productID);
        }

        /// <summary>
        /// Adds an extra reference count on a Product or Module
        /// </summary>
        /// <param name="path"></param>
        /// <param name="id"></param>
        /// <returns>The number of reference counts to the passed in product or module.</returns>
        private int IncrementReferenceCount(string path, string id)
        {
            // A missing count starts at 1, so the first registration records 1.
            int value = 1;
            if (ActiveProducts.Contains(path, id))
            {
                value = Convert.ToInt32(ActiveProducts.GetValue(path, id));
                value++;
            }

            ActiveProducts.SetValue(path, id, Convert.ToString(value));
            
            return value;
        }

        /// <summary>
        /// Removes a reference count on a Product or Module
        /// </summary>
        /// <param name="path"></param>
        /// <param name="id"></param>
        /// <returns>The number of reference counts to the passed in product or module.</returns>
        private int DecrementReferenceCount(string path, string id)
        {
            // A missing count returns 0, which callers take as "last reference gone" and remove
            // the entry.
            int value = 0;
            if (ActiveProducts.Contains(path, id))
            {
                value = Convert.ToInt32(ActiveProducts.GetValue(path, id));
                value--;

                // At zero the entry is deleted rather than stored as "0"; a stored 0 would come
                // back as -1 and never be removed.
                if (value == 0)
                {
                    ActiveProducts.RemoveKey(path, id);                    
                }
                else
                {
                    ActiveProducts.SetValue(path, id, Convert.ToString(value));                    
                }
            }
            return value;
        }

        /// <summary>
        /// Queries the registry to determine if the pased in module is registered
        /// </summary>
        /// <param name="productID">The product owning the module</param>
        /// <param name="moduleID">The module to lookup</param>
        /// <returns>True iff the module is registered</returns>
        public bool IsModuleRegistered(string productID, string moduleID)
        {
            bool bReg = false;
            if (IsProductRegistered(productID))
            {
                Product product = new Product();
                product.Xml = ActiveProducts.GetValue(PRODUCTS_ELEMENT_NAME, productID);
 
                bReg = product.Modules.Contains(moduleID);
            }
            return bReg;
        }

       
        /// <summary>
        /// Retrieves an xml representation of all active products.
        /// </summary>
        public string InstalledProducts
        {
            get
            {
                XmlDocument document = new XmlDocument();
                XmlElement elementProducts = document.CreateElement(PRODUCTS_ELEMENT_NAME);

                // One Product instance is reused for every entry; this works only because Load
                // clears modules and each entry sets all its attributes.
                Product product = new Product();

                foreach (IKeyValueSet products in ActiveProducts.GetAllKeyValueSets(PRODUCTS_ELEMENT_NAME))
                {
                    product.Xml = products.Value;
                    elementProducts.AppendChild(product.Save(document));
                }
                return elementProducts.OuterXml;
            }
        }

        /// <summary>
        /// Retrieves an xml representation of all products that have been removed.
        /// </summary>
        public string ProductHistory
        {
            get
            {
                XmlDocument document = new XmlDocument();
                XmlElement elementProducts = document.CreateElement(PRODUCTS_ELEMENT_NAME);                
                XmlElement elementModules = document.CreateElement(MODULES_ELEMENT_NAME);                
                XmlElement elementHistory = document.CreateElement(HISTORY_ELEMENT_NAME);

                // The output is History holding Products then Modules, and the two lists are both
                // present even when empty.
                elementHistory.AppendChild(elementProducts);
                elementHistory.AppendChild(elementModules);

                foreach (IKeyValueSet products in HistoricProducts.GetAllKeyValueSets(PRODUCTS_ELEMENT_NAME))
                {
                    Product product = new Product();
                    product.Xml = products.Value;
                    elementProducts.AppendChild(product.Save(document));
                }                

                foreach (IKeyValueSet modules in HistoricProducts.GetAllKeyValueSets(MODULES_ELEMENT_NAME))
                {
                    Module module = new Module();
                    module.Xml = modules.Value;
                    elementModules.AppendChild(module.Save(document));
                }

                return elementHistory.OuterXml;
            }
        }
       
        /// <summary>
        /// Provides access to the active products registry table
        /// </summary>
        private IKeyedValues ActiveProducts
        {
            get
            {
                // Opened lazily on first use and kept for the life of this registrar.
                if (_activeProductTable == null)
                {                    
                    _activeProductTable = DataRegistry.CreateKeyedValueSet(DataScope.LocalMachine, _applicationPath, _activeProdutsName);
                }
                return _activeProductTable;
            }
        }

        /// <summary>
        /// Provides access to the product history registry table
        /// </summary>
        private IKeyedValues HistoricProducts
        {
            get
            {
                if (_historicProductTable == null)
                {
                    _historicProductTable = DataRegistry.CreateKeyedValueSet(DataScope.LocalMachine, _applicationPath, _historicProductsName);
                }

                return _historicProductTable;
            }
        }

        /// <summary>
        /// Fire ProductRegistered event.
        /// </summary>
        /// <param name="id"></param>
        private void FireProductRegistered(string id)
        {
            // Handlers run synchronously, after the store has been updated.
            if (ProductRegistered != null)
            {
                ProductRegistered(this, id);
            }
        }

        /// <summary>
        /// Fire ModuleRegistered event.
        /// </summary>
        /// <param name="id"></param>
        private void FireModuleRegistered(string id)
        {
            if (ModuleRegistered != null)
            {
                ModuleRegistered(this, id);
            }
        }

        /// <summary>
        /// Fire ProductUnregistered event.
        /// </summary>
        /// <param name="id"></param>
        private void FireProductUnregistered(string id)
        {
            if (ProductUnregistered != null)
            {
                ProductUnregistered(this, id);
            }
        }

        /// <summary>
        /// Fire ModuleUnregistered event.
        /// </summary>
        /// <param name="id"></param>
        private void FireModuleUnregistered(string id)
        {
            if (ModuleUnregistered != null)
            {
                ModuleUnregistered(this, id);
            }
        }
    }
}
