namespace Sage.LANRENO.Desktop.Infrastructure.Commands
{
    /// <summary>
    /// IDs of the desktop's own messages on the shell's local message board.
    /// </summary>
    public static class DesktopMessageIds
    {
        /// <summary>Attachment: a ReferenceReturnContainer that receives the about-box data.</summary>
        public const string GetAboutBoxData = "GetAboutBoxData";
    }
}
