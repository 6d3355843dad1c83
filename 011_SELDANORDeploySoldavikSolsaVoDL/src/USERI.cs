/*
 * Entity for a user row, linked many-to-many with SOCIETATI. GetUsers reads USR_LOGIN, USR_NUME
 * and USR_EMAIL.
 */
namespace SELDANOR.Deploy.Soldavik.SolsaVo.DL
{
    using System;
    using System.Collections.Generic;
    
    public partial class USERI
    {
        public USERI()
        {
            // Starts empty, so a new user's companies can be added without a null check.
            this.SOCIETATI = new HashSet<SOCIETATI>();
        }
    
        public string USR_LOGIN { get; set; }
        public string USR_NUME { get; set; }
        public System.DateTime DATA_ULTIMA_MODIFICARE_PAROLA { get; set; }
        public bool USR_ACTIV { get; set; }
        public string USR_EMAIL { get; set; }
    
        public virtual ICollection<SOCIETATI> SOCIETATI { get; set; }
    }
}
