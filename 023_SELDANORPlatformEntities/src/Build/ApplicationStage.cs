/*
 * Binds an application and branch to a stage, with an order, an FTP server, a release flag and an
 * optional stage it impersonates.
 */
using System;

namespace SELDANOR.Platform.Entities.Build
{
    public class ApplicationStage
    {
        public Guid Id { get; set; }

        public Guid ApplicationId { get; set; }

        public String Branch { get; set; }

        public Guid StageId { get; set; }

        public string Name { get; set; }

        public int Order { get; set; }

        public FTPServer FTPServer { get; set; }

        public bool IsRelease { get; set; }

        /// <summary>
        /// Nullable, so it may be absent; the name beside it is a separate field that is set on its
        /// own.
        /// </summary>
        public Guid? ImpersonateStageId { get; set; }

        public String ImpersonateStageName { get; set; }

        public Stage Stage { get; set; }
    }
}
