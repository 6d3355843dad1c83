/*
 * Records how long a workstation spent in one browser on one website, with per-URL entries kept in
 * BrowserActivityDetails.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.ActivityTracker
{
    public class BrowserActivity
    {
        public Guid Id { get; set; }
        public Browsers Browser { get; set; }
        public int TimeSpent { get; set; }
        public WebSite WebSite { get; set; }

        public List<BrowserActivityDetails> BrowserActivityDetails { get; set; }
    }
}
