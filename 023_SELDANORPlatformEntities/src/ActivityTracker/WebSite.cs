/*
 * A website identified by Id and URL, referenced from BrowserActivity.
 */
using System;

namespace SELDANOR.Platform.Entities.ActivityTracker
{
    public class WebSite
    {
        public Guid Id { get; set; }
        public string Url { get; set; }
    }
}
