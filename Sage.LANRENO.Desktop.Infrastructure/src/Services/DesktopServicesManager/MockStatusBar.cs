/*
 * Implements the status bar interface with no effect: text reads as empty, visibility reads as
 * true, and every setter and progress call is ignored, so code that needs a status bar can run
 * without one.
 */
namespace Sage.LANRENO.Desktop.Infrastructure.Services.DesktopServicesManager
{
    public class MockStatusBar : Sage.UI.AppShell.IStatusBar
    {

        public string Text
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        public bool Visible
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
        public void DecrementProgress()
        {
        }

        public void IncrementProgress()
        {
        }

        public void ShowProgress(string description, int minValue, int maxValue, int initialValue, int step)
        {
        }
    }
}
