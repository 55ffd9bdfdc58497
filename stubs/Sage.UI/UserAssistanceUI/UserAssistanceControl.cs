// Stand-in for Sage.LS1.UserAssistanceUI.UserAssistanceControl (the maker's help window control).
// Panes are stacked in the control, one per schema View: a "Search" pane lists search results, any
// other pane shows topics (the last such pane). A help source is a folder under
// <SharedConfigLocation>/Common Desktop/Version 2.0/User Assistance, and each topic in it a "<topic>.txt" file.
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Sage.Configuration;

namespace Sage.LS1.UserAssistanceUI
{
    public class UserAssistanceControl : UserControl
    {
        private readonly Label titleLabel = new Label { Dock = DockStyle.Top, Visible = false };
        private TableLayoutPanel panes;
        private TextBox topicView;
        private ListBox searchList;

        /// <summary>The help source of the last search.</summary>
        public string sSearchAppName { get; private set; }

        /// <param name="appshellInstanceId">The desktop shell's ID; this stand-in does not need it.</param>
        public UserAssistanceControl(IContainer container, string appshellInstanceId)
        {
            container.Add(this);
            Controls.Add(titleLabel);
        }

        public string ApplicationTitle
        {
            get { return titleLabel.Text; }
            set { titleLabel.Text = value; titleLabel.Visible = !string.IsNullOrEmpty(value); }
        }

        private static string HelpFolder
        {
            get { return Path.Combine(LibraryManager.SharedConfigLocation, "Common Desktop", "Version 2.0", "User Assistance"); }
        }

        /// <param name="host">The form the panes dock in.</param>
        public void IntializeDockingWindows(Form host)
        {
            panes = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1 };
            Controls.Add(panes);
            panes.BringToFront();
        }

        public void AddControl(AssistancePaneAttributes pane)
        {
            Control view = pane.Type == "Search"
                ? (Control)(searchList = new ListBox { Name = "searchList", IntegralHeight = false })
                : (topicView = new TextBox { Name = "topicView", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical });
            view.Dock = DockStyle.Fill;
            Panel box = new Panel { Name = pane.Name, Dock = DockStyle.Fill };
            box.Controls.Add(view);
            box.Controls.Add(new Label { Text = pane.Name, Dock = DockStyle.Top });
            panes.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            panes.Controls.Add(box, 0, panes.RowCount++);
        }

        public void RegisterSearchListEvent()
        {
            if (searchList != null)
                searchList.SelectedIndexChanged += delegate
                {
                    if (searchList.SelectedItem != null)
                        SetHelpTopicPage((string)searchList.SelectedItem, sSearchAppName);
                };
        }

        /// <summary>Shows the topic, from the given help source or, when that is null, from the first source that has it.</summary>
        public void SetHelpTopicPage(string topic, string helpSource)
        {
            if (topicView == null)
                return;
            string folder = helpSource == null ? HelpFolder : Path.Combine(HelpFolder, helpSource);
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, topic + ".txt", SearchOption.AllDirectories) : new string[0];
            Array.Sort(files);
            topicView.Text = files.Length > 0 ? File.ReadAllText(files[0]) : "Topic not found: " + topic;
        }

        /// <summary>Lists the topics of the help source whose text holds the keyword.</summary>
        public void SetHelpResults(string helpSource, string keyword)
        {
            sSearchAppName = helpSource;
            if (searchList == null)
                return;
            searchList.Items.Clear();
            string folder = Path.Combine(HelpFolder, helpSource);
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.txt") : new string[0];
            Array.Sort(files);
            foreach (string file in files)
                if (File.ReadAllText(file).IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0)
                    searchList.Items.Add(Path.GetFileNameWithoutExtension(file));
        }
    }
}
