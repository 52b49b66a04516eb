/*
 * Hands every LocalizedResources instance the same static Strings object through its Strings
 * property.
 */
namespace ElleVo.IO.IxseaOctans.LocalizedResources
{

  public class LocalizedResources
  {
    private static readonly Strings strings = new Strings();
    public LocalizedResources()
    {


    }

    public Strings Strings
    {
      get
      {
            return strings;
      }
    }
  }

}
