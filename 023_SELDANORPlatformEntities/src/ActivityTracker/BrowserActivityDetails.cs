/*
 * Holds one URL and the time spent on it, listed inside a BrowserActivity.
 */
using System;

namespace SELDANOR.Platform.Entities.ActivityTracker
{
    public class BrowserActivityDetails
    {
        public Guid Id { get; set; }
        public string Url { get; set; }
        public int TimeSpent { get; set; }
    }
}
