/*
 * Exposes each EPSG table as a DbSet on an Entity Framework context whose mapping comes from the
 * connection string named EPSGEntities or from a connection the caller supplies, never from Code
 * First conventions. Queries start from these sets and reach related rows through the entity
 * classes' virtual navigation properties. The code ranges kept as constants are bounds that
 * callers can test entity codes against.
 */
namespace ElleVo.EPSGModel
{
    using System.Data.Common;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public class EPSGEntities : DbContext
    {
        /// <summary>
        /// The CRS range 40000 to 49999 and the transformation range 50000 to 59999 do not overlap,
        /// and both lie inside the wider 32768 to 59999999 span.
        /// </summary>
        public const int MinUserCode = 32768;
        public const int MaxUserCode = 59999999;
        public const int MinUserCrsCode = 40000;
        public const int MaxUserCrsCode = 49999;
        public const int MinTransformationCode = 50000;
        public const int MaxTransformationCode = 59999;

        /// <summary>
        /// Looks up the connection string named EPSGEntities in the application configuration, and
        /// the context cannot open if that entry is absent.
        /// </summary>
        public EPSGEntities()
            : base("name=EPSGEntities")
        {
        }
    
        /// <summary>
        /// Entity Framework calls this only when it must build the model by convention. Throwing
        /// here makes that path fail at once instead of producing a model that differs from the
        /// mapped one.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public DbSet<epsg_alias> epsg_aliases { get; set; }
        public DbSet<epsg_area> epsg_areas { get; set; }
        public DbSet<epsg_change> epsg_changes { get; set; }
        public DbSet<epsg_coordinateaxis> epsg_coordinateaxes { get; set; }
        public DbSet<epsg_coordinateaxisname> epsg_coordinateaxisnames { get; set; }
        public DbSet<epsg_coordinatereferencesystem> epsg_coordinatereferencesystems { get; set; }
        public DbSet<epsg_coordinatesystem> epsg_coordinatesystems { get; set; }
        public DbSet<epsg_coordoperation> epsg_coordoperations { get; set; }
        public DbSet<epsg_coordoperationmethod> epsg_coordoperationmethods { get; set; }
        public DbSet<epsg_coordoperationparam> epsg_coordoperationparams { get; set; }
        public DbSet<epsg_coordoperationparamusage> epsg_coordoperationparamusages { get; set; }
        public DbSet<epsg_coordoperationparamvalue> epsg_coordoperationparamvalues { get; set; }
        public DbSet<epsg_coordoperationpath> epsg_coordoperationpaths { get; set; }
        public DbSet<epsg_datum> epsg_datums { get; set; }
        public DbSet<epsg_deprecation> epsg_deprecations { get; set; }
        public DbSet<epsg_ellipsoid> epsg_ellipsoids { get; set; }
        public DbSet<epsg_namingsystem> epsg_namingsystems { get; set; }
        public DbSet<epsg_primemeridian> epsg_primemeridians { get; set; }
        public DbSet<epsg_supersession> epsg_supersessions { get; set; }
        public DbSet<epsg_unitofmeasure> epsg_unitofmeasures { get; set; }
        public DbSet<epsg_versionhistory> epsg_versionhistories { get; set; }
    
        /// <summary>
        /// With contextOwnsConnection true, disposing the context also disposes existingConnection.
        /// With false, the caller keeps ownership and must close it.
        /// </summary>
        public EPSGEntities(DbConnection existingConnection, bool contextOwnsConnection)
            : base(existingConnection, contextOwnsConnection)
        {
            // Lazy loading lets virtual navigation properties fetch related rows on first access,
            // which requires the context to still be undisposed at that moment.
            this.Configuration.LazyLoadingEnabled = true;
        }
    }
}
