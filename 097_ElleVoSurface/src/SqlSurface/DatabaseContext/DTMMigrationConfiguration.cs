using ElleVo.Surface.SqlSurface.DomainModel;
using System.Data.Entity.Migrations;

namespace ElleVo.Surface.SqlSurface.DatabaseContext
{
    /// <inheritdoc />
    /// <summary>
    /// Class DTMMigrationConfiguration.
    /// This class cannot be inherited.
    /// </summary>
    /// <seealso cref="T:System.Data.Entity.Migrations.DbMigrationsConfiguration{ElleVo.Surface.SqlSurface.DatabaseContext.DtmContext}" />
    internal sealed class DtmMigrationConfiguration : DbMigrationsConfiguration<DtmContext>
    {
        /// <inheritdoc />
        /// <summary>
        /// Initializes a new instance with automatic migrations enabled.
        /// </summary>
        public DtmMigrationConfiguration()
        {
            // The schema follows the model without explicit migrations.
            AutomaticMigrationsEnabled = true;
            // Columns or tables that disappear from the model are dropped with their data on
            // migration.
            AutomaticMigrationDataLossAllowed = true;
        }
        /// <summary>
        /// This method will be called after migrating to the latest version.
        /// </summary>
        /// <param name="context">The context.</param>
		protected override void Seed(DtmContext context)
		{
			// Must run outside a transaction, which ALTER DATABASE requires; simple recovery keeps
			// the log small during large point loads but loses point-in-time restore.
			context.Database.ExecuteSqlCommand(System.Data.Entity.TransactionalBehavior.DoNotEnsureTransaction, @"ALTER DATABASE CURRENT SET RECOVERY SIMPLE");
		}
    }
}
