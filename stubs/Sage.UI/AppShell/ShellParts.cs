// Stand-in for the shell parts contracts of the maker's UI library (Sage.UI.AppShell): drivers,
// application manager, themes, task bar and catalogue.
using System.Windows.Forms;

namespace Sage.UI.AppShell
{
    public interface IAppDriver
    {
        /// <summary>False cancels loading the shell.</summary>
        bool Initialize(IAppShell appshell);
        bool CanClose();
        void Close();
    }

    public interface IApplicationManager
    {
    }

    public interface ITheme
    {
        string Name { get; }
    }

    public interface IThemeManager
    {
        ITheme GetTheme(string name);
    }

    /// <summary>Themes are plain names here: the shell draws no themed parts.</summary>
    public class ThemeManager : IThemeManager
    {
        public ITheme GetTheme(string name)
        {
            return new Theme(name);
        }

        private sealed class Theme : ITheme
        {
            public Theme(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }
        }
    }

    public interface ITaskBar
    {
    }

    public interface ICatalogNodes
    {
    }

    public interface ICatalog
    {
        ICatalogNodes CatalogNodes { get; }
        string DisplayName { get; }
        TreeView Tree { get; }
    }
}
