namespace Sage.Desktop
{
    using System;
    using System.Xml;
    
    /// <summary>
    /// Base class for Product and Module.
    /// </summary>
    internal class ProductBase
    {
        private const string ID_ATTRIBUTE_NAME = "id";
        private const string NAME_ATTRIBUTE_NAME = "name";
        private const string INFO_ATTRIBUTE_NAME = "information";
        private const string INSTALLDATE_ATTRIBUTE_NAME = "installDate";       
        private const string REMOVEDATE_ATTRIBUTE_NAME = "removeDate";
        private const string VERSION_ATTRIBUTE_NAME = "version";
        private const string REG_ATTRIBUTE_NAME = "registration";
        private string _id = "";
        private string _name = "";
        private string _information = "";
        private string _version = "";
        private string _registration = "";
        private DateTime _installDate = DateTime.MinValue;
        /// <summary>
        /// DateTime.MinValue means "not set": such dates are left out of the saved XML and so never
        /// recorded.
        /// </summary>
        private DateTime _removeDate = DateTime.MinValue;

        public ProductBase()
        {
        }

        /// <summary>
        /// Get/set the unique id
        /// </summary>
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Get/Set the product/module name
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Get/Set the product/module information
        /// </summary>
        public string Information
        {
            get { return _information; }
            set { _information = value; }
        }

        /// <summary>
        /// Get/Set the product/module install date
        /// </summary>
        public DateTime InstallDate
        {
            get { return _installDate; }
            set { _installDate = value; }

        }

        /// <summary>
        /// Get/Set product/module removal date.  If DateTime.MinValue, product has not been removed.
        /// </summary>
        public DateTime RemoveDate
        {
            get { return _removeDate; }
            set { _removeDate = value; }
        }

        /// <summary>
        /// Get/Set the product/module version.
        /// </summary>
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>
        /// Get/Set the product/module RegistrationNumber
        /// </summary>
        public string RegistrationNumber
        {
            get { return _registration; }
            set { _registration = value; }
        }

        /// <summary>
        /// Saves generic properties to the given xml node pased on properties defined at this level ot the hierarchy.
        /// </summary>
        /// <param name="node">Node to store properties to.</param>
        protected void SaveToXML(XmlDocument document, XmlNode node)
        {
            XmlAttribute attribute;

            attribute = document.CreateAttribute(ID_ATTRIBUTE_NAME);
            attribute.Value = this.Id;
            node.Attributes.Append(attribute);

            attribute = document.CreateAttribute(NAME_ATTRIBUTE_NAME);
            attribute.Value = this.Name;
            node.Attributes.Append(attribute);

            attribute = document.CreateAttribute(INFO_ATTRIBUTE_NAME);
            attribute.Value = this.Information;
            node.Attributes.Append(attribute);

            if (this.InstallDate != DateTime.MinValue)
            {
                attribute = document.CreateAttribute(INSTALLDATE_ATTRIBUTE_NAME);
                // The "s" format writes sortable local time with no zone, e.g.
                // 2020-03-04T05:06:07, which Convert.ToDateTime reads back.
                attribute.Value = this.InstallDate.ToString("s");
                node.Attributes.Append(attribute);
            }

            if (this.RemoveDate != DateTime.MinValue)
            {
                attribute = document.CreateAttribute(REMOVEDATE_ATTRIBUTE_NAME);
                attribute.Value = this.RemoveDate.ToString("s");
                node.Attributes.Append(attribute);
            }

            attribute = document.CreateAttribute(VERSION_ATTRIBUTE_NAME);
            attribute.Value = this.Version;
            node.Attributes.Append(attribute);

            attribute = document.CreateAttribute(REG_ATTRIBUTE_NAME);
            attribute.Value = this.RegistrationNumber;
            node.Attributes.Append(attribute);
        }
         
        /// <summary>
        /// Loads generic properties from the pased in node based on the properties defined at this level of the hierarchy.
        /// </summary>
        /// <param name="node">Node storing generic product/module properties.</param>
        protected void LoadFromXML(XmlNode node)
        {
            // Each attribute is optional; a missing one leaves the current value, so a reused
            // instance can carry fields over.
            if (node.Attributes[ID_ATTRIBUTE_NAME] != null)
            {
                this.Id = node.Attributes[ID_ATTRIBUTE_NAME].Value;
            }
     
            if (node.Attributes[NAME_ATTRIBUTE_NAME] != null)
            {
                this.Name = node.Attributes[NAME_ATTRIBUTE_NAME].Value;
            }

            if (node.Attributes[INFO_ATTRIBUTE_NAME] != null)
            {
                this.Information = node.Attributes[INFO_ATTRIBUTE_NAME].Value;
            }

            if (node.Attributes[INSTALLDATE_ATTRIBUTE_NAME] != null)
            {
                // Parsed with the current culture; the sortable form written by SaveToXML parses
                // the same under any culture.
                this.InstallDate = Convert.ToDateTime(node.Attributes[INSTALLDATE_ATTRIBUTE_NAME].Value);
            }

            if (node.Attributes[REMOVEDATE_ATTRIBUTE_NAME] != null)
            {
                this.RemoveDate = Convert.ToDateTime(node.Attributes[REMOVEDATE_ATTRIBUTE_NAME].Value);
            }

            if (node.Attributes[VERSION_ATTRIBUTE_NAME] != null)
            {
                this.Version = node.Attributes[VERSION_ATTRIBUTE_NAME].Value;
            }

            if (node.Attributes[REG_ATTRIBUTE_NAME] != null)
            {
                this.RegistrationNumber = node.Attributes[REG_ATTRIBUTE_NAME].Value;
            }
        }
    }
}
