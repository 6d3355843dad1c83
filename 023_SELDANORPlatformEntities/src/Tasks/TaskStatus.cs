/*
 * Task states numbered from 1; a file that also imports System.Threading.Tasks finds TaskStatus
 * ambiguous.
 */
using System.Threading.Tasks;

namespace SELDANOR.Platform.Entities.Tasks
{
    public enum TaskStatus
    {
        Queued = 1,
        InProgress = 2,
        Success = 3,
        Error = 4,
        Cancelled = 5
    }
}
