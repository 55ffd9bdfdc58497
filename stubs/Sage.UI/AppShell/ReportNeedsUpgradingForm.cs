// Stand-in for the report upgrade notice of the maker's UI library (Sage.UI.AppShell): a dialog
// telling the user that a report file must be upgraded before it can be shown.
using System.Windows.Forms;

namespace Sage.UI.AppShell
{
    public class ReportNeedsUpgradingForm : Form
    {
        public ReportNeedsUpgradingForm(string reportFile)
        {
            Text = "Report needs upgrading";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            Label message = new Label();
            message.Text = string.Format("The report '{0}' was made with an earlier version and must be upgraded before it can be shown.", reportFile);
            message.Dock = DockStyle.Fill;
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Dock = DockStyle.Bottom;
            Controls.Add(message);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
