/*
 * Builds a ProjectContext on a fixed local SQL Server Express connection, so a caller of Create
 * gets a context without supplying any configuration.
 */
using System.Data.Entity.Infrastructure;

using ElleVo.DataArchive.DataModels;

namespace ElleVo.DataArchive.Migrations.Project
{
    internal class ProjectContextFactory : IDbContextFactory<ProjectContext>
    {
        public ProjectContext Create()
        {
            return new ProjectContext("Data Source=.\\SQLEXPRESS;Initial Catalog=Migrations;User Id=admin;Password=<password>;");
        }
    }
}
