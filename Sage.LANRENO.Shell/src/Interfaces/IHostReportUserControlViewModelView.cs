using System.Collections.Generic;
using Sage.Business.Reporting.Entities;

namespace Sage.LANRENO.Shell.Interfaces
{
    /// <summary>
    /// What the report plug-in's view model asks of its view.
    /// </summary>
    public interface IHostReportUserControlViewModelView
    {
        void ShowError(string message, string caption);

        void ShowFileError(string message, string caption);

        /// <summary>Lets the user pick one of the codes; null or empty when cancelled.</summary>
        string AskForFileCode(string title, string question, List<string> codes);

        /// <summary>Lets the user pick a file in the folder; null or empty when cancelled.</summary>
        string AskForFileName(string title, string fileLocation, string filter, List<FileSelectionItem> files, string userID, string password);
    }
}
