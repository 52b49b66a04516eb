using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using ElleVo.Common.Cad.SpatialIndex;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;

namespace ElleVo.Common.Cad
{
    /// <summary>
    /// A drawing layer whose entities are held in a spatial index, with display settings (colour,
    /// opacity, visibility) that can be compared with and reset to their defaults.
    /// </summary>
    public class CadLayer : IXSerializable
    {
        private readonly ISpatialIndex<SpatialEntity<AutoCadEntity>> _spatialEntites;

        /// <summary>
        /// Width must also be finite, but an infinite height, X or Y passes this check.
        /// </summary>
        private static bool IsBoundsValid(Rect rect)
        {
            return
                !double.IsNaN(rect.Width) && !double.IsInfinity(rect.Width) &&
                !double.IsNaN(rect.Height) &&
                !double.IsNaN(rect.X) &&
                !double.IsNaN(rect.Y);
        }


        public CadLayer(System.Collections.Generic.IReadOnlyList<AutoCadEntity> entities)
        {
            // Create the entity list
            var stopwatch = Stopwatch.StartNew();
            var rBush = new RBush<SpatialEntity<AutoCadEntity>>();
            // Entities whose bounds fail the check are dropped here and never reach the index, so
            // they are never returned by a search.
            rBush.BulkLoad(entities.Where(i => IsBoundsValid(i.Bounds)).Select(i => new SpatialEntity<AutoCadEntity>(i)));
            _spatialEntites = rBush;
        }

        /// <summary>
        /// Only the saved display settings are restored here; no index is built, so Entities stays
        /// null for a layer made this way.
        /// </summary>
        public CadLayer(XElement element)
        {
            // Default colour, opacity and visibility are not read from XML, so they keep their
            // type defaults until set.
            FromXElement(element);
        }

        /// <summary>
        ///     Gets or sets the identifier.
        /// </summary>
        /// <value>
        ///     The identifier.
        /// </value>
        public Guid Id { get; set; }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        /// <value>
        ///     The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is off.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is off; otherwise, <c>false</c>.
        /// </value>
        public bool IsOff { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is locked.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is locked; otherwise, <c>false</c>.
        /// </value>
        public bool IsLocked { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is frozen.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is frozen; otherwise, <c>false</c>.
        /// </value>
        public bool IsFrozen { get; set; }

        /// <summary>
        ///     Should this layer be displayed
        /// </summary>
        public bool Visibility { get; set; }

        /// <summary>
        ///     Gets the default visibility.
        /// </summary>
        /// <value>
        ///     The default visibility.
        /// </value>
        public bool DefaultVisibility => !IsOff && !IsFrozen;

        /// <summary>
        ///     Gets or sets the color.
        /// </summary>
        /// <value>
        ///     The color.
        /// </value>
        public Color Color { get; set; }

        /// <summary>
        ///     Gets or sets the default color of the color.
        /// </summary>
        /// <value>
        ///     The default color of the color.
        /// </value>
        public Color DefaultColor { get; set; }

        /// <summary>
        /// Nothing in this class sets or reads this flag.
        /// </summary>
        public bool IsLoaded { get; set; }

        /// <summary>
        ///     Gets the entities that belong to this layer.
        /// </summary>
        public ISpatialIndex<SpatialEntity<AutoCadEntity>> Entities => _spatialEntites;

        /// <summary>
        ///     Gets or sets the origin.
        /// </summary>
        /// <value>The origin.</value>
        public Point Origin { get; set; }

        /// <summary>
        ///     Gets or sets the opacity.
        /// </summary>
        /// <value>The opacity.</value>
        public double Opacity { get; set; }

        /// <summary>
        ///     Gets or sets the default opacity.
        /// </summary>
        /// <value>The default opacity.</value>
        public double DefaultOpacity { get; set; }

        /// <summary>
        ///     Gets a value indicating whether [changed from default].
        /// </summary>
        /// <value><c>true</c> if [changed from default]; otherwise, <c>false</c>.</value>
        public bool ChangedFromDefault => Color != DefaultColor || Visibility != DefaultVisibility ||
                                          Opacity != DefaultOpacity;

        #region Methods

        /// <summary>
        /// Restores colour, visibility and opacity to their defaults; does nothing when none of
        /// them differ.
        /// </summary>
        public void Reset()
        {
            if (ChangedFromDefault)
            {
                Color = DefaultColor;
                Visibility = DefaultVisibility;
                Opacity = DefaultOpacity;
            }
        }

        private static Point GetPoint(Point3D point, Point layerOrigin)
        {
            return new Point(point.X - layerOrigin.X, point.Y - layerOrigin.Y);
        }

        private Point GetPoint(PolylineNodeR plNode, Point layerOrigin)
        {
            return new Point(plNode.X - layerOrigin.X, plNode.Y - layerOrigin.Y);
        }

        /// <summary>
        ///     Takes all the curves in the dictionary and combines them to a single PathGeometry. The geometry is offset to the
        ///     layerOrigin.
        /// </summary>
        public Geometry GetCombinedGeometry()
        {
            // A null index gives null here rather than 0, so this early return is skipped and the
            // empty group below is converted instead.
            if (Entities?.Count == 0)
            {
                return Geometry.Empty;
            }

            var geomGroup = new GeometryGroup();

            if (Entities?.Count > 0)
            {
                foreach (var node in Entities.Search())
                {
                    // Each entity's geometry is built against a zero origin, so the combined
                    // result is not offset by Origin.
                    var geom = node.Entity.GetGeometry(new Point(0, 0));
                    if (!Equals(geom, Geometry.Empty))
                    {
                        geomGroup.Children.Add(geom);
                    }
                }
            }

            var retGeometry = PathGeometry.CreateFromGeometry(geomGroup);
            // Freezing makes the geometry read-only and usable from threads other than the one
            // that created it.
            retGeometry.Freeze();
            return retGeometry;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Id", Id),
                new XAttribute("Opacity", Opacity),
                new XAttribute("Color", Color.ToColorString()),
                new XAttribute("Visibility", Visibility)
            );
        }

        public void FromXElement(XElement element)
        {
            // The explicit Guid cast throws when the Id attribute is missing or not a valid Guid.
            Id = (Guid)element.Attribute("Id");
            // A missing Opacity attribute gives full opacity (1.0) and a missing Visibility gives
            // true.
            Opacity = element.GetAttributeValue("Opacity", 1.0);
            Color = element.Attribute("Color").FromColorString(default(Color));
            Visibility = element.GetAttributeValue("Visibility", true);
        }

        #endregion
    }
}
