/*
 * Sets up migrations for ProjectContext so that schema changes apply only through explicit
 * migration classes.
 */
using System.Data.Entity.Migrations;

using ElleVo.DataArchive.DataModels;

namespace ElleVo.DataArchive.Migrations.Project
{
    internal sealed class ProjectMigrationConfiguration : DbMigrationsConfiguration<ProjectContext>
    {
        public ProjectMigrationConfiguration()
        {
            // With automatic migrations off, model changes that have no matching migration are not
            // applied.
            AutomaticMigrationsEnabled = false;
        }

        /// <summary>
        /// Left empty, so an update adds no seed rows.
        /// </summary>
        protected override void Seed(ProjectContext context)
        {
        }
    }
}
