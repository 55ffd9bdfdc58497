/*
 * Looks up task details by ID by passing the ID unchanged to a repository and returning its result
 * as is.
 */
using Sage.LANRENO.Desktop.Core.Entities;
using Sage.LANRENO.Desktop.Core.Interfaces.Repository_Interfaces;
using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
using Sage.LANRENO.Desktop.Infrastructure.Repositories;

namespace Sage.LANRENO.Desktop.Infrastructure.Services.TaskServices
{
    /// <summary>
    /// Task Info Service
    /// </summary>
    public class TaskInfoService : ITaskInfoService
    {
	    /// <summary>
        /// Get Task Info From Task ID
        /// </summary>
        public Core.Entities.TaskInfo GetTaskInfoFromTaskID(string taskId)
        {
            return taskInfoRepository_.GetTaskInfoFromTaskID(taskId);
        }

        #region Private

        /// <summary>
        /// The field initializer creates one repository per service instance, so every lookup
        /// through that instance uses it.
        /// </summary>
        private ITaskInfoRepository taskInfoRepository_ = new TaskInfoRepository();

        #endregion
    }
}
