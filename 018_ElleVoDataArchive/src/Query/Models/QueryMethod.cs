/*
 * Ways a query can be run, numbered 0 to 4 in declaration order.
 */
namespace ElleVo.DataArchive.Query.Models
{
  public enum QueryMethod
  {
    FixedInterval,
    KeyedByDataSource,
    MinInterval,
    AllDataFromSession,
    ManualTimes,
  }
}
