/*
 * Names which element of a position fix is meant, with None as zero.
 */
namespace ElleVo.DataArchive.DataModels
{
  public enum DbPositionFixElement
  {
    None = 0,
    Position = 1,
    Elevation = 2,
    Heading = 3,
    Attitude = 4
  }
}
