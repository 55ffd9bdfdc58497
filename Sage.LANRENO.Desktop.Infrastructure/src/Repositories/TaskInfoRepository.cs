/*
 * Implements the task-info repository contract for lookups by task ID. The class is internal, so
 * only this assembly can create it.
 */
using System;
using Sage.LANRENO.Desktop.Core.Entities;
using Sage.LANRENO.Desktop.Core.Interfaces.Repository_Interfaces;

namespace Sage.LANRENO.Desktop.Infrastructure.Repositories
{
    internal class TaskInfoRepository : ITaskInfoRepository
    {
        #region ITaskInfoRepository Members
        public TaskInfo GetTaskInfoFromTaskID(string taskId)
        {
            throw new NotImplementedException("Do we need this?");
        }
        #endregion
    }
}
