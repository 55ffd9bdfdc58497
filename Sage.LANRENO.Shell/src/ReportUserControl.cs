using System.Windows.Controls;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Wpf;
using Sage.Business.Reporting;
using Sage.STO.Core.Reporting;

namespace Sage.LANRENO.Shell
{
    /// <summary>
    /// The report viewer of the report panel: holds the loaded document, gives its report
    /// (parameters, formulas, letterhead) and shows it once the source is set.
    /// </summary>
    public class ReportUserControl : UserControl
    {
        private readonly CrystalReportsViewer _viewer = new CrystalReportsViewer();
        private ReportDocument _reportDocument;
        private IReport _report;

        public ReportUserControl()
        {
            Content = _viewer;
        }

        public ReportDocument ReportDocument
        {
            get { return _reportDocument; }
            set
            {
                _reportDocument = value;
                _report = null;
                _viewer.ReportSource = null;
            }
        }

        /// <summary>The report over the document; null when there is no document.</summary>
        public IReport Report
        {
            get
            {
                if (_report == null && _reportDocument != null)
                {
                    _report = new CrystalReportAdapter(_reportDocument);
                }
                return _report;
            }
        }

        /// <summary>Shows the report as it now stands.</summary>
        public void SetReportSource()
        {
            _viewer.ReportSource = _reportDocument;
        }
    }
}
