namespace ElleVo.LaybackConnection.Models
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Xml.Linq;

    using Common;
    using ElleVo.Common;
    using ElleVo.Common.Extensions;

    using ElleVo.Guidance.Calculations;

    using ElleVo.Maps;

    /// <summary>
    /// Class LaybackGraphicsConfig.
    /// </summary>
    internal class LaybackGraphicsConfig
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LaybackGraphicsConfig" /> class.
        /// </summary>
        public LaybackGraphicsConfig(Layback layback)
        {
            // Keeps the owning layback so that the guidance graphics properties can be read from
            // its current guidance objects.
            this.Layback = layback;
            // Defaults used until FromXElement overrides them: dashed lines in distinct colours,
            // and a red cross for the touchdown point against purple symbols for the targets.
            this.LaybackLine = new PolylineEntityConfig(Colors.OrangeRed)
            {
                Line = {
                    Thickness = 1,
                    DashArray = DashStyles.DashDotDot.Dashes.ToArray()
                }
            };

            this.LaybackRoute = new PolylineEntityConfig(Colors.Yellow)
            {
                Line = {
                    Thickness = 1,
                    DashArray = DashStyles.Dot.Dashes.ToArray()
                }
            };

            this.LayCorridor = new PolylineEntityConfig(Colors.LawnGreen)
            {
                Line = {
                    Thickness = 1,
                    DashArray = DashStyles.DashDot.Dashes.ToArray()
                }
            };

            this.TouchdownSymbol = new SymbolEntityConfig(Colors.Red) { Symbol = { Symbol = EntitySymbolType.Cross } };
            this.TouchdownTargetSymbol = new SymbolEntityConfig(Colors.Purple) { Symbol = { Symbol = EntitySymbolType.Circle } };
            this.VesselTargetSymbol = new SymbolEntityConfig(Colors.Purple) { Symbol = { Symbol = EntitySymbolType.Arrowhead } };
            this.VesselOffsetSymbol = new SymbolEntityConfig(Colors.Purple) { Symbol = { Symbol = EntitySymbolType.Arrowhead } };
        }

        /// <summary>
        /// Froms the XElement.
        /// </summary>
        /// <param name="element">The element.</param>
        public void FromXElement(XElement element)
        {
            // Each sub-config reads its own child element. A missing element should leave that
            // config at the defaults set in the constructor.
            if (element == null)
            {
                return;
            }

            // The element names read here must match those written by ToXElement, or saved
            // settings are silently ignored on load.
            LaybackLine.FromXElement(element.Element("LaybackLine"));
            LaybackRoute.FromXElement(element.Element("LaybackRoute"));
            LayCorridor.FromXElement(element.Element("LayCorridor"));
            TouchdownSymbol.FromXElement(element.Element("TouchdownSymbol"));
            TouchdownTargetSymbol.FromXElement(element.Element("TouchdownTargetSymbol"));
            VesselTargetSymbol.FromXElement(element.Element("VesselTargetSymbol"));
            VesselOffsetSymbol.FromXElement(element.Element("VesselOffsetSymbol"));
        }

        /// <summary>
        /// To the <see cref="XElement"/>.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>XElement.</returns>
        public XElement ToXElement(XName name)
        {
            return new XElement(
                name,
                this.LaybackLine.ToXElement("LaybackLine"),
                this.LaybackRoute.ToXElement("LaybackRoute"),
                this.LayCorridor.ToXElement("LayCorridor"),
                this.TouchdownSymbol.ToXElement("TouchdownSymbol"),
                this.TouchdownTargetSymbol.ToXElement("TouchdownTargetSymbol"),
                this.VesselTargetSymbol.ToXElement("VesselTargetSymbol"),
                this.VesselOffsetSymbol.ToXElement("VesselOffsetSymbol"));
        }

        /// <summary>
        /// Gets the layback.
        /// </summary>
        /// <value>The layback.</value>
        public Layback Layback { get; }

        /// <summary>
        /// Gets or sets the layback line.
        /// </summary>
        /// <value>
        /// The layback line.
        /// </value>
        public PolylineEntityConfig LaybackLine { get; set; }

        /// <summary>
        /// Gets or sets the layback route.
        /// </summary>
        /// <value>
        /// The layback route.
        /// </value>
        public PolylineEntityConfig LaybackRoute { get; set; }

        /// <summary>
        /// Gets or sets the lay corridor.
        /// </summary>
        /// <value>
        /// The lay corridor.
        /// </value>
        public PolylineEntityConfig LayCorridor { get; set; }

        /// <summary>
        /// Gets or sets the touchdown symbol.
        /// </summary>
        /// <value>The touchdown symbol.</value>
        public SymbolEntityConfig TouchdownSymbol { get; set; }

        /// <summary>
        /// Gets or sets the touchdown target symbol.
        /// </summary>
        /// <value>The touchdown target symbol.</value>
        public SymbolEntityConfig TouchdownTargetSymbol { get; set; }

        /// <summary>
        /// Gets or sets the vessel offset symbol.
        /// </summary>
        /// <value>
        /// The vessel offset symbol.
        /// </value>
        public SymbolEntityConfig VesselOffsetSymbol { get; set; }

        /// <summary>
        /// Gets or sets the vessel target symbol.
        /// </summary>
        /// <value>The vessel target symbol.</value>
        public SymbolEntityConfig VesselTargetSymbol { get; set; }

        /// <summary>
        /// These guidance graphics are not stored here. They are read through Layback every time,
        /// so they follow whichever guidance objects it currently holds, and ToXElement does not
        /// save them.
        /// </summary>
        public PointToRouteGuidanceGraphics LaybackGuidanceGraphics => this.Layback.LaybackGuidance.Graphics;

        public PointToRouteGuidanceGraphics TouchdownMonitorGuidanceGraphics => this.Layback.TouchdownMonitorGuidance.Graphics;

        public Graphics ReferenceToMonitorGuidanceGraphics => this.Layback.ReferenceToMonitorGuidance.Graphics;

        /// <summary>
        /// Occurs when configuration changed.
        /// </summary>
        public event EventHandler<EventArgs> ConfigChanged;

        /// <summary>
        /// Notifies the changed.
        /// </summary>
        public void NotifyConfigChanged()
        {
            // The handler is copied to a local so that an unsubscribe between the check and the
            // call cannot cause a null invoke.
            var handler = ConfigChanged;
            if (handler != null)
            {
                try
                {
                    // Raised through the UI dispatcher without waiting. Dispatch failures are
                    // swallowed, so notifying never throws to the caller.
                    Application.Current.Dispatcher.InvokeWithoutBlocking(() => handler(this, EventArgs.Empty));
                }
                catch
                {
                    // suppress
                }
            }
        }
    }
}
