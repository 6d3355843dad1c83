/*
 * Creates command batches and their per-component steps. A caller first calls AddNewCommandBatch
 * to get a batch Id and then calls AddCommandBatchStepsForAgent with that Id to add one step for
 * each of an agent's qualifying components.
 */
using System;
using Newtonsoft.Json;
using SELDANOR.Common;
using SELDANOR.Logger;
using System.Linq;

namespace SELDANOR.Deploy.Soldavik.DL
{
    public class CommandBatchesRepository : BasicRepository
    {
        public CommandBatchesRepository(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Saves at once and returns the new Id; a null data argument leaves Data null instead of
        /// holding serialized JSON.
        /// </summary>
        public Guid AddNewCommandBatch(string command, object data = null)
        {
            var batchId = Guid.NewGuid();
            var batch = new CommandBatch
            {
                Id = batchId,
                DateAdded = DateTime.Now,
                Command = command,
                Data = data != null ? JsonConvert.SerializeObject(data) : null
            };
            DataContext.CommandBatches.Add(batch);
            DataContext.SaveChanges();
            return batchId;
        }

        public void AddCommandBatchStepsForAgent(Guid batchId, Guid agentId)
        {
            Log.Debug("AddCommandBatchStepsForAgent");
            // The components come from a new AgentsRepository with its own context, and Component
            // is not eager-loaded there.
            var agents = new AgentsRepository(ConnectionString);
            var agentComponents = agents.GetAgentComponentsByAgent(agentId);
            foreach (var agentComponent in agentComponents)
            {
                Log.Debug(agentComponent.Component.Name);
                // When a component has no IgnoreClearCache setting, the result is null and false
                // is passed to the converter as the fallback.
                var setting = DataContext.ComponentSettings.FirstOrDefault(el => el.ComponentId == agentComponent.ComponentId && el.Name == "IgnoreClearCache")?.Value;
                var ignoreClearCache = DataConverter.ToBoolean(setting, false);
                // Only web services, web applications and Windows services get a step; other
                // component types are skipped.
                if (agentComponent.Component.Type == (int)Platform.Entities.Deployment.ComponentTypes.WebService || agentComponent.Component.Type == (int)Platform.Entities.Deployment.ComponentTypes.WebApplication || agentComponent.Component.Type == (int)Platform.Entities.Deployment.ComponentTypes.WindowsService)
                {
                    if (!ignoreClearCache)
                    {
                        Log.Debug(agentComponent.Component.Name + " added step.");
                        var commandBatchStep = new CommandBatchesStep
                        {
                            Id = Guid.NewGuid(),
                            AgentComponentId = agentComponent.Id,
                            BatchId = batchId,
                            DateSent = DateTime.Now
                        };
                        DataContext.CommandBatchesSteps.Add(commandBatchStep);
                    }
                }
            }
            // All steps are saved in a single call, which still runs even when no step was added.
            DataContext.SaveChanges();
        }
    }
}
