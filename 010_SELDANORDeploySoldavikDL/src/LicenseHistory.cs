/*
 * Entity for one license history entry: an int key, when it happened, an integer Name and
 * free-text details.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public partial class LicenseHistory
    {
        public int Id { get; set; }
        public System.DateTime Date { get; set; }
        public int Name { get; set; }
        public string Details { get; set; }
    }
}
