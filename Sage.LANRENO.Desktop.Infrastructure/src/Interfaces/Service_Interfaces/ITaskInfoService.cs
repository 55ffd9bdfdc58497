/*
 * Declares a single lookup that maps a task ID string to its TaskInfo.
 */
using Sage.LANRENO.Desktop.Core.Entities;

namespace Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces
{
    public interface ITaskInfoService
    {
        TaskInfo GetTaskInfoFromTaskID(string taskId);
    }
}
