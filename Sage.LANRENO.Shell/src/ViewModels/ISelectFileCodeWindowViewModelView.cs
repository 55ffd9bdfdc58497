namespace Sage.LANRENO.Shell.ViewModels
{
    /// <summary>
    /// What the file code dialog's view model asks of its window.
    /// </summary>
    public interface ISelectFileCodeWindowViewModelView
    {
        void ShowHelp(string helpFile, string helpTopic);

        /// <summary>True once the user has accepted a choice.</summary>
        bool DialogResultValue { get; set; }

        void CloseView();
    }
}
