/*
 * Entity Framework 6 setup for the per-project document database. DocumentContextFactory holds a
 * connection provider and a project name set by Update, and its Create builds a DocumentContext
 * through the static DocumentContext.Create, which names the database after the project. The
 * context turns off proxies and lazy loading and migrates the database to the latest version on
 * first use. It also maps the composite key of the object-document link and its two required
 * relationships.
 */
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Sql;
using ElleVo.Common.Time;
using ElleVo.DatabaseConnection.Models;
using ElleVo.Framework;
using ElleVo.ResourceLibrary;
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using ElleVo.Documents.ViewModels;

namespace ElleVo.Documents.Models
{
    internal class DocumentContextFactory : IDbContextFactory<DocumentContext>
    {
        /// <summary>
        /// Uses whatever Update last stored; before any Update call both fields are still null.
        /// </summary>
        public DocumentContext Create() {
            return DocumentContext.Create(connectionProvider, projectName);
        }

        /// <summary>
        /// Builds a context for a local SQL Server Express instance with Windows authentication,
        /// under the project name "Migrate".
        /// </summary>
        private DocumentContext ContextForCodeMigrations() {
            return DocumentContext.Create(
                new ConnectionProvider(
                        new Common.Sql.SqlServerConnectionProperties {
                            ServerName = ".\\SQLEXPRESS",
                            Authentication = Common.Sql.SqlServerAuthentication.Windows
                        },
                        false,
                        null),
                "Migrate");
        }

        private IConnectionProvider connectionProvider;
        private string projectName;

        /// <summary>
        /// Rejects a null provider and a null, empty or whitespace project name, and leaves the
        /// previous values in place when it throws.
        /// </summary>
        public void Update(IConnectionProvider sqlServerConnectionProperties, string projectName) {
            if (sqlServerConnectionProperties == null)
                throw new ArgumentNullException();
            if (string.IsNullOrWhiteSpace(projectName))
                throw new ArgumentException();
            connectionProvider = sqlServerConnectionProperties;
            this.projectName = projectName;
        }
    }

    internal class DocumentContext : DbContext
    {
        public DocumentContext(string nameOrConnectionString) : base(nameOrConnectionString) {
            // With proxies and lazy loading off, navigation properties such as
            // ChangeLog.DocReference stay null unless a query loads them explicitly.
            Configuration.ProxyCreationEnabled = false;
            Configuration.LazyLoadingEnabled = false;
            // The true flag makes the migrator use the connection of the context being initialised
            // rather than a default connection string.
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<DocumentContext,
                Migrations.Configuration>(true));
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The composite key allows at most one link row per document and object pair.
            modelBuilder
                .Entity<ObjectDocument>()
                    .HasKey(c => new { c.DocReferenceId, c.ObjectReferenceId});
            modelBuilder
                .Entity<ObjectReference>()
                    .HasMany(s => s.ObjectDocuments)
                    .WithRequired()
                    .HasForeignKey(t=>t.ObjectReferenceId);
            modelBuilder
                .Entity<DocReference>()
                    .HasMany(s=>s.ObjectDocuments)
                    .WithRequired()
                    .HasForeignKey(t=>t.DocReferenceId);
        }

        public static DocumentContext Create(IConnectionProvider connectionProvider,
            string projectName) {
            // For example, if EnsureValidDbName returns "Alpha" for the project name, the database
            // name is "Alpha-Document".
            var name = SqlHelpers.EnsureValidDbName(projectName) + "-Document";
            return CreateDbContext<DocumentContext>.Create(
                connectionProvider,
                name,
                (DocumentContext s) => s.Changes.Any()
            );
        }
        
        public DbSet<DocReference> Documents { get; set; }
        public DbSet<ObjectReference> Objects { get; set; }
        public DbSet<ObjectDocument> ObjectDocuments { get; set; }
        public DbSet<ChangeLog> Changes { get; set; }
        public DbSet<ChangeTag> ChangeTags { get; set; }
        public DbSet<Tag> Tags { get; set; }
    }
}
