/*
 * Gives Entity Framework design-time tools, such as migrations, a DataArchiveContext bound to one
 * fixed LocalDB database using Windows authentication.
 */
using System.Data.Entity.Infrastructure;
using ElleVo.DataArchive.DataModels;

namespace ElleVo.DataArchive.Migrations.DataArchive
{
    public class DataArchiveContextFactory : IDbContextFactory<DataArchiveContext>
    {
        public DataArchiveContext Create()
        {
            // Each call builds a new context, which the caller must dispose.
            return new DataArchiveContext(
                @"Data Source=(localdb)\v11.0;Initial Catalog=CodeFirst-DataArchive;Integrated Security=True"
            );
        }
    }
}
