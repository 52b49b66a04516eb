/*
 * Kinds of fix query item; Report is the only one, with value 0.
 */
namespace ElleVo.DataArchive.DataModels
{
  public enum FixQueryItemType
  {
    Report
  }
}
