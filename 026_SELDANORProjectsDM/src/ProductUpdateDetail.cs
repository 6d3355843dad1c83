/*
 * One component's name and version within an update, plus an integer status and hardware id.
 */
using System;

namespace SELDANOR.Projects.DM
{
    public class ProductUpdateDetail
    {
        public string ComponentName { get; set; }
        public string Version { get; set; }
        public int Status { get; set; }
        public string HardwareId { get; set; }
    }
}
