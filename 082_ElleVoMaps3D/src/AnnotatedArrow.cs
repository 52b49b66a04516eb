using ElleVo.Common.Units;
using ElleVo.Maps3D.Models;
using HelixToolkit.Wpf;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3D
{
	/// <summary>
	/// Tube between two points with an arrow head on each end and a billboard showing the distance
	/// at the midpoint.
	/// </summary>
	public class AnnotatedArrow
	{
		// Fields
		private TubeVisual3D line;

		private ModelVisual3D arrowA;

		private ModelVisual3D arrowB;

		private Point3D endA;

		private TranslateTransform3D endATransform;

		private RotateTransform3D endARotTransform;

		private Point3D endB;

		private TranslateTransform3D endBTransform;

		private RotateTransform3D endBRotTransform;

		// Properties
		protected TranslateTransform3D EndATranslation
		{
			get;
			set;
		}

		protected RotateTransform3D EndAHeadingRT
		{
			get;
			set;
		}

		protected RotateTransform3D EndAPitchRT
		{
			get;
			set;
		}

		protected RotateTransform3D EndARollRT
		{
			get;
			set;
		}

		protected AxisAngleRotation3D EndAHeadingRotation
		{
			get;
			set;
		}

		protected AxisAngleRotation3D EndAPitchRotation
		{
			get;
			set;
		}

		protected AxisAngleRotation3D EndARollRotation
		{
			get;
			set;
		}

		protected TranslateTransform3D EndBTranslation
		{
			get;
			set;
		}

		protected RotateTransform3D EndBHeadingRT
		{
			get;
			set;
		}

		protected RotateTransform3D EndBPitchRT
		{
			get;
			set;
		}

		protected RotateTransform3D EndBRollRT
		{
			get;
			set;
		}

		protected AxisAngleRotation3D EndBHeadingRotation
		{
			get;
			set;
		}

		protected AxisAngleRotation3D EndBPitchRotation
		{
			get;
			set;
		}

		protected AxisAngleRotation3D EndBRollRotation
		{
			get;
			set;
		}

		// Constructors
		public AnnotatedArrow()
		{
		}

		// Methods
		public ModelVisual3D Create(Point3D fromPt, Point3D toPt, Color color, double scale = 1.0)
		{
			// Built only once; later calls return the existing tube and ignore the new points,
			// colour and scale.
			if (line == null)
			{
				double diameter = 1.0 * scale;
				Point3DCollection point3DCollection = new Point3DCollection(2);
				point3DCollection.Add(fromPt);
				point3DCollection.Add(toPt);
				Point3D position = new Point3D((fromPt.X + toPt.X) / 2.0, (fromPt.Y + toPt.Y) / 2.0, (fromPt.Z + toPt.Z) / 2.0);
				line = new TubeVisual3D
				{
					Path = point3DCollection,
					Diameter = diameter,
					ThetaDiv = 8,
					Material = new DiffuseMaterial(new SolidColorBrush(color))
				};
				// Arrow A points from the end point back to the start point, and arrow B is built
				// with the reversed vector so the heads face outward.
				Vector3D directionA = point3DCollection[0] - point3DCollection[1];
				Transform3DGroup transform3DGroupA = new Transform3DGroup();
				Transform3DGroup transform3DGroupB = new Transform3DGroup();
				ScaleTransform3D item = new ScaleTransform3D(scale, scale, scale);
				ScaleTransform3D item2 = new ScaleTransform3D(scale, scale, scale);
				endATransform = new TranslateTransform3D();
				endBTransform = new TranslateTransform3D();
				endARotTransform = new RotateTransform3D();
				endBRotTransform = new RotateTransform3D();
				// Scale comes before translation, so offsets are not scaled.
				transform3DGroupA.Children.Add(item);
				transform3DGroupA.Children.Add(endATransform);
				transform3DGroupA.Children.Add(endARotTransform);
				transform3DGroupB.Children.Add(item2);
				transform3DGroupB.Children.Add(endBTransform);
				transform3DGroupB.Children.Add(endBRotTransform);
				// Heads are built at the origin; endA and endB stay at the origin, so the offsets
				// set in Update are the absolute end positions.
				arrowA = ModelHelper.CreateArrow(default(Point3D), directionA, color, 3.0, 1.0, 0.5);
				endA = default(Point3D);
				arrowA.Transform = transform3DGroupA;
				line.Children.Add(arrowA);
				directionA *= -1.0;
				arrowB = ModelHelper.CreateArrow(default(Point3D), directionA, color, 3.0, 1.0, 0.5);
				endB = default(Point3D);
				arrowB.Transform = transform3DGroupB;
				line.Children.Add(arrowB);
				Length distance = Length.FromProjected2D((fromPt - toPt).Length);
				// Label position is relative to the start point, because the billboard is a child
				// of the tube.
				Vector3D position2 = position - fromPt;
				ModelHelper.CreateBillboard(line, distance.ToDistanceString(), Brushes.White, new Point3D(0.0, 0.0, 0.5), isThreeDimensional: true, position2);
				// Sets the end offsets immediately; without this call both heads would sit at the
				// origin until the first Update.
				Update(fromPt, toPt);
			}
			return line;
		}

		/// <summary>
		/// Requires Create to have run first, since the tube and the end transforms are created
		/// there.
		/// </summary>
		public void Update(Point3D fromPt, Point3D toPt)
		{
			Point3DCollection point3DCollection = new Point3DCollection(2);
			point3DCollection.Add(fromPt);
			point3DCollection.Add(toPt);
			line.Path = point3DCollection;
			Vector3D vector3D = point3DCollection[0] - endA;
			endATransform.OffsetX = vector3D.X;
			endATransform.OffsetY = vector3D.Y;
			endATransform.OffsetZ = vector3D.Z;
			Vector3D vector3D2 = point3DCollection[1] - endB;
			endBTransform.OffsetX = vector3D2.X;
			endBTransform.OffsetY = vector3D2.Y;
			endBTransform.OffsetZ = vector3D2.Z;
			Point3D position = new Point3D((fromPt.X + toPt.X) / 2.0, (fromPt.Y + toPt.Y) / 2.0, (fromPt.Z + toPt.Z) / 2.0);
			// Midpoint minus endA, which is the origin, so the label sits at the absolute midpoint
			// here, unlike the start-relative offset used in Create.
			Vector3D position2 = position - endA;
			Length distance = Length.FromProjected2D((fromPt - toPt).Length);
			ModelHelper.UpdateBillboard(line, distance.ToDistanceString(), position2);
		}

		/// <summary>
		/// Requires AttachTransforms to have run first, since every End... property is null until
		/// then.
		/// </summary>
		public void Update1(Point3D fromPt, Point3D toPt)
		{
			Point3DCollection point3DCollection = new Point3DCollection(2);
			point3DCollection.Add(fromPt);
			point3DCollection.Add(toPt);
			line.Path = point3DCollection;
			Vector3D vector3D = point3DCollection[0] - endA;
			Vector3D vector3D2 = point3DCollection[1] - endB;
			EndATranslation.OffsetX = vector3D.X;
			EndATranslation.OffsetY = vector3D.Y;
			EndATranslation.OffsetZ = vector3D.Z;
			EndAHeadingRT.CenterX = vector3D.X;
			EndAHeadingRT.CenterY = vector3D.Y;
			EndAHeadingRT.CenterZ = vector3D.Z;
			EndAPitchRT.CenterX = vector3D.X;
			EndAPitchRT.CenterY = vector3D.Y;
			EndAPitchRT.CenterZ = vector3D.Z;
			EndARollRT.CenterX = vector3D.X;
			EndARollRT.CenterY = vector3D.Y;
			EndARollRT.CenterZ = vector3D.Z;
			Vector3D vector3D3 = vector3D - vector3D2;
			vector3D3.Normalize();
			// AngleBetween returns 0 to 180, so after subtracting 90 these angles range from -90
			// to 90; a line along +Y gives -90 and 0.
			double angle = Vector3D.AngleBetween(new Vector3D(1.0, 0.0, 0.0), vector3D3) - 90.0;
			double angle2 = Vector3D.AngleBetween(new Vector3D(0.0, 1.0, 0.0), vector3D3) - 90.0;
			EndAHeadingRotation.Angle = angle;
			EndAPitchRotation.Angle = 0.0;
			EndARollRotation.Angle = 0.0;
			EndBTranslation.OffsetX = vector3D2.X;
			EndBTranslation.OffsetY = vector3D2.Y;
			EndBTranslation.OffsetZ = vector3D2.Z;
			EndBHeadingRT.CenterX = vector3D2.X;
			EndBHeadingRT.CenterY = vector3D2.Y;
			EndBHeadingRT.CenterZ = vector3D2.Z;
			EndBPitchRT.CenterX = vector3D2.X;
			EndBPitchRT.CenterY = vector3D2.Y;
			EndBPitchRT.CenterZ = vector3D2.Z;
			EndBRollRT.CenterX = vector3D2.X;
			EndBRollRT.CenterY = vector3D2.Y;
			EndBRollRT.CenterZ = vector3D2.Z;
			EndBHeadingRotation.Angle = angle2;
			EndBPitchRotation.Angle = 0.0;
			EndBRollRotation.Angle = 0.0;
			Point3D position = new Point3D((fromPt.X + toPt.X) / 2.0, (fromPt.Y + toPt.Y) / 2.0, (fromPt.Z + toPt.Z) / 2.0);
			Vector3D position2 = position - endA;
			Length distance = Length.FromProjected2D((fromPt - toPt).Length);
			ModelHelper.UpdateBillboard(line, distance.ToDistanceString(), position2);
		}

		/// <summary>
		/// Replaces the transform groups Create put on the heads with a scale, translate, pitch,
		/// roll and heading chain per end; requires Create to have run.
		/// </summary>
		public void AttachTransforms(double scale)
		{
			Transform3DGroup transform3DGroup = new Transform3DGroup();
			ScaleTransform3D item = new ScaleTransform3D(scale, scale, scale);
			transform3DGroup.Children.Add(item);
			EndATranslation = new TranslateTransform3D();
			transform3DGroup.Children.Add(EndATranslation);
			EndAPitchRotation = new AxisAngleRotation3D(new Vector3D(1.0, 0.0, 0.0), 0.0);
			EndARollRotation = new AxisAngleRotation3D(new Vector3D(0.0, 1.0, 0.0), 0.0);
			EndAHeadingRotation = new AxisAngleRotation3D(new Vector3D(0.0, 0.0, 1.0), 0.0);
			EndAPitchRT = new RotateTransform3D();
			EndAPitchRT.Rotation = EndAPitchRotation;
			transform3DGroup.Children.Add(EndAPitchRT);
			EndARollRT = new RotateTransform3D();
			EndARollRT.Rotation = EndARollRotation;
			transform3DGroup.Children.Add(EndARollRT);
			EndAHeadingRT = new RotateTransform3D();
			EndAHeadingRT.Rotation = EndAHeadingRotation;
			transform3DGroup.Children.Add(EndAHeadingRT);
			arrowA.Transform = transform3DGroup;
			Transform3DGroup transform3DGroup2 = new Transform3DGroup();
			ScaleTransform3D item2 = new ScaleTransform3D(scale, scale, scale);
			transform3DGroup2.Children.Add(item2);
			EndBTranslation = new TranslateTransform3D();
			transform3DGroup2.Children.Add(EndBTranslation);
			EndBPitchRotation = new AxisAngleRotation3D(new Vector3D(1.0, 0.0, 0.0), 0.0);
			EndBRollRotation = new AxisAngleRotation3D(new Vector3D(0.0, 1.0, 0.0), 0.0);
			EndBHeadingRotation = new AxisAngleRotation3D(new Vector3D(0.0, 0.0, 1.0), 0.0);
			EndBPitchRT = new RotateTransform3D();
			EndBPitchRT.Rotation = EndBPitchRotation;
			transform3DGroup2.Children.Add(EndBPitchRT);
			EndBRollRT = new RotateTransform3D();
			EndBRollRT.Rotation = EndBRollRotation;
			transform3DGroup2.Children.Add(EndBRollRT);
			EndBHeadingRT = new RotateTransform3D();
			EndBHeadingRT.Rotation = EndBHeadingRotation;
			transform3DGroup2.Children.Add(EndBHeadingRT);
			arrowB.Transform = transform3DGroup2;
		}

		/// <summary>
		/// Each part is removed from the viewport children; the heads are children of the tube, so
		/// their removals are no-ops unless they were added to the viewport separately.
		/// </summary>
		public void Dispose(Map3D map3D)
		{
			if (map3D != null)
			{
				if (line != null)
				{
					map3D.HelixViewport3D.Children.Remove(line);
				}
				if (arrowA != null)
				{
					map3D.HelixViewport3D.Children.Remove(arrowA);
				}
				if (arrowB != null)
				{
					map3D.HelixViewport3D.Children.Remove(arrowB);
				}
			}
		}
	}
}
