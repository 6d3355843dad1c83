/*
 * Data carriers for videos. VideoLocalization holds per-language title and descriptions keyed by
 * an ISO language code. VideoStream bundles a Video with its localizations and the raw file and
 * thumbnail bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Web.UI;
using System.Web.Caching;
using SELDANOR.Logger;
using SELDANOR.Web;
using SELDANOR.Data;
using SELDANOR.Excel;
using SELDANOR.Projects.DM;
using SELDANOR.Common;
using SELDANOR.Security;
using SELDANOR.Licensing;
using SELDANOR.WindowsServices;

namespace SELDANOR.Deploy.Soldavik
{
    public class VideoLocalization
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public string LanguageISO { get; set; }
        public string ShortDescription { get; set; }
        public string Description { get; set; }
        public string ActionName { get; set; } 
    }
       
       
    public class VideoStream
    {
        public Video Video { get; set; }
        public List<VideoLocalization> VideoLocalization { get; set; }
         
        /// <summary>
        /// Holds the whole video file in memory, so large files cost their full size per instance.
        /// </summary>
        public byte[] File { get; set; }
        public byte[] Thumbnail { get; set; }
    }

}
