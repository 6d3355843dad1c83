/*
 * Reads stages, either all of them or one by Guid. Each read goes through a new StagesRepository
 * on the inherited ConnectionString, and results come back exactly as the repository builds them.
 */
using SELDANOR.Data;
using SELDANOR.Deploy.Web.DAL;
using SELDANOR.Deploy.Web.DomainModel;
using System;
using System.Collections.Generic;
using Stage = SELDANOR.Deploy.Web.DomainModel.Stage;

namespace SELDANOR.Deploy.Web.BL
{
    public class StagesManager : BaseManager
    {
        public StagesManager(ConnectionData baseConnection) : base(baseConnection) { }

        public List<Stage> GetStages()
        {
            return new StagesRepository(ConnectionString).GetStages();
        }

        public Stage GetStage(Guid id)
        {
            return new StagesRepository(ConnectionString).GetStage(id);
        }
    }
}
