namespace Sage.LANRENO.Shell.Interfaces
{
    /// <summary>
    /// Points the tables of a loaded report at other files.
    /// </summary>
    public interface ICrystalReportWrapper
    {
        /// <summary>Points the tables with that file extension at the file; throws when it cannot.</summary>
        void SetTableLocation(string fileExtension, string fileName, string userID, string password);
    }
}
