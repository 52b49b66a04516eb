/*
 * Migration settings for DataArchiveContext. Migrations have to be written explicitly, and SQL for
 * the System.Data.SqlClient provider comes from MySqlServerMigrationSqlGenerator. Seeding fills
 * the ObservationTypes table from the DbObservationType enum.
 */
using System.Data.Entity;
using System.Data.Entity.Migrations;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Migrations.DataArchive;

namespace ElleVo.DataArchive.Migrations.DataArchive
{
    internal sealed class DataArchiveMigrationConfiguration : DbMigrationsConfiguration<DataArchiveContext>
    {
        public DataArchiveMigrationConfiguration()
        {
            AutomaticMigrationsEnabled = false;
            SetSqlGenerator("System.Data.SqlClient", new MySqlServerMigrationSqlGenerator());
        }

        protected override void Seed(DataArchiveContext context)
        {
            foreach (DbObservationType type in System.Enum.GetValues(typeof(DbObservationType)))
            {
                // AddOrUpdate matches rows on Id, so running the seed again updates names instead
                // of adding duplicates; each row takes the enum value's number as Id and its name
                // as Name.
                context.ObservationTypes.AddOrUpdate(
                    new ObservationType() { Id = (int)type, Name = type.ToString() });
            }
            context.SaveChanges();
        }
    }
}
