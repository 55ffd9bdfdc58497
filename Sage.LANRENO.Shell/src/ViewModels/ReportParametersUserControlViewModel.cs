/*
 * Holds the state of the report tab's parameter panel and also serves as that tab's ISettings. The
 * XML getter builds a snapshot of the current state on each read. The setter applies the title,
 * applies the SQL choice only while UseSQLConnectionEnabled is true, and applies values to the
 * named parameters. XML given before Parameters is set is kept and replayed when a non-null
 * collection arrives, so a SQL choice skipped while the option was disabled can take effect on
 * replay. Changes to IsUsable, DocumentTitle, UseSQLConnection and parameter values raise
 * SettingsChanged with a fresh snapshot; IsActive and UseSQLConnectionEnabled do not.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Sage.LANRENO.MvvmInfrastructure.ViewModels;
using Sage.UI.AppShell;

namespace Sage.LANRENO.Shell.ViewModels
{
    /// <summary>
    /// The parameters panel of the report tab: the SQL/data file choice, the parameters and the
    /// tab's settings. The settings XML is
    /// &lt;Settings&gt;&lt;IsUsable&gt;true&lt;/IsUsable&gt;&lt;DocumentTitle/&gt;&lt;UseSQLConnection&gt;false&lt;/UseSQLConnection&gt;
    /// &lt;Parameters&gt;&lt;Parameter Name=".."&gt;&lt;Value/&gt; or &lt;RangeStartValue/&gt;&lt;RangeEndValue/&gt; or
    /// &lt;Values&gt;&lt;Value/&gt;..&lt;/Values&gt;&lt;/Parameter&gt;&lt;/Parameters&gt;&lt;/Settings&gt;;
    /// SettingsChanged carries it whenever one of these changes.
    /// </summary>
    public class ReportParametersUserControlViewModel : ViewModelBase, ISettings
    {
        private bool _useSQLConnection;
        private bool _useSQLConnectionEnabled;
        private bool _isUsable;
        private bool _isActive;
        private string _documentTitle = string.Empty;
        private ObservableCollection<ParameterFieldViewModel> _parameters;
        // Settings given before the parameters exist; applied when they arrive.
        private string _pendingXml;

        public bool UseSQLConnection
        {
            get { return _useSQLConnection; }
            set
            {
                // Setting the same value raises nothing, so applying identical settings again
                // causes no SettingsChanged.
                if (value != _useSQLConnection)
                {
                    _useSQLConnection = value;
                    RaisePropertyChanged("UseSQLConnection");
                    RaiseSettingsChanged();
                }
            }
        }

        public bool UseSQLConnectionEnabled
        {
            get { return _useSQLConnectionEnabled; }
            set
            {
                // Raises PropertyChanged on every set, even when the value is unchanged, and never
                // SettingsChanged, because this flag is not written to the settings XML.
                _useSQLConnectionEnabled = value;
                RaisePropertyChanged("UseSQLConnectionEnabled");
            }
        }

        public ObservableCollection<ParameterFieldViewModel> Parameters
        {
            get { return _parameters; }
            set
            {
                if (_parameters != null)
                {
                    // The old items are unhooked first, so a replaced collection can no longer
                    // raise SettingsChanged through this object.
                    _parameters.ToList().ForEach(p => p.PropertyChanged -= Parameter_PropertyChanged);
                }
                _parameters = value;
                if (_parameters != null)
                {
                    // Only the items present at this moment are hooked, taken as a List snapshot.
                    _parameters.ToList().ForEach(p => p.PropertyChanged += Parameter_PropertyChanged);
                }
                RaisePropertyChanged("Parameters");
                // The pending text is cleared before it is applied again, so the XML setter now
                // sees Parameters and fills the values instead of storing the text once more.
                if (_parameters != null && _pendingXml != null)
                {
                    string xml = _pendingXml;
                    _pendingXml = null;
                    XML = xml;
                }
            }
        }

        public bool IsUsable
        {
            get { return _isUsable; }
            set
            {
                if (value != _isUsable)
                {
                    _isUsable = value;
                    RaisePropertyChanged("IsUsable");
                    RaiseSettingsChanged();
                }
            }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // Not part of the settings XML, so only PropertyChanged is raised.
                _isActive = value;
                RaisePropertyChanged("IsActive");
            }
        }

        public string DocumentTitle
        {
            get { return _documentTitle; }
            set
            {
                if (value != _documentTitle)
                {
                    _documentTitle = value;
                    RaisePropertyChanged("DocumentTitle");
                    RaiseSettingsChanged();
                }
            }
        }

        public string XML
        {
            get
            {
                // Booleans are written as lowercase true or false, matching the setter, which
                // accepts exactly the text true.
                var settings = new XElement("Settings",
                    new XElement("IsUsable", IsUsable ? "true" : "false"),
                    new XElement("DocumentTitle", DocumentTitle ?? string.Empty),
                    new XElement("UseSQLConnection", UseSQLConnection ? "true" : "false"));
                // With no parameters yet, the Parameters element is left out entirely.
                if (Parameters != null)
                {
                    settings.Add(new XElement("Parameters", Parameters.Select(ToXml)));
                }
                return settings.ToString(SaveOptions.DisableFormatting);
            }
            set
            {
                // Null or empty input is ignored and keeps the current state.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                // Malformed text makes XElement.Parse throw before any property has changed.
                XElement settings = XElement.Parse(value);
                // IsUsable in the XML is never read back, and missing elements leave their
                // properties as they are.
                if (settings.Element("DocumentTitle") != null)
                {
                    DocumentTitle = settings.Element("DocumentTitle").Value;
                }
                // Any text other than exactly true, including True, sets the choice to false.
                if (settings.Element("UseSQLConnection") != null && UseSQLConnectionEnabled)
                {
                    UseSQLConnection = settings.Element("UseSQLConnection").Value == "true";
                }
                // The title and SQL choice are applied now; the whole string is kept so the
                // parameter values can be applied when Parameters arrives.
                if (Parameters == null)
                {
                    _pendingXml = value;
                    return;
                }
                foreach (XElement element in settings.Elements("Parameters").Elements("Parameter"))
                {
                    // Names match exactly and case-sensitively; entries for unknown parameters are
                    // skipped.
                    ParameterFieldViewModel parameter = Parameters.FirstOrDefault(p => p.ParameterFieldName == (string)element.Attribute("Name"));
                    if (parameter == null)
                    {
                        continue;
                    }
                    // The element present decides what is filled, not the parameter's own kind: a
                    // Values list first, then a range, then a single Value.
                    if (element.Element("Values") != null)
                    {
                        parameter.Values = element.Element("Values").Elements("Value").Select(v => v.Value).ToList();
                    }
                    else if (element.Element("RangeStartValue") != null)
                    {
                        parameter.RangeStartValue = element.Element("RangeStartValue").Value;
                        parameter.RangeEndValue = element.Element("RangeEndValue").Value;
                    }
                    else if (element.Element("Value") != null)
                    {
                        parameter.Value = element.Element("Value").Value;
                    }
                }
            }
        }

        public event EventHandler<SettingsChangedEventArguments> SettingsChanged;

        /// <summary>
        /// The parameter's kind decides the form: a range writes a start and an end, a tsRange or
        /// multi-value parameter writes a Values list, and anything else writes one Value. For
        /// example, a range from 1 to 10 gives RangeStartValue 1 and RangeEndValue 10.
        /// </summary>
        private static XElement ToXml(ParameterFieldViewModel parameter)
        {
            var element = new XElement("Parameter", new XAttribute("Name", parameter.ParameterFieldName));
            if (parameter.IsRange)
            {
                element.Add(new XElement("RangeStartValue", Text(parameter.RangeStartValue)),
                    new XElement("RangeEndValue", Text(parameter.RangeEndValue)));
            }
            else if (parameter.IsTSRange || parameter.EnableAllowMultipleValue)
            {
                element.Add(new XElement("Values", parameter.Values.Select(v => new XElement("Value", v))));
            }
            else
            {
                element.Add(new XElement("Value", Text(parameter.Value)));
            }
            return element;
        }

        // Written in the current culture, which is how ParameterFieldViewModel reads text back.
        private static string Text(object value)
        {
            // A null value is written as an empty element.
            return Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
        }

        private void Parameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the value-carrying properties trigger SettingsChanged; other parameter property
            // changes are ignored.
            if (e.PropertyName == ParameterFieldViewModel.ValuePropertyName ||
                e.PropertyName == ParameterFieldViewModel.ValuesPropertyName ||
                e.PropertyName == ParameterFieldViewModel.RangeStartValuePropertyName ||
                e.PropertyName == ParameterFieldViewModel.RangeEndValuePropertyName)
            {
                RaiseSettingsChanged();
            }
        }

        private void RaiseSettingsChanged()
        {
            // The XML is rebuilt on every raise, so each event carries the whole current state,
            // not just the change.
            SettingsChanged?.Invoke(this, new SettingsChangedEventArguments(XML));
        }
    }
}
