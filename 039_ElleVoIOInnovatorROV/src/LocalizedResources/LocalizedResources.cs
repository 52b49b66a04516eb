using System.Linq;

namespace ElleVo.IO.InnovatorROV.LocalizedResources
{
  /// <summary>
  /// Exposes the shared Strings instance so XAML can bind to it.
  /// </summary>
  public class LocalizedResources
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="LocalizedResources" /> class.
    /// </summary>
    public LocalizedResources()
    {
    }

    /// <summary>
    /// Gets the strings.
    /// </summary>
    public Strings Strings
    {
      // Every instance returns the same static Strings object.
      get { return strings; }
    }
    /// <summary>
    /// The shared UserInterfaceStrings instance. A UserInterfaceStrings is static so that the the XAML editor at design time can find a static object from which to data bind.
    /// </summary>
    private static Strings strings = new (); 
  }
}
