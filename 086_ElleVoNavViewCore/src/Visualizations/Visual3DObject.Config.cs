/*
 * Holds the file, unit, offsets, rotation and scale that place a 3D model, round-trips them
 * through XML, and builds a WPF transform from them. The copy constructor and Equals let callers
 * keep their own copy and skip work when nothing has changed. CreateTransform3D reads the current
 * values on each call.
 */
using System;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Rotations;
using Rotation3D = ElleVo.Common.Rotations.Rotation3D;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Cad.Transform;

namespace ElleVo.NavViewCore.Visualizations
{
	public class Visual3DObjectConfig : IEquatable<Visual3DObjectConfig>
	{
		private string fileName;

		/// <summary>Initializes a new instance of the <see cref="Visual3DObjectConfig" /> class.</summary>
		public Visual3DObjectConfig()
		{
			this.FileName = string.Empty;
			this.Unit = EngineeringCrsId.Metre;
			this.Offsets = new Engineering3D();
			this.Scale = 1;
			this.Rotation = new Rotation3D(Angle.Empty, Angle.Empty, Angle.Empty);
		}

		/// <summary>Initializes a new instance of the <see cref="Visual3DObjectConfig" /> class.</summary>
		/// <param name="other">The other.</param>
		public Visual3DObjectConfig(Visual3DObjectConfig other)
		{
			this.FileName = other.FileName;
			this.Unit = other.Unit;
			// New Offsets and Rotation instances are built from the other's, so the two configs do
			// not share those objects.
			this.Offsets = new Engineering3D(other.Offsets);
			this.Rotation = new Rotation3D(other.Rotation);
			this.Scale = other.Scale;
		}

		public XElement ToXElement(XName name)
		{
			var xml = new XElement(name,
				new XAttribute("Version", "1.0"),
				new XElement("FileName", this.FileName),
				new XElement("Unit", this.Unit));

			xml.Add(this.Offsets.ToXElement("Offsets"));
			xml.Add(this.Rotation.ToXElement("Rotation"));
			xml.Add(new XElement("ScaleFactor", this.Scale));
			return xml;
		}

		public void FromXElement(XElement element)
		{
			if (element == null)
			{
				return;
			}

			// Each value falls back to the current one when its element is missing, except
			// Rotation, which is always rebuilt from the Rotation element.
			this.FileName = (string)element.Element("FileName") ?? this.FileName;
			this.Unit = element.GetElementValue("Unit", this.Unit);
			this.Offsets = new Engineering3D(element.Element("Offsets"), this.Offsets);
			this.Rotation = new Rotation3D(element.Element("Rotation"));
			this.Scale = (double?)element.Element("ScaleFactor") ?? this.Scale;
		}

		public string FileName
		{
			get => this.fileName;
			set
			{
				// Compares the raw value with the stored converted one, so only an exact match
				// with the stored string skips the conversion.
				if (this.fileName == value)
				{
					return;
				}

				this.fileName = value?.ToProjectRelativePath() ?? string.Empty;
			}
		}

		public EngineeringCrsId Unit { get; set; }

		public Engineering3D Offsets { get; set; }

		public Rotation3D Rotation { get; set; }

		public double Scale { get; set; }

		public Transform3D CreateTransform3D(IProjectedCrs crs)
		{
			// When all seven EQ checks against zero angles, unit scale and zero offsets hold, the
			// shared Identity is returned and no group is built.
			if (this.Rotation.Roll.DecimalDegrees.EQ(0, 0.01) &&
				this.Rotation.Pitch.DecimalDegrees.EQ(0, 0.01) &&
				this.Rotation.Heading.DecimalDegrees.EQ(0, 0.01) &&
				this.Scale.EQ(1.0, 0.000001) &&
				this.Offsets.X.Metres.EQ(0, 0.01) &&
				this.Offsets.Y.Metres.EQ(0, 0.01) &&
				this.Offsets.Z.Metres.EQ(0, 0.01))
			{
				return Transform3D.Identity;
			}

			var transform = new Transform3DGroup();
			// Offsets are converted to the unit of the given CRS, then used both as the
			// translation and as the centre of the rotations and the scale.
			var offsets = new Point3D(this.Offsets.X.ToUnitType(crs.UoM).Value, this.Offsets.Y.ToUnitType(crs.UoM).Value, this.Offsets.Z.ToUnitType(crs.UoM).Value);
			transform.Children.Add(new TranslateTransform3D(offsets.X, offsets.Y, offsets.Z));
			// Children apply in order: translate, roll about Y, pitch about X, heading about Z
			// with its sign flipped, then scale. Example: heading 90 rotates by -90 about Z, so a
			// point one unit along +X from the offsets ends one unit along -Y.
			transform.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), this.Rotation.Roll.DecimalDegrees), offsets));
			transform.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), this.Rotation.Pitch.DecimalDegrees), offsets));
			transform.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), -this.Rotation.Heading.DecimalDegrees), offsets));
			transform.Children.Add(new ScaleTransform3D(new Vector3D(this.Scale, this.Scale, this.Scale), offsets));
			return transform;
		}

		/// <inheritdoc />
		public bool Equals(Visual3DObjectConfig? other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return
				this.FileName.Equals(other.FileName) &&
				this.Unit == other.Unit &&
				this.Offsets.Equals(other.Offsets) &&
				this.Rotation.Equals(other.Rotation) &&
				this.Scale.Equals(other.Scale);
		}
	}
}
