/*
 * Hosts a WebBrowser with back, forward, home and refresh buttons, and keeps the tab's settings in
 * step with it. The constructor stores both addresses and navigates to the initial one when it is
 * not empty. URL and DocumentTitle are refreshed when a page finishes loading; that also marks the
 * control usable and raises SettingsChanged. Setting XML updates HomeURL and DocumentTitle
 * directly and starts navigation to a new URL, whose completion then reports back through the same
 * load handler.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Sage.UI.AppShell;

namespace Sage.LANRENO.Shell.Views
{
    /// <summary>
    /// The web browser of the web tab. Its settings XML is
    /// &lt;Settings&gt;&lt;URL/&gt;&lt;HomeURL/&gt;&lt;IsUsable/&gt;&lt;DocumentTitle/&gt;&lt;/Settings&gt;; setting it may give
    /// only some of these. SettingsChanged carries it after each page has loaded.
    /// </summary>
    internal partial class HostWebBrowserChildUserControl : UserControl
    {
        public HostWebBrowserChildUserControl(string initialURL, string homeURL)
        {
            InitializeComponent();
            HomeURL = homeURL;
            // URL holds the requested address until the first load completes and replaces it with
            // the address actually loaded.
            URL = initialURL;
            if (!string.IsNullOrEmpty(initialURL))
            {
                Browser.Navigate(initialURL);
            }
        }

        public string URL { get; private set; }
        public string HomeURL { get; private set; }
        public bool IsUsable { get; set; }
        public bool IsActive { get; set; }
        public string DocumentTitle { get; set; }

        public string XML
        {
            get
            {
                return new XElement("Settings",
                    new XElement("URL", URL ?? string.Empty),
                    new XElement("HomeURL", HomeURL ?? string.Empty),
                    new XElement("IsUsable", IsUsable ? "true" : "false"),
                    new XElement("DocumentTitle", DocumentTitle ?? string.Empty)).ToString(SaveOptions.DisableFormatting);
            }
            set
            {
                XElement settings = XElement.Parse(value);
                // IsUsable is not read from the XML, and the URL element only triggers navigation
                // rather than setting URL.
                if (settings.Element("HomeURL") != null)
                {
                    HomeURL = settings.Element("HomeURL").Value;
                }
                if (settings.Element("DocumentTitle") != null)
                {
                    DocumentTitle = settings.Element("DocumentTitle").Value;
                }
                // The explicit cast gives null when URL is missing, so a missing or empty URL
                // leaves the page alone, and the current address does not reload.
                string url = (string)settings.Element("URL");
                if (!string.IsNullOrEmpty(url) && url != URL)
                {
                    Browser.Navigate(url);
                }
            }
        }

        public event EventHandler<SettingsChangedEventArguments> SettingsChanged;

        private void Browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // A load event with no Uri keeps the previous address.
            URL = e.Uri == null ? URL : e.Uri.ToString();
            // A page with no title, or a document that is not HTML, falls back to the address as
            // its title.
            DocumentTitle = PageTitle() ?? URL;
            IsUsable = true;
            SettingsChanged?.Invoke(this, new SettingsChangedEventArguments(XML));
        }

        // The title of an HTML page, read from its document object; null for other documents.
        private string PageTitle()
        {
            object document = Browser.Document;
            try
            {
                // Document is typed only as object, so the title is read by late-bound property
                // access; any failure, such as a missing title property, yields null.
                string title = document == null ? null : document.GetType().InvokeMember("title", BindingFlags.GetProperty, null, document, null) as string;
                return string.IsNullOrEmpty(title) ? null : title;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (Browser.CanGoBack)
            {
                Browser.GoBack();
            }
        }

        private void ForwardButton_Click(object sender, RoutedEventArgs e)
        {
            if (Browser.CanGoForward)
            {
                Browser.GoForward();
            }
        }

        private void HomeButton_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(HomeURL))
            {
                Browser.Navigate(HomeURL);
            }
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Refresh is skipped while Source is null, before anything has been navigated.
            if (Browser.Source != null)
            {
                Browser.Refresh();
            }
        }
    }
}
