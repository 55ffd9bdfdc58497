// Stand-in for the application services of the maker's UI library (Sage.ApplicationServices.UI):
// status presenters (where start-up progress text goes) and the custom-description utility
// (nothing here reads custom descriptions, so it keeps no data connection).
using Sage.UI.AppShell;

namespace Sage.ApplicationServices.UI
{
    public interface IStatusPresenter
    {
        void ShowStatus(string text);
    }

    /// <summary>Shows nothing.</summary>
    public class NullStatusPresenter : IStatusPresenter
    {
        public void ShowStatus(string text)
        {
        }
    }

    public class CustomDescriptionUtility
    {
        public CustomDescriptionUtility(IAppShell appShell)
        {
        }

        public void ResetDataConnection()
        {
        }
    }
}
