/*
 * Contract that looks up a TaskInfo entity by its task ID string.
 */
using Sage.LANRENO.Desktop.Core.Entities;

namespace Sage.LANRENO.Desktop.Core.Interfaces.Repository_Interfaces
{
    public interface ITaskInfoRepository
    {
        TaskInfo GetTaskInfoFromTaskID(string taskId);
    }
}
