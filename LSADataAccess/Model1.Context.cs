/*
 * Defines the two contexts that DataAccessorHelper opens for each call. The ObjectContext serves
 * its include-path queries, Select<T>(), key lookup, single insert and single update. The
 * DbContext serves the rest. Both read the same named connection string, so they reach one
 * database and one model.
 */
namespace LSADataAccess
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Core.Objects;

    public class DataAccessorObjectEntities : ObjectContext
    {
        public DataAccessorObjectEntities()
            : base("name=DataAccessorEntities")
        {
            // Entity sets requested through CreateObjectSet<T> resolve in this container, and
            // IsExists(entity) builds its EntityKey from the container name and the set name.
            this.DefaultContainerName = typeof(DataAccessorEntities).Name;
        }
    }

    public class DataAccessorEntities : DbContext
    {
        public DataAccessorEntities()
            : base("name=DataAccessorEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops Code First from building the model, so the model must come from
            // the metadata in the named connection string.
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<device> devices { get; set; }
        public virtual DbSet<m_config> m_config { get; set; }
        public virtual DbSet<m_dictionary> m_dictionary { get; set; }
        public virtual DbSet<@operator> operators { get; set; }
        public virtual DbSet<plugin_category> plugin_category { get; set; }
        public virtual DbSet<plugin_version> plugin_version { get; set; }
        public virtual DbSet<rom> roms { get; set; }
        public virtual DbSet<t_series> t_series { get; set; }
        public virtual DbSet<t_solution_relation> t_solution_relation { get; set; }
        public virtual DbSet<t_solutions> t_solutions { get; set; }
        public virtual DbSet<t_solutionstype> t_solutionstype { get; set; }
        public virtual DbSet<user> users { get; set; }
        public virtual DbSet<version> versions { get; set; }
    }
}
