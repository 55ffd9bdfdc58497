namespace Sage.Desktop
{
    using System;
    using System.Xml;
    

    /// <summary>
    /// Class to hold Module data.
    /// </summary>
    /// <remarks>
    /// A module is another way of thinking about a feature in an application.  Examples are
    /// Customer Manager, Remote Office, Import/Export.
    /// </remarks>
    internal class Module : ProductBase, IModule    
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public Module()
        {
        }

        private const string MODULE_ELEMENT_NAME = "Module";
        private const string PRODUCT_ID_ATTRIBUTE_NAME = "productId";      

        /// <summary>
        /// Empty by default, so a module saved before its owner is set writes an empty productId.
        /// </summary>
        private string _productId = "";

        /// <summary>
        /// Get/Set the unique id of the parent product.
        /// </summary>
        public string ProductId
        {
            get { return _productId; }
            set { _productId = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="node">
        /// XmlNode containing module data.
        /// </param>
        public Module(XmlNode node)
        {
            Load(node);
        }

        /// <summary>
        /// Load a Module from Xml.
        /// </summary>
        /// <param name="node">XmlNode containing outer xml for the product.</param>
        public void Load(XmlNode node)
        {            
            // A missing productId attribute leaves the current value, so loading onto a reused
            // instance keeps the old owner.
            if (node.Attributes[PRODUCT_ID_ATTRIBUTE_NAME] != null)
            {
                ProductId = node.Attributes[PRODUCT_ID_ATTRIBUTE_NAME].Value;
            }

            this.LoadFromXML(node);
        }
        
        /// <summary>
        /// Saves the product to the given xml document
        /// </summary>
        /// <param name="doc">Xml document for resulting xml node</param>
        /// <returns>New XmlNode representing this Module.</returns>
        public XmlNode Save(XmlDocument doc)
        {
            XmlElement node = doc.CreateElement(MODULE_ELEMENT_NAME);

            // Base attributes are written first and productId last, giving attribute order id,
            // name, ..., productId.
            SaveToXML(doc, node);

            XmlAttribute attribute = doc.CreateAttribute(PRODUCT_ID_ATTRIBUTE_NAME);            
            attribute.Value = ProductId;
            node.Attributes.Append(attribute);           

            return node;
        }

        /// <summary>
        /// Retrieves/Sets the Xml Representation of the Module.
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

                // Takes the first Module element anywhere in the document; XML with none passes
                // null to Load, which then throws.
                this.Load(document.SelectSingleNode(@"//Module"));              
            }
        }        
    }
}
