/*
 * Exposes one lazily created TasksModelEntities context for repository code to share.
 */
using SELDANOR.Data;

namespace SELDANOR.Tasks.DAL
{
    public class BasicRepository : RepositoryBase<TasksModelEntities>
    {
        private TasksModelEntities dataContext;

        public TasksModelEntities DataContext
        {
            // The context is built on first read, and that same instance is returned afterwards.
            get { return dataContext ?? (dataContext = new TasksModelEntities()); }
        }
    }
}
