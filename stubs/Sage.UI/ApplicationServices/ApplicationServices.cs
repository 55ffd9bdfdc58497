// Stand-in for the application services of the maker's UI library (Sage.ApplicationServices.UI):
// status presenters (where start-up progress text goes) and the custom-description utility,
// which follows the shell's current data folder.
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

    /// <summary>Custom field and report descriptions are read from the shell's current data folder.</summary>
    public class CustomDescriptionUtility
    {
        private readonly IAppShell _appShell;

        public CustomDescriptionUtility(IAppShell appShell)
        {
            _appShell = appShell;
            ResetDataConnection();
        }

        /// <summary>The data folder the descriptions come from ("&lt;shell ID&gt;DataFolder" in the shell's data store).</summary>
        public string DataFolder { get; private set; }

        public void ResetDataConnection()
        {
            string key = _appShell.ID + "DataFolder";
            DataFolder = _appShell.GlobalDataStore.Contains(key) ? (string)_appShell.GlobalDataStore.GetData(key) : null;
        }
    }
}
