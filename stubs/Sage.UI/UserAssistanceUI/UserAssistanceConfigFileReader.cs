// Stand-in for Sage.LS1.UserAssistanceUI.UserAssistanceConfigFileReader (the maker's help window library).
// Reads and writes <UserAssistance><Views><View .../></Views></UserAssistance>: in the schema file each
// View is a pane (Name, Type); in the config file a View holds the window geometry (Height, Width,
// LocationX, LocationY) and the last searched help source (SearchAppName).
using System.IO;
using System.Xml;

namespace Sage.LS1.UserAssistanceUI
{
    public class UserAssistanceConfigFileReader
    {
        private readonly string fileName;

        public UserAssistanceConfigFileReader(string fileName)
        {
            this.fileName = fileName;
        }

        public AssistancePaneAtrributesCollection GetPropertyCollection(bool configFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            AssistancePaneAtrributesCollection views = new AssistancePaneAtrributesCollection();
            foreach (XmlElement view in doc.SelectNodes("/UserAssistance/Views/View"))
            {
                AssistancePaneAttributes item = new AssistancePaneAttributes { Name = Value(view, "Name") };
                if (configFile)
                {
                    item.FormHeight = Value(view, "Height");
                    item.FormWidth = Value(view, "Width");
                    item.LocationX = Value(view, "LocationX");
                    item.LocationY = Value(view, "LocationY");
                }
                else
                {
                    item.Type = Value(view, "Type");
                }
                views.Add(item);
            }
            return views;
        }

        /// <summary>Writes the geometry into the last View of the file (the one the window reads), making it if need be.</summary>
        public void SaveConfigFileAttribute(int height, int width, int locationX, int locationY, string fileName, string searchAppName)
        {
            XmlDocument doc = new XmlDocument();
            if (File.Exists(fileName))
                doc.Load(fileName);
            else
                doc.LoadXml("<UserAssistance></UserAssistance>");
            XmlNode views = doc.DocumentElement.SelectSingleNode("Views") ?? doc.DocumentElement.AppendChild(doc.CreateElement("Views"));
            XmlElement view = (XmlElement)(views.SelectSingleNode("View[last()]") ?? views.AppendChild(doc.CreateElement("View")));
            view.SetAttribute("Height", height.ToString());
            view.SetAttribute("Width", width.ToString());
            view.SetAttribute("LocationX", locationX.ToString());
            view.SetAttribute("LocationY", locationY.ToString());
            if (searchAppName != null)
                view.SetAttribute("SearchAppName", searchAppName);
            doc.Save(fileName);
        }

        private static string Value(XmlElement view, string name)
        {
            XmlAttribute attribute = view.Attributes[name];
            return attribute == null ? null : attribute.Value;
        }
    }
}
