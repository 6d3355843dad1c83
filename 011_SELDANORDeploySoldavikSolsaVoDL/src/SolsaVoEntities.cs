/*
 * Entity Framework context exposing the SOCIETATI and USERI sets. BasicRepository uses the
 * connection-string constructor. SaveChanges rewraps validation failures into one exception that
 * lists every property error.
 */
namespace SELDANOR.Deploy.Soldavik.SolsaVo.DL
{
    using SELDANOR.Common.Extensions;
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using SELDANOR.Platform.Entities.Deployment;
    using System.Data.Entity.Validation;
    using System.Text;

    public partial class SolsaVoEntities : DbContext
    {

        public SolsaVoEntities(string connectionString) : base(connectionString)
        {

        }
        public override int SaveChanges()
        {
            try
            {
                return base.SaveChanges();
            }
            catch (DbEntityValidationException e)
            {
                // Builds one "Property: message" line per validation error across all failing
                // entities. For example, two bad fields give two lines, appended after the
                // collected exception messages.
                var sb = new StringBuilder();
                foreach (var eve in e.EntityValidationErrors)
                {
                    foreach (var ve in eve.ValidationErrors)
                    {
                        sb.AppendLine(string.Format("{0}: {1}",
                            ve.PropertyName,
                            ve.ErrorMessage));
                    }
                }
                // Callers must catch Exception here rather than DbEntityValidationException,
                // because the original is not passed on as the inner exception.
                throw new Exception(e.GetAllMessages() + sb.ToString());
            }
        }
    }

    public partial class SolsaVoEntities : DbContext
    {
        public SolsaVoEntities()
            : base("name=SolsaVoEntities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops Entity Framework from building the model by code-first
            // conventions. The mapping has to come from the model metadata named in the connection
            // string.
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<SOCIETATI> SOCIETATIs { get; set; }
        public virtual DbSet<USERI> USERI { get; set; }
    }
}
