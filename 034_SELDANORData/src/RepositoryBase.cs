/*
 * Base of the data layers' repositories: one EF6 DbContext per repository, disposed with it.
 */
using System;
using System.Data.Entity;
using System.Reflection;

namespace SELDANOR.Data
{
    public abstract class RepositoryBase<TContext> : IDisposable where TContext : DbContext, new()
    {
        private TContext dataContext;

        /// <summary>
        /// The context built from the configuration's connection string of the model, made on first use.
        /// </summary>
        public TContext DataContext
        {
            get { return dataContext ?? (dataContext = new TContext()); }
        }

        /// <summary>
        /// Disposes every DbContext the repository holds, including those kept in fields of the
        /// derived repositories.
        /// </summary>
        public virtual void Dispose()
        {
            for (var type = GetType(); type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(DbContext).IsAssignableFrom(field.FieldType))
                    {
                        (field.GetValue(this) as IDisposable)?.Dispose();
                        field.SetValue(this, null);
                    }
                }
            }
        }
    }
}
