/*
 * Entity for a video's title, descriptions and action name in one language, keyed by its own Guid
 * and tied to its Video through the Video navigation.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public partial class VideoLocalization
    {
        public System.Guid Id { get; set; }
        public string LanguageISO { get; set; }
        public string Title { get; set; }
        public string ShortDescription { get; set; }
        public string Description { get; set; }
        public string ActionName { get; set; }
    
        public virtual Video Video { get; set; }
    }
}
