/*
 * Persists configuration through a single SaveConfig call.
 */
namespace ElleVo.DataArchive.Query.Models
{
  internal interface ISaveConfig
  {
    void SaveConfig();
  }
}
