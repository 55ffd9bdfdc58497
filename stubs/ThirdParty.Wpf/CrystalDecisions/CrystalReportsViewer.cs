// Stand-in for the Crystal Reports WPF viewer control. It shows the report source it is given
// as plain text: the report title, each table with the file it reads, and each parameter with its
// current values. An empty source clears it.
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

namespace CrystalDecisions.Wpf
{
    public class CrystalReportsViewer : ContentControl
    {
        private object _reportSource;

        public object ReportSource
        {
            get { return _reportSource; }
            set
            {
                _reportSource = value;
                var document = value as ReportDocument;
                Content = document == null ? null : new ScrollViewer
                {
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                    Content = new TextBlock { Text = Render(document), Margin = new Thickness(8) }
                };
            }
        }

        /// <summary>The text the viewer shows for a report.</summary>
        private static string Render(ReportDocument document)
        {
            var text = new StringBuilder();
            text.AppendLine(document.SummaryInfo.ReportTitle);
            text.AppendLine();
            foreach (Table table in document.Database.Tables)
            {
                text.AppendFormat("{0}: {1}", table.Name, table.Location).AppendLine();
            }
            foreach (ParameterFieldDefinition parameter in document.DataDefinition.ParameterFields)
            {
                text.AppendFormat("{0}: {1}", string.IsNullOrEmpty(parameter.PromptText) ? parameter.Name : parameter.PromptText,
                    string.Join(", ", parameter.CurrentValues.Select(Format))).AppendLine();
            }
            return text.ToString();
        }

        private static string Format(ParameterValue value)
        {
            var range = value as ParameterRangeValue;
            return range != null
                ? string.Format("{0} - {1}", range.StartValue, range.EndValue)
                : Convert.ToString(((ParameterDiscreteValue)value).Value);
        }
    }
}
