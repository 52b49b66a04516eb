using ElleVo.DatabaseConnection.Models;
using ElleVo.Common.Sql;
using System.Data.Entity;
using System;
using ElleVo.Surface.SqlSurface.DomainModel;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Linq;

namespace ElleVo.Surface.SqlSurface.DatabaseContext
{
    /// <summary>
    /// Entity Framework context for the per-project DTM database, holding only the Dtms set.
    /// </summary>
    internal class DtmContext : DbContext
    {
        /// <summary>
        /// Create the context.
        /// This hook is used by the factory to create a new context instance.
        /// </summary>
        /// <param name="connectionProvider">The database connection provider.</param>
        /// <param name="projectName">The project name to use in the database name.</param>
        /// <returns>The context.</returns>
        public static DtmContext Create(IConnectionProvider connectionProvider, String projectName)
        {
            // The database name is the cleaned project name with "-DTM" appended, so each project
            // gets its own DTM database.
            var dbname = projectName.EnsureValidDbName() + "-DTM";
            // The lambda runs a query against Dtms, giving the helper a way to touch the database
            // once it is created.
            return CreateDbContext<DtmContext>.Create(connectionProvider, dbname, (db) => db.Dtms.Any());
        }
        /// <summary>
        /// MEF construction.
        /// Called on whatever thread is required by the database configuration.
        /// </summary>
        /// <param name="nameOrConnectionString">The database identity string.</param>
        public DtmContext(String nameOrConnectionString) : base(nameOrConnectionString)
        {
            // Turn off proxy creation to avoid serialization issues with proxies.
            Configuration.ProxyCreationEnabled = false;
            // With proxies and lazy loading off, related data is only present when a query loads
            // it explicitly, and entities returned can be serialized as plain objects.
            Configuration.LazyLoadingEnabled = false;

            // SQL takes a long time. Start it early - avoid using forever 2^32 milliseconds.
            Database.CommandTimeout = 5 * 60; // in seconds;

            // At construction determine if the database needs updating.
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<DtmContext, DtmMigrationConfiguration>(
                                        useSuppliedContext: true));
                 
        }

        /// <summary>
        /// The set of database IEnumerables.
        /// Note: the use of 'DbSet' here ensures that all of the referenced types are included in the requisite
        /// tables.
        /// Also, any classes referenced within these classes are further included in other
        /// tables.
        /// </summary>
        public DbSet<Dtm> Dtms { get; set; }  
    }      
}
