/*
 * Two states for switching identity on or off, numbered 0 and 1.
 */
namespace ElleVo.DataArchive.Migrations
{
  public enum IdentityChange
  {
    SwitchIdentityOn = 0,
    SwitchIdentityOff = 1
  }
}
