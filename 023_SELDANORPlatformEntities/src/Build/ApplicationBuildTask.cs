/*
 * Build task for one application at one stage, identified by a BuildId.
 */
namespace SELDANOR.Platform.Entities.Build
{
    public class ApplicationBuildTask : BuildTask
    {
        public int BuildId { get; set; }

        public ApplicationStage Stage { get; set; }

        public Application Application { get; set; }

        public ApplicationBuildTask() { }

        /// <summary>
        /// Runs the base constructor first, then sets Stage; Application and BuildId stay unset.
        /// </summary>
        public ApplicationBuildTask(ApplicationStage stage)
            : base()
        {
            this.Stage = stage;
        }
    }
}
