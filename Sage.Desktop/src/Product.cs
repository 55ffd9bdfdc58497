namespace Sage.Desktop
{
    using System.Xml;
    

    /// <summary>
    /// Class to hold Product data.
    /// </summary>
    /// <remarks>
    /// All of ACT!, Peachtree, etc are examples of a product.
    /// </remarks>
    internal class Product : ProductBase, IProduct
    {
        private const string PRODUCT_ELEMENT_NAME = "Product";
        private const string CUSTOMER_ATTRIBUTE_NAME = "customer";
        private string _customer = "";
        private ModuleCollection _modules = new ModuleCollection();

        /// <summary>
        /// Default Constructor
        /// </summary>
        public Product()
        {
        }

        /// <summary>
        /// Retrieves/Sets the Xml Representation of the Product.
        /// </summary>
        public string Xml
        {
            get
            {
                XmlDocument document = new XmlDocument();
                return this.Save(document).OuterXml;
            }
            
            set
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(value);

                this.Load(document.SelectSingleNode(@"//Product"));
                
            }
        }
         
        /// <summary>
        /// Load a Product from Xml.
        /// </summary>
        /// <param name="productNode">XmlNode containing outer xml for the product.</param>        
        public void Load(XmlNode productNode)
        {            
            // The customer attribute is required: a node without it throws here, unlike the
            // optional base attributes.
            this.Customer = productNode.Attributes[CUSTOMER_ATTRIBUTE_NAME].Value;
            LoadFromXML(productNode);

            // Cleared first so a reused Product instance does not keep modules from its previous
            // load.
            this.Modules.Clear();
            // Only this product's own Module children are loaded, also when the document holds
            // several products.
            foreach (XmlNode node in productNode.SelectNodes(@"Module"))
            {
                this.Modules.Add(new Module(node));
            }
        }

        /// <summary>
        /// Saves the product to the given xml document
        /// </summary>
        /// <param name="document">Xml document for resulting xml node</param>
        /// <returns>New XmlNode representing this Product.</returns>
        public XmlNode Save(XmlDocument document)
        {
            XmlElement node = document.CreateElement(PRODUCT_ELEMENT_NAME);

            XmlAttribute attribute;

            attribute = document.CreateAttribute(CUSTOMER_ATTRIBUTE_NAME);
            attribute.Value = Customer;
            node.Attributes.Append(attribute);
            SaveToXML(document, node);

            foreach (IModule module in Modules)
            {
                // Each module is assumed to be a Module; any other IModule put in the collection
                // fails this cast.
                node.AppendChild(((Module)module).Save(document));
            }

            return node;
        }

        /// <summary>
        /// Get or Set the customer name to be represented in the product.
        /// </summary>
        public string Customer
        {
            get { return _customer; }
            set { _customer = value; }
        }      
        
        /// <summary>
        /// Retrieves Modules registered to this product.
        /// </summary>
        public IModuleCollection Modules
        {
            get { return _modules; }            
        }
    }
}
