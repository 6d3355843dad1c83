/*
 * Entity that SolsaVoEntities exposes as SOCIETATIs, holding one row's scalar columns. It has a
 * many-to-many link to USERI, whose SOCIETATI collection points back to this class.
 */
namespace SELDANOR.Deploy.Soldavik.SolsaVo.DL
{
    using System;
    using System.Collections.Generic;
    
    public partial class SOCIETATI
    {
        /// <summary>
        /// Starts USERI as an empty set, so users can be added to a new instance without a null
        /// check.
        /// </summary>
        public SOCIETATI()
        {
            this.USERI = new HashSet<USERI>();
        }
    
        /// <summary>
        /// SocietatiRepository copies this value into both Name and Code of each Company and
        /// matches on it when filtering users. It is the only column of this class that
        /// SocietatiRepository reads.
        /// </summary>
        public string SCT_COD { get; set; }
        public string SCT_NUME { get; set; }
        /// <summary>
        /// Non-nullable decimal, int and bool columns like this one read as 0 or false when unset,
        /// while the Nullable&lt;&gt; columns stay null.
        /// </summary>
        public decimal SCT_CF { get; set; }
        public string SCT_RC_JUDET { get; set; }
        public decimal SCT_RC_NUMAR { get; set; }
        public decimal SCT_RC_AN { get; set; }
        public string SCT_ADRESA_STRADA { get; set; }
        public string SCT_ADRESA_NUMAR { get; set; }
        public string SCT_ADRESA_BLOC { get; set; }
        public string SCT_ADRESA_SCARA { get; set; }
        public string SCT_ADRESA_ETAJ { get; set; }
        public string SCT_ADRESA_AP { get; set; }
        public string SCT_ADRESA_COD_POSTAL { get; set; }
        public string SCT_TELEFON { get; set; }
        public string SCT_FAX { get; set; }
        public string SCT_EMAIL { get; set; }
        public string SCT_WEB { get; set; }
        /// <summary>
        /// Nullable, so an absent value reads as null rather than a default date.
        /// </summary>
        public Nullable<System.DateTime> SCT_DATA_STERGERII { get; set; }
        public bool SCT_PUNCT_LUCRU { get; set; }
        public Nullable<decimal> SCT_LUNA_RECALCUL { get; set; }
        public Nullable<decimal> SCT_AN_RECALCUL { get; set; }
        public string SCT_COD_RECALCUL { get; set; }
        public int SCT_TIP { get; set; }
        public decimal LCL_SIRUTA { get; set; }
        public string SCT_PARINTE_NUME { get; set; }
        public Nullable<decimal> SCT_PARINTE_CF { get; set; }
        public Nullable<int> SCT_FORMA_JURIDICA { get; set; }
        public Nullable<int> SCT_FORMA_ORGANIZARE { get; set; }
        public Nullable<int> SCT_FORMA_PROPRIETATE { get; set; }
        public Nullable<int> SCT_TIP_SOCIETATE { get; set; }
        public string SCT_REPREZENTANT_LEGAL { get; set; }
        public Nullable<System.DateTime> SCT_DATA_OPERARE { get; set; }
        public Nullable<System.DateTime> SCT_DATA_REGISTRU_SALARIATI { get; set; }
        public bool SCT_GRUP { get; set; }
        /// <summary>
        /// Each property ending in _FISC repeats an unsuffixed one above. The _FISC copy of
        /// LCL_SIRUTA is nullable where the original is not, and SCT_WEB has no _FISC counterpart.
        /// </summary>
        public Nullable<decimal> LCL_SIRUTA_FISC { get; set; }
        public string SCT_ADRESA_STRADA_FISC { get; set; }
        public string SCT_ADRESA_NUMAR_FISC { get; set; }
        public string SCT_ADRESA_BLOC_FISC { get; set; }
        public string SCT_ADRESA_SCARA_FISC { get; set; }
        public string SCT_ADRESA_ETAJ_FISC { get; set; }
        public string SCT_ADRESA_AP_FISC { get; set; }
        public string SCT_ADRESA_COD_POSTAL_FISC { get; set; }
        public string SCT_TELEFON_FISC { get; set; }
        public string SCT_FAX_FISC { get; set; }
        public string SCT_EMAIL_FISC { get; set; }
        public string SCT_REPREZENTANT_LEGAL_CALITATE { get; set; }
        public System.Guid DOM_UID { get; set; }
        public Nullable<System.DateTime> SCT_DATA_INFIINTARE { get; set; }
        public Nullable<decimal> SCT_CIF_SUCCESOR { get; set; }
    
        /// <summary>
        /// Virtual so Entity Framework can substitute a lazy-loading proxy. GetUsers walks the
        /// inverse side, USERI.SOCIETATI.
        /// </summary>
        public virtual ICollection<USERI> USERI { get; set; }
    }
}
