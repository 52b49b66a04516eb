/*
 * Builds a connection string for a given initial catalog name.
 */
namespace ElleVo.DataArchive.DataAccess
{
  public interface IConnectionStringFactory
  {
    string GetConnectionString(string initialCatalog);
  }
}
