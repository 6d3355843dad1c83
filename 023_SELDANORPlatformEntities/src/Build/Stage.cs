/*
 * A named stage with flags that mark it as hotfix, release or testing.
 */
using System;

namespace SELDANOR.Platform.Entities.Build
{
    public class Stage
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool IsHotfix { get; set; }
        public bool IsRelease { get; set; }
        public bool IsTesting { get; set; }
    }
}
