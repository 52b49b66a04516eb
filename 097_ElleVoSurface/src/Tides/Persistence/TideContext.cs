/*
 * Entity Framework context for tide stations and records, stored in one database per project named
 * from EnsureValidDbName(projectName) plus "-Tides". Create passes the connection provider, that
 * name and a query asking whether any station exists to a shared builder. The constructor disables
 * proxies and lazy loading and registers a migrate-to-latest initializer.
 */
using System.Linq;

namespace ElleVo.Surface.Tides.Persistence
{
    public class TideContext : System.Data.Entity.DbContext
    {
        public static TideContext Create(ElleVo.DatabaseConnection.Models.IConnectionProvider connectionProvider, string projectName)
        {
            string databaseName = $"{ElleVo.Common.Sql.SqlHelpers.EnsureValidDbName(projectName)}-Tides";
            return ElleVo.DatabaseConnection.Models.CreateDbContext<TideContext>.Create(connectionProvider, databaseName, s => s.TideStations.Any());
        }

        public TideContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
            Configuration.ProxyCreationEnabled = false;
            Configuration.LazyLoadingEnabled = false;
            // The true argument makes migrations use the connection of the context being
            // initialized.
            System.Data.Entity.Database.SetInitializer(new System.Data.Entity.MigrateDatabaseToLatestVersion<TideContext, ElleVo.Surface.Tides.Persistence.TideMigrationConfiguration>(true));
        }

        public System.Data.Entity.DbSet<ElleVo.NavViewCore.Tides.TideStation> TideStations { get; set; }

        public System.Data.Entity.DbSet<ElleVo.NavViewCore.Tides.TideRecord> TideRecords { get; set; }
    }
}
