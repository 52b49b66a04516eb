/*
 * Each instance returns, through its Strings property, the same Strings object, which is held in a
 * static field.
 */
namespace ElleVo.IO.NmeaInput.LocalizedResources
{
  public class LocalizedResources
  {
    public LocalizedResources()
    {
    }

    public Strings Strings { get; } = strings;

    private static Strings strings = new Strings();
  }
}
