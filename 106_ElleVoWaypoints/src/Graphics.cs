/*
 * Holds the map symbol and label styling for waypoints in a SymbolTextEntityConfig. The
 * parameterless constructor sets defaults: a hollow size-10 orange symbol, a transparent fill and
 * red text. The other constructors either adjust these defaults or build the config from scratch,
 * from another instance, or from XML. ToXElement and FromElement store the config under a "Symbol"
 * child element. Changed is raised only when a caller invokes NotifyChanged.
 */
using ElleVo.Maps;
using System;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.Waypoints
{
  public class Graphics
  {
    public static Color DefaultColor = Colors.Orange;
    public static Color DefaultFill = Colors.Transparent;
    public static Color DefaultTextColor = Colors.Red;

    public Graphics()
    {
      SymbolConfig = new SymbolTextEntityConfig();
      SymbolConfig.Symbol.Symbol = EntitySymbolType.Hollow;
      SymbolConfig.Symbol.Size = 10.00;
      SymbolConfig.Symbol.Color = DefaultColor;
      SymbolConfig.Symbol.Fill = DefaultFill;
      SymbolConfig.Text.Color = DefaultTextColor;
    }

    public Graphics(Color color) : this()
    {
      SymbolConfig.Symbol.Color = color;
    }

    /// <summary>
    /// This overload does not chain to the parameterless one, so the text colour follows the symbol
    /// colour instead of DefaultTextColor.
    /// </summary>
    public Graphics(Color color, Color fill, double size, EntitySymbolType entitySymbolType)
    {
      SymbolConfig = new SymbolTextEntityConfig();
      SymbolConfig.Symbol.Symbol = entitySymbolType;
      SymbolConfig.Symbol.Size = size;
      SymbolConfig.Symbol.Color = color;
      SymbolConfig.Symbol.Fill = fill;
      SymbolConfig.Text.Color = color;
    }

    /// <summary>
    /// A new config receives the other's values field by field, so the two instances never share
    /// one config object; any field not listed keeps the new config's default.
    /// </summary>
    public Graphics(Graphics other)
    {
      SymbolConfig = new SymbolTextEntityConfig();
      SymbolConfig.Symbol.Symbol = other.SymbolConfig.Symbol.Symbol;
      SymbolConfig.Symbol.Size = other.SymbolConfig.Symbol.Size;
      SymbolConfig.Symbol.Color = other.SymbolConfig.Symbol.Color;
      SymbolConfig.Symbol.Fill = other.SymbolConfig.Symbol.Fill;
      SymbolConfig.MinimumScale = other.SymbolConfig.MinimumScale;
      SymbolConfig.MaximumScale = other.SymbolConfig.MaximumScale;
      SymbolConfig.Text.IsVisible = other.SymbolConfig.Text.IsVisible;
      SymbolConfig.Text.Color = other.SymbolConfig.Text.Color;
      SymbolConfig.Text.Size = other.SymbolConfig.Text.Size;
      SymbolConfig.Text.MinimumScale = other.SymbolConfig.Text.MinimumScale;
      SymbolConfig.Text.MaximumScale = other.SymbolConfig.Text.MaximumScale;
    }

    /// <summary>
    /// Starts from the defaults, so a failed read still leaves a usable style.
    /// </summary>
    public Graphics(XElement element) : this()
    {
      FromElement(element);
    }

    public SymbolTextEntityConfig SymbolConfig { get; private set; }

    public void FromElement(XElement element)
    {
      // Any exception thrown while reading is swallowed, and the config keeps whatever values it
      // held.
      try
      {
        SymbolConfig.FromXElement(element.Element("Symbol"));
      }
      catch
      {
      }
    }

    public XElement ToXElement(XName name)
    {
      return new XElement(name, SymbolConfig.ToXElement("Symbol"));
    }

    public bool HasChanged(MapLabeledSymbolEntity symbolEntity)
    {
      return true;
    }

    public event EventHandler<EventArgs> Changed;

    public void NotifyChanged()
    {
      Changed?.Invoke(this, EventArgs.Empty);
    }
  }
}
