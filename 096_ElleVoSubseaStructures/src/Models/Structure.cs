/*
 * Models a subsea structure whose data lives in a StructureConfig, with lazily cached geographic
 * position, 3D model bounds and rotated footprint corners. ApplyConfig resets these caches, so the
 * public constructor, FromXElement and UpdateConfig all refresh them. An empty or missing
 * RowVersion marks the structure as locally updated, and changes raise Changed on the application
 * dispatcher.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Framework.Framework;
using ElleVo.Geodetics;
using ElleVo.Maps3D.Lib3D;
using Point = System.Windows.Point;
using Structures = ElleVo.NavViewCore.Structures;
using ElleVo.Common.Helpers;

namespace ElleVo.SubseaStructures.Models
{
	public class Structure : IUniqueName, IThreeDObject, ILatchableTarget, ITarget
	{
		#region Public

		/// <summary>
		/// Returns null for a null element; otherwise starts from an empty config via the private
		/// constructor and fills it from the XML.
		/// </summary>
		public static Structure Create(XElement element)
		{
			if (element == null)
				return null;
			var structure = new Structure();
			structure.FromXElement(element);
			return structure;
		}

		public Structure(StructureConfig config)
		{
			Config = config;
			ApplyConfig(Config);
		}

		/// <summary>
		/// RowVersion is appended only when set, so an updated structure, whose version is empty,
		/// is written without one.
		/// </summary>
		public XElement ToXElement(XName name)
		{
			var xElement = Config.ToXElement(name);
			if (!string.IsNullOrEmpty(RowVersion))
				xElement.Add(new XElement("RowVersion", RowVersion));
			return xElement;
		}

		public void FromXElement(XElement element)
		{
			if (element == null)
				return;

			Config.FromXElement(element);
			// A missing RowVersion element keeps the current value instead of clearing it.
			RowVersion = (string)element.Element("RowVersion") ?? RowVersion;
			ApplyConfig(Config);
		}

		public StructureConfig Config { get; private set; }

		public Guid Id => Config.Id;

		public string Name => Config.Name;

		public string Description => Config.Description;

		public string Group => string.IsNullOrWhiteSpace(Config.Group) ? "None" : Config.Group;

		public StructureType StructureType => Config.StructureType;

		public Projected2D Projected2D => _lazyGeographic2D.Projected2D;

		public Geographic2D Geographic2D => _lazyGeographic2D.Geographic2D;

		public Vertical1D Vertical1D => Config.Vertical1D;

		public Length Elevation => Vertical1D.Height;

		public Angle Heading => Config.Heading;

		public Angle Pitch => Config.Pitch;

		public Angle Roll => Config.Roll;

		public string Model2DFile => Config.Model2DFile;

		public string Model3DFile => Config.Model3DFile;

		public string RowVersion { get; set; }

		/// <summary>
		/// True when RowVersion is null or empty. Setting true clears it to empty; setting false
		/// does nothing, so only a new RowVersion clears the flag.
		/// </summary>
		public bool IsUpdated
		{
			get { return string.IsNullOrEmpty(RowVersion); }
			set
			{
				if (value)
					RowVersion = string.Empty;
			}
		}

		public bool IsLatchable => this.StructureType == StructureType.Wellhead || this.StructureType == StructureType.Tree;

		#endregion
		#region ILatchableTarget

		public Geographic2D TargetGeographic2D => Geographic2D;

		public Length TargetElevation => Elevation;

		#endregion
		#region IThreeDObject

		public List<BoundingBox> GetBoundingBoxes()
		{
			return new List<BoundingBox>{ GetBoundingBox() };
		}

		public BoundingBox GetBoundingBox()
		{
			// The box sits at the projected position and elevation with a zero offset, sized by
			// the model bounds, which are loaded on first use.
			return new BoundingBox(this.Projected2D, this.Elevation, new Point3D(0, 0, 0), _lazyBounds.Value);
		}

		#endregion
		#region Private

		private Structure()
		{
			Config = new StructureConfig();
		}

		/// <summary>
		/// A missing file or any load failure yields a default Rect3D, so bounds-based values
		/// collapse onto the structure origin instead of throwing.
		/// </summary>
		private Rect3D CreateBounds()
		{
			try
			{
				if (!File.Exists(Config.Model3DFile))
					return new Rect3D();
				var modelInfo = Lib3DDataCache.LoadModel(Config.Model3DFile, 1, null, false);
				return modelInfo.OriginalModel.Bounds;
			}
			catch
			{
				return new Rect3D();
			}
		}

		/// <summary>
		/// Falls back to a default Rect3D before ApplyConfig has created the lazy loader.
		/// </summary>
		private Rect3D Bounds => _lazyBounds?.Value ?? new Rect3D();

		public IList<Point3D> RotatedWorkingBounds
		{
			get
			{
				// Built once per applied config; ApplyConfig resets them so a heading or config
				// change refreshes these corners.
				if (_lazyRotatedBounds == null)
					_lazyRotatedBounds = new Lazy<IList<Point3D>>(() =>
					{
						// Find height of model
						float z = (float)(Bounds.Location.Z + Bounds.SizeZ);

						// Find milepoints at north/south and east/west of model
						float west = (float)Bounds.Location.X;
						float east = (float)(Bounds.Location.X + Bounds.SizeX);
						float south = (float)Bounds.Location.Y;
						float north = (float)(Bounds.Location.Y + Bounds.SizeY);

						// With a heading of 90°, cos is 0 and sin is -1, so corner (2, 0) becomes
						// (0, -2) before being offset to the origin.
						double cosTheta = Math.Cos(-Heading.Radians);
						double sinTheta = Math.Sin(-Heading.Radians);

						// Corners run south-west, north-west, north-east, south-east, all at the
						// model's top height z.
						return new Point3D[4]
						{
							rotatedPoint3D(west, south),
							rotatedPoint3D(west, north),
							rotatedPoint3D(east, north),
							rotatedPoint3D(east, south)
						};

						Point3D rotatedPoint3D(double x, double y)
						{
							// Rotate x/y corner of bounds by opposite of angle to rotate it to match profile axis.
							// https://en.wikipedia.org/wiki/Rotation_matrix
							var newX = (x * cosTheta) - (y * sinTheta);
							var newY = (x * sinTheta) + (y * cosTheta);

							// move the bounds point to the origin of it in the world
							return Point3DOriginWorking + new Vector3D(newX, newY, z);
						}
					});

				return _lazyRotatedBounds.Value;
			}
		}

		// The highest elevation of the structure bounds.
		public Length HighestElevation => Elevation + Length.FromElevation(Bounds.Location.Z + Bounds.SizeZ);

		public Point3D Point3DHighestWorking =>
			new Point3D(Projected2D.Easting.Projected2DValue, Projected2D.Northing.Projected2DValue, HighestElevation.ElevationValue);

		public Point3D Point3DOriginWorking =>
			new Point3D(Projected2D.Easting.Projected2DValue, Projected2D.Northing.Projected2DValue, Elevation.ElevationValue);

		private Lazy<Rect3D> _lazyBounds;
		private Lazy<IList<Point3D>> _lazyRotatedBounds;

		/// <summary>
		/// Ignores null or equal configs; otherwise rebuilds the caches, stores a new
		/// StructureConfig built from the argument and raises Changed. A local update clears
		/// RowVersion; a remote one assigns false, which leaves it unchanged.
		/// </summary>
		public void UpdateConfig(StructureConfig config, bool isRemoteUpdate = false)
		{
			if (config == null)
				return;
			if (Config.Equals(config))
				return;
			ApplyConfig(config);
			Config = new StructureConfig(config);
			this.IsUpdated = !isRemoteUpdate;
			NotifyConfigChanged();
		}

		private void ApplyConfig(StructureConfig config)
		{
			if (config == null)
				return;

			_lazyGeographic2D = (LazyGeographic2D)config.Geographic2D;

			_lazyBounds = new Lazy<Rect3D>(CreateBounds);
			// Cleared rather than rebuilt, so the next read of RotatedWorkingBounds recreates the
			// corners from the new bounds and heading.
			_lazyRotatedBounds = null;
		}

		public event EventHandler<EventArgs> Changed;

		/// <summary>
		/// Hands the raise to the application dispatcher, sends EventArgs.Empty to handlers, and
		/// swallows any exception a handler throws.
		/// </summary>
		internal void NotifyConfigChanged(EventArgs e = null)
		{
			Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
			{
				var handler = Changed;
				try
				{
					handler?.Invoke(this, EventArgs.Empty);
				}
				catch
				{
				}
			});
		}

		#endregion Private
		#region Private Fields

		private LazyGeographic2D _lazyGeographic2D;

		#endregion
	}
}
