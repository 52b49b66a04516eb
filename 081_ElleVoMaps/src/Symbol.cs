using ElleVo.Common.Helpers;
using System.Windows.Media;

namespace ElleVo.Maps
{
    /// <summary>
    /// Define how a Symbol should be rendered.
    /// </summary>
    /// <remarks>
    /// Each property's default value is its initial value.
    /// </remarks>
    public class Symbol
    {
        public Symbol()
        {
            // SymbolType is assigned last because its setter builds the Geometry.
            Stroke = Brushes.Red;
            Foreground = Brushes.Transparent;
            Thickness = 1.0;
            Size = 10.0;
            ShouldScale = true;
            // The backing field starts at the enum's default value, so Geometry is built here only
            // because Circle differs from that default. If Circle were the default value, the
            // setter would skip UpdateGeometry and Geometry would stay null.
            SymbolType = EntitySymbolType.Circle;
        }
        /// <summary>
        /// Gets or sets the <see cref="Brush"/> for the outline of the defined <see cref="Symbol"/>.  Default is <see cref="Brushes.Red"/>.
        /// </summary>
        public Brush Stroke { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="Brush"/> for the interior of the defined <see cref="Symbol"/>.  Default is <see cref="Brushes.Transparent"/>.
        /// </summary>
        public Brush Foreground { get; set; }

        /// <summary>
        /// Gets or sets the thickness in pixels of the <see cref="Stroke"/>.  Clamped between 1.0 and 10.0, default is 1.0.
        /// </summary>
        private double thickness;

        public double Thickness
        {
            get => thickness;
            // The value is clamped, not rejected; for example, 0.5 becomes 1.0 and 12 becomes
            // 10.0.
            set => thickness = MathHelpers.Clamp(value, 1.0, 10.0);
        }

        /// <summary>
        /// Gets or sets the size of the <see cref="Symbol"/> in pixels.  Clamped between 1.0 and 100.0 some <see cref="GeometrySymbol"/> will not render as expected at extreme sizes.
        /// Default is 10.0.
        /// </summary>
        private double size;

        public double Size
        {
            get => size;
            // The value is clamped, so a config size outside 1 to 100, such as 150, is stored as
            // 100.
            set => size = MathHelpers.Clamp(value, 1.0, 100.0);
        }

        /// <summary>
        /// Gets or sets whether the <see cref="GeometrySymbol"/> should scale (up or down) based on the current map scale.  Default is true, the <see cref="GeometrySymbol"/> will scale.
        /// </summary>
        public bool ShouldScale { get; set; }

        /// <summary>
        /// Backing store for property <see cref="SymbolType"/>.
        /// </summary>
        private EntitySymbolType symbolType;

        /// <summary>
        /// Gets or sets the type of <see cref="Symbol"/> that should be rendered.  Default is the <see cref="EntitySymbolType.Circle"/>.
        /// </summary>
        public EntitySymbolType SymbolType
        {
            get => symbolType;
            set
            {
                // Geometry is rebuilt only when the type actually changes, so assigning the same
                // value again does not allocate a new geometry.
                if (symbolType != value)
                {
                    symbolType = value;
                    UpdateGeometry(symbolType);
                }
            }
        }

        /// <summary>
        /// Gets <see cref="Geometry"/> for the <see cref="Symbol"/>.
        /// </summary>
        public Geometry Geometry { get; private set; }

        /// <summary>
        /// Create new geometry for the provided <see cref="EntitySymbolType"/>.
        /// </summary>
        /// <param name="symbolType"><see cref="EntitySymbolType"/>.</param>
        private void UpdateGeometry(EntitySymbolType symbolType) =>
            Geometry = GeometrySymbol.CreateGeometry(symbolType);

        /// <summary>
        /// A symbol is valid when its geometry is not the shared Geometry.Empty instance and at
        /// least one of its two brushes is set.
        /// </summary>
        public bool IsValid() =>
            Geometry != Geometry.Empty &&
            (Stroke != null || Foreground != null);

        /// <summary>
        /// Update this symbol with the config passed in.
        /// </summary>
        /// <param name="config">A valid <see cref="SymbolConfig"/> to copy from.</param>
        public void UpdateConfig(SymbolConfig config)
        {
            // The type is assigned first so the geometry is rebuilt before the sizing values are
            // applied. ShouldScale is not in the config, so it keeps its current value.
            SymbolType = config.Symbol;
            Size = config.Size;
            Stroke = new SolidColorBrush(config.Color);
            // The stroke and fill brushes are always replaced with new solid brushes, so after an
            // update neither brush is null.
            Foreground = new SolidColorBrush(config.Fill);
            Thickness = config.Thickness;
        }
    }
}
