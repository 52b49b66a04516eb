/*
 * Defines the Entity Framework context for a project's own database, holding stations, archive and
 * on-demand databases, configuration files with their change log, and pipelay data. Each
 * construction registers a migrate-to-latest initializer with proxies and lazy loading off.
 */
using System.Data.Entity;
using ElleVo.DatabaseConnection.Models;
using ElleVo.DataArchive.Migrations.Project;
using System.Linq;
using ElleVo.Common.Sql;

namespace ElleVo.DataArchive.DataModels
{
    internal class ProjectContext :  DbContext
    {
        public static ProjectContext Create(IConnectionProvider connectionProvider, string projectName)
        {
            // The database name is the project name passed through EnsureValidDbName with
            // "-Project" appended, e.g. Survey gives Survey-Project; the predicate asks whether
            // any ArchiveDatabase row exists.
            var databaseName = SqlHelpers.EnsureValidDbName(projectName) + "-Project";
            return CreateDbContext<ProjectContext>.Create(connectionProvider, databaseName, s => s.ArchiveDatabases.Any());
        }

        public ProjectContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<ProjectContext, ProjectMigrationConfiguration>(true));
            Configuration.ProxyCreationEnabled = false;
            Configuration.LazyLoadingEnabled = false;
        }

        public DbSet<Station> Stations { get; set; }

        public DbSet<ArchiveDatabase> ArchiveDatabases { get; set; }
        public DbSet<OnDemandDatabase> OnDemandDatabases { get; set; }
        public DbSet<ConfigurationFile> ConfigurationFiles { get; set; }
        public DbSet<ConfigurationChangeLogItem> ConfigurationChangeLog { get; set; }

        public DbSet<Pipelay> Pipelays { get; set; }
        public DbSet<PipelineJoint> PipelineJoints { get; set; }
    }
}
