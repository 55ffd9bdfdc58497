/*
 * Holds one added task: its type, Web by default or File, and a long and short name that both
 * start empty.
 */
namespace Sage.LANRENO.Desktop.ViewModels.ViewModelViews
{
    public class AddedTask
    {
        public AddedTask()
        {
            this.TaskType = AddedTaskType.Web;
            this.LongName = string.Empty;
            this.ShortName = string.Empty;
        }
        
        public enum AddedTaskType { Web, File };

        public AddedTaskType TaskType { get; set; }

        public string LongName { get; set; }

        public string ShortName { get; set; }
    }
}
