/*
 * Migration settings for TideContext: schema changes are applied automatically even when they lose
 * data. Seeding sets the database to simple recovery outside a transaction, since SQL Server
 * rejects ALTER DATABASE inside one.
 */
namespace ElleVo.Surface.Tides.Persistence
{
    internal sealed class TideMigrationConfiguration : System.Data.Entity.Migrations.DbMigrationsConfiguration<TideContext>
    {
        public TideMigrationConfiguration()
        {
            AutomaticMigrationsEnabled = true;
            AutomaticMigrationDataLossAllowed = true;
        }

        protected override void Seed(TideContext context)
        {
            context.Database.ExecuteSqlCommand(System.Data.Entity.TransactionalBehavior.DoNotEnsureTransaction, "ALTER DATABASE CURRENT SET RECOVERY SIMPLE");
        }
    }
}
