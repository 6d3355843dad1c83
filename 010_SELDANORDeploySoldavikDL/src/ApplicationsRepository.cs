using System;
using System.Linq;

namespace SELDANOR.Deploy.Soldavik.DL
{
    /// <summary>
    /// Reads applications and returns the platform Application type instead of the entity.
    /// </summary>
    public class ApplicationsRepository : BasicRepository
    {

        public ApplicationsRepository(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Only Id and Name are filled in the result; if no application has this Id, the method
        /// returns null.
        /// </summary>
        public SELDANOR.Platform.Entities.Application GetApplicationById(Guid applicationId)
        {
            return
                DataContext.Applications.Where(el => el.Id == applicationId)
                           .Select(el => new SELDANOR.Platform.Entities.Application
                               {
                                   Id = el.Id,
                                   Name = el.Name
                               })
                           .FirstOrDefault();
        }
    }
}
