/*
 * Query output as either a time series (0) or statistics (1).
 */
namespace ElleVo.DataArchive.Query.Models
{
  public enum OutputType
  {
    TimeSeries = 0,
    Statistics = 1
  }
}
