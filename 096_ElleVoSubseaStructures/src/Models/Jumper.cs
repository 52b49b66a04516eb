/*
 * Models a subsea jumper whose geometry and metadata live in a JumperConfig. The jumper's anchor
 * position, elevation and a lazily built bounding box all come from the first coordinate of that
 * config. Instances come from XML through Create, or from a config passed to the constructor.
 * UpdateConfig swaps the config, sets the dirty flag and raises Changed on the WPF dispatcher.
 * RowVersion travels with the config in XML and doubles as that dirty flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Framework.Framework;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.SubseaStructures.Models
{
    public class Jumper : IUniqueName, IXSerializable, IThreeDObject
    {
        /// <summary>
        /// Publicly writable static dimensions built from feet; PressureConnectorHeight and
        /// PressureConnectorDiameter return the max 14 entries.
        /// </summary>
        public static Length Max8ConnectorHeight = Length.FromFeet(1.5616666666666665);
        public static Length Max14ConnectorHeight = Length.FromFeet(1.8);
        public static Length DefaultBendRadius = Length.FromFeet(5 / (double)4);
        public static Length Max8Diameter = Length.FromFeet((double)3.25 / 2);
        public static Length Max14Diameter = Length.FromFeet((double)4.5 / 2);
        public static Length DefaultDiameter = Length.FromFeet(2 / (double)3);
        public static Length JumperDiameter = Length.FromFeet((double)1.0833333333333333);

        /// <summary>
        /// Only ApplyConfig sets these, from the first coordinate; they stay unset until a config
        /// with at least one coordinate is applied.
        /// </summary>
        private LazyGeographic2D _lazyGeographic2D;
        private Vertical1D Vertical1D;

        /// <summary>
        /// Returns null for a null element. Otherwise the private constructor supplies an empty
        /// config, which FromXElement then fills and applies.
        /// </summary>
        public static Jumper Create(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            var structure = new Jumper();
            structure.FromXElement(element);
            return structure;
        }

        private Jumper()
        {
            Config = new JumperConfig();
        }

        public Jumper(JumperConfig config)
        {
            Config = config;
            ApplyConfig(Config);
        }

        /// <summary>
        /// RowVersion is appended only when it is non-empty, so a locally updated jumper is written
        /// without one.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = Config.ToXElement(name);
            if (!string.IsNullOrEmpty(RowVersion))
            {
                element.Add(new XElement("RowVersion", RowVersion));
            }

            return element;
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            Config.FromXElement(element);
            // A missing RowVersion element casts to null, so the current value is kept rather than
            // cleared.
            RowVersion = (string)element.Element("RowVersion") ?? RowVersion;
            ApplyConfig(Config);
        }

        public JumperConfig Config { get; private set; }

        public Guid Id => Config.Id;
        public string Name => Config.Name;
        public string Description => Config.Description;
        /// <summary>
        /// Null, empty or whitespace groups all read as "None".
        /// </summary>
        public string Group => !string.IsNullOrWhiteSpace(Config.Group) ? Config.Group : "None";

        public List<BoundingBox> GetBoundingBoxes()
        {
            return new List<BoundingBox> { _lazyBoundingBox.Value };
        }

        public BoundingBox GetBoundingBox()
        {
            return _lazyBoundingBox.Value;
        }
        
        public IReadOnlyList<CompoundGeo2D> Coordinates => Config.Coordinates;
        public Projected2D Projected2D => _lazyGeographic2D.Projected2D;

        public Geographic2D Geographic2D => _lazyGeographic2D.Geographic2D;
        public Length BendRadius => Config.BendRadius;
        public Length Elevation => Vertical1D.Height;
        public Angle Heading { get; set; }

        public JumperTests TestState { get; set; }

        /// <summary>
        /// Default will always be the max 14 pressure connector height
        /// </summary>
        public Length PressureConnectorHeight => Max14ConnectorHeight;
        /// <summary>
        /// Default will always be the max 14 connector diameter
        /// </summary>
        public Length PressureConnectorDiameter => Max14Diameter;

        public string RowVersion { get; set; }

        /// <summary>
        /// True while RowVersion is null or empty. Setting true clears RowVersion; setting false is
        /// ignored.
        /// </summary>
        public bool IsUpdated
        {
            get => string.IsNullOrEmpty(RowVersion);
            set
            {
                if (value)
                {
                    RowVersion = string.Empty;
                }
            }
        }

        public BoundingBox BoundingBox => _lazyBoundingBox.Value;

         
        /// <summary>
        /// A method to send change notices
        /// </summary>
        internal void NotifyConfigChanged(EventArgs e = null)
        {
            // Requires Application.Current. The handler runs on the UI dispatcher without the
            // caller waiting, so subscribers may see the event after this method returns.
            Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                Changed?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Every ApplyConfig rebuilds this, so the box is recomputed on first access after a change
        /// rather than eagerly.
        /// </summary>
        private Lazy<BoundingBox> _lazyBoundingBox;
        public event EventHandler<EventArgs> Changed;

        private BoundingBox CreateBoundingBox()
        {
            if (this.Coordinates == null || this.Coordinates.Count == 0)
            {
                return null;
            }
            
            // Every point is taken relative to the first coordinate. The default Rect3D is a
            // zero-size box at the origin, where the first coordinate lands, so that coordinate is
            // included without a Union call.
            var origin = this.Coordinates[0];
            var origionPoint = origin.Geographic2D.ToPoint3D(origin.Vertical1D.Height);
            var bounds = new Rect3D();

            foreach (var coordinate in this.Coordinates.Skip(1))
            {
                var p = coordinate.Geographic2D.ToPoint3D(coordinate.Vertical1D.Height) - origionPoint;
                bounds.Union(new Point3D(p.X, p.Y, p.Z));
            }

            // Offset is the box centre: bounds from X = -2 with size 6 gives -2 + 6 / 2 = 1.
            var offset = new Point3D(bounds.X + bounds.SizeX / 2, bounds.Y + bounds.SizeY / 2, bounds.Z + bounds.SizeZ / 2);

            return new BoundingBox(this.Projected2D, this.Elevation, offset, bounds);
        }

   

        public void UpdateConfig(JumperConfig config, bool isRemoteUpdate = false)
        {
            if (config == null)
            {
                return;
            }
            // An equal config changes nothing: no state change, no dirty marking and no Changed
            // event.
            if (Config.Equals(config))
            {
                return;
            }
            // ApplyConfig runs before Config is reassigned. The new bounding box is lazy and reads
            // Config.Coordinates only when first used, and by then Config already holds the new
            // value.
            ApplyConfig(config);
            Config = new JumperConfig(config);

            // A local update passes true, which clears RowVersion. A remote update passes false,
            // which the setter ignores, so the existing RowVersion is kept.
            IsUpdated = !isRemoteUpdate;
            NotifyConfigChanged();
        }

        private void ApplyConfig(JumperConfig config)
        {
            if (config == null)
            {
                return;
            }
            if (config.Coordinates == null || config.Coordinates.Count == 0)
            {
                return;
            }
            // The first coordinate's Geographic2D must be a LazyGeographic2D for this cast to
            // succeed; it supplies both Projected2D and Geographic2D.
            _lazyGeographic2D = (LazyGeographic2D)config.Coordinates[0].Geographic2D;
            Vertical1D = config.Coordinates[0].Vertical1D;
            // Applying a config always resets Heading to zero, discarding any value set through
            // the property.
            Heading = Angle.Zero;
            _lazyBoundingBox = new Lazy<BoundingBox>(CreateBoundingBox);
        }

        /// <summary>
        /// Two-point vertical segment from the local origin up to the connector height, in
        /// elevation units.
        /// </summary>
        public Point3DCollection GetConnector()
        {
            return new Point3DCollection(new List<Point3D>
            {
                new Point3D(0, 0, 0),
                new Point3D(0, 0, PressureConnectorHeight.ElevationValue)
            });
        }

        /// <summary>
        /// Averages the first and last absolute points. With fewer than two coordinates it returns
        /// the zero vector.
        /// </summary>
        internal Vector3D GetMidPoint()
            {
                if (this.Coordinates.Count > 1)
                {
                    // Calculate the midway point between the endpoints of the lines
                    var start = this.Coordinates.First().ToPoint3D();
                    var end = this.Coordinates.Last().ToPoint3D();

                    return new Vector3D((start.X + end.X) / 2, (start.Y + end.Y) / 2 , (start.Z + end.Z) / 2);
                }
                else
                {
                    return default;
                }
            }

        /// <summary>
        /// Half the vector from the first point to the last, which is the midpoint relative to the
        /// start: start (0,0,0) and end (4,2,6) give (2,1,3). With fewer than two coordinates it
        /// returns the zero vector.
        /// </summary>
        internal Vector3D GetRelativeMidPoint()
        {
            if (this.Coordinates.Count > 1)
            {
                // Calculate the midway point between the endpoints of the lines
                var start = this.Coordinates.First().ToPoint3D();
                var end = this.Coordinates.Last().ToPoint3D();

                return (end - start) / 2;
            }
            else
            {
                return default;
            }
        }
    }
}
