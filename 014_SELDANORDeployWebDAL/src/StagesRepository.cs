/*
 * Reads stages and maps them to domain Stage objects; both methods copy the same four fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DxEntities = SELDANOR.Deploy.Web.DomainModel;


namespace SELDANOR.Deploy.Web.DAL
{
    public class StagesRepository : BasicRepository
    {
        public StagesRepository(string connectionString)
            : base(connectionString)
        { }

        public List<DxEntities.Stage> GetStages()
        {
            // Sorted by ascending Order; stages sharing an Order value come back in no fixed
            // sequence.
            var stages = DataContext.Stages.OrderBy(el => el.Order).Select(el => new DxEntities.Stage
            {
                Id = el.Id,
                Name = el.Name,
                Order = el.Order,
                Branch = el.Branch
            }).ToList();
            return stages;
        }

        public DxEntities.Stage GetStage(Guid id)
        {
            // Returns null when no stage has this id; the projection runs in the database.
            var stage = DataContext.Stages.Where(el => el.Id == id).Select(el => new DxEntities.Stage
            {
                Id = el.Id,
                Name = el.Name,
                Order = el.Order,
                Branch = el.Branch
            }).FirstOrDefault();
            return stage;
        }
    }
}
