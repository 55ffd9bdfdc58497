namespace Sage.LANRENO.Desktop.ViewModels.Interfaces
{
    /// <summary>
    /// Interface for Favorites nodes
    /// </summary>
    public interface IFavoritesNode
    {
        /// <summary>
        /// The one member shared by all favorites nodes, so any sort over them can use only this.
        /// </summary>
        string Name { get; }  // Needed for sorting
    }
}
