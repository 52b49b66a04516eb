namespace ElleVo.Pipelines.Models
{
    using ElleVo.Maps;
    using System;
    using System.Windows.Media;
    using System.Xml.Linq;

    /// <summary>
    /// How a pipe tally's welds are drawn on the 2D maps; the symbol's visibility also switches the
    /// target marker and the cut window.
    /// </summary>
    public class PipeTallyGraphics
    {
        private static readonly Color DefaultColor = Colors.Orange;

        public PipeTallyGraphics()
        {
            SymbolConfig = new SymbolTextEntityConfig(DefaultColor)
            {
                IsVisible = true,
                Symbol =
                {
                    Symbol = EntitySymbolType.Cross
                }
            };
        }

        public SymbolTextEntityConfig SymbolConfig { get; private set; }

        public event EventHandler<EventArgs> Changed;

        public void NotifyChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name, SymbolConfig.ToXElement("SymbolEntity"));
        }

        /// <summary>
        /// A null element leaves the current settings unchanged.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null) return;
            SymbolConfig.FromXElement(element.Element("SymbolEntity"));
        }
    }
}
