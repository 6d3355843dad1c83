/*
 * Entity for an application video: title and descriptions, an action name and URL, the Source and
 * Thumbnail paths with their hashes, and texts per language. VideoRepository lists active videos
 * newest first and, on delete, removes the Source and Thumbnail files along with the row.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public partial class Video
    {
        public Video()
        {
            this.VideoLocalizations = new HashSet<VideoLocalization>();
        }

        public System.Guid Id { get; set; }
        public System.Guid ApplicationId { get; set; }
        public string Title { get; set; }
        public string ShortDescription { get; set; }
        public string Description { get; set; }
        public string ActionName { get; set; }
        public string ActionUrl { get; set; }
        public string Source { get; set; }
        public string Thumbnail { get; set; }
        public System.DateTime UploadDate { get; set; }
        /// <summary>
        /// Only rows with IsActive true appear in GetAllVideos.
        /// </summary>
        public bool IsActive { get; set; }
        public string VideoHash { get; set; }
        public string ThumbnailHash { get; set; }

        public virtual Application Application { get; set; }
        public virtual ICollection<VideoLocalization> VideoLocalizations { get; set; }
    }
}
