/*
 * Drives the help window in-process. The constructor copies the shipped User Assistance data into
 * the temporary root. Each test then builds MainFrm from command-line arguments, shows it, pumps
 * messages once and finds its controls by name. The argument count selects the mode: an instance
 * id alone opens an empty window, adding a topic shows that topic, and adding a search term fills
 * the result list. The View element in UAConfig.xml supplies the window size and position, which
 * are written back on close. The schema file names the panes that must appear.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Sage.LS1.UserAssistance;
using Xunit;

namespace Sage.Tests
{
    // The help window as Program starts it (new MainFrm(args)), shown under Xvfb on a temp copy of the shipped data.
    public class UserAssistanceTests : TempRootTestBase
    {
        /// <summary>
        /// The User Assistance folder under the temporary root, from which UAConfig.xml and the
        /// schema are read and where individual tests overwrite them.
        /// </summary>
        private readonly string folder;

        public UserAssistanceTests()
        {
            folder = Path.Combine(Root, "Shared", "Common Desktop", "Version 2.0", "User Assistance");
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SageData", "Shared", "Common Desktop", "Version 2.0", "User Assistance");
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                // Appends the path below the shipped folder to the copy folder, keeping
                // subfolders. Because shipped has no trailing separator, the substring starts with
                // one.
                string copy = folder + file.Substring(shipped.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                // The target must not exist yet, because File.Copy without the overwrite flag
                // throws on an existing file.
                File.Copy(file, copy);
            }
        }

        private static MainFrm Show(params string[] args)
        {
            MainFrm form = new MainFrm(args);
            form.Show();
            // DoEvents lets the form handle its pending load and layout messages before any
            // control is inspected.
            Application.DoEvents();
            return form;
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls as well. Single throws unless exactly one control has that
            // name.
            return (T)form.Controls.Find(name, true).Single();
        }

        private XmlElement[] Views(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(folder, file));
            // Returns every View element of the file, in document order.
            return doc.SelectNodes("/UserAssistance/Views/View").Cast<XmlElement>().ToArray();
        }

        [Fact]
        public void ShowsOnePanePerSchemaView()
        {
            MainFrm form = Show("shell", "Welcome");
            foreach (XmlElement view in Views("UASchemaStarter.xml"))
                Assert.True(Find<Control>(form, view.GetAttribute("Name")).Visible);
            form.Close();
        }

        [Fact]
        public void TwoArgumentsShowTheTopic()
        {
            MainFrm form = Show("shell", "Welcome");
            Assert.StartsWith("Welcome to the desktop.", Find<TextBox>(form, "topicView").Text);
            form.Close();
        }

        [Fact]
        public void ThreeArgumentsListTheMatchingTopics()
        {
            // Arguments are the shell id, the search application and the term. The upper-case term
            // still finds two topics, listed as Tasks and then Welcome.
            MainFrm form = Show("shell", "Desktop", "TASK");
            ListBox list = Find<ListBox>(form, "searchList");
            Assert.Equal(new[] { "Tasks", "Welcome" }, list.Items.Cast<string>());
            // Selecting a result loads that topic into topicView.
            list.SelectedItem = "Tasks";
            Assert.StartsWith("Tasks", Find<TextBox>(form, "topicView").Text);
            form.Close();
            // Closing the window saved the search application name as SearchAppName on the only
            // View in UAConfig.xml.
            Assert.Equal("Desktop", Views("UAConfig.xml").Single().GetAttribute("SearchAppName"));
        }

        [Fact]
        public void InstanceIdAloneWithAnEmptySettingsFileOpensTheWindow()
        {
            // Replaces the settings with a Views element that holds no View.
            File.WriteAllText(Path.Combine(folder, "UAConfig.xml"), "<UserAssistance><Views/></UserAssistance>");
            MainFrm form = Show("shell");
            Assert.True(form.Visible);
            Assert.Equal(string.Empty, Find<TextBox>(form, "topicView").Text);
            form.Close();
        }

        [Fact]
        public void GeometryIsRestoredAndSavedOnClose()
        {
            File.WriteAllText(Path.Combine(folder, "UAConfig.xml"),
                "<UserAssistance><Views><View Height=\"500\" Width=\"300\" LocationX=\"150\" LocationY=\"60\"/></Views></UserAssistance>");
            MainFrm form = Show("shell", "Welcome");
            // Height and Width set the client area, not the outer window size.
            Assert.Equal(new Size(300, 500), form.ClientSize);
            Assert.Equal(new Point(150, 60), form.Location);
            form.ClientSize = new Size(350, 450);
            form.Location = new Point(40, 30);
            form.Close();
            XmlElement saved = Views("UAConfig.xml").Single();
            // The saved values follow the changed client size and location, in the order Height,
            // Width, LocationX, LocationY.
            Assert.Equal(new[] { "450", "350", "40", "30" },
                new[] { "Height", "Width", "LocationX", "LocationY" }.Select(saved.GetAttribute));
        }
    }
}
