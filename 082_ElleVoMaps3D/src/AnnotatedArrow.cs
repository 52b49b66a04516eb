/*
 * Draws a measured line between two 3D points: a colored tube with an arrowhead at each end and a
 * billboard label showing the distance between the points. Create builds the tube once, attaches
 * both arrowheads and the label to it as children, and then calls Update, which moves the tube
 * path, the arrowheads and the label onto the given points. AttachTransforms replaces the
 * arrowhead transforms with ones that add heading, pitch and roll rotations, and Update1 then
 * drives those. Update1 works only after AttachTransforms, and every update method needs Create to
 * have run first.
 */
using ElleVo.Common.Units;
using ElleVo.Maps3D.Models;
using HelixToolkit.Wpf;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3D
{
	public class AnnotatedArrow
	{
		// Fields
		private TubeVisual3D line;

		/// <summary>
		/// Arrowhead at the fromPt end, built at the origin and moved into place through its
		/// transform group.
		/// </summary>
		private ModelVisual3D arrowA;

		/// <summary>
		/// Arrowhead at the toPt end, built at the origin and moved into place the same way as
		/// arrowA.
		/// </summary>
		private ModelVisual3D arrowB;

		/// <summary>
		/// Position of arrowhead A's geometry before translation; it stays at the origin, so
		/// Update's offset for A equals fromPt itself.
		/// </summary>
		private Point3D endA;

		/// <summary>
		/// Translation step of arrow A's group from Create; the group scales first, so this offset
		/// is not scaled.
		/// </summary>
		private TranslateTransform3D endATransform;

		/// <summary>
		/// Last step of arrow A's group, created with the default identity rotation; neither update
		/// method changes it.
		/// </summary>
		private RotateTransform3D endARotTransform;

		/// <summary>
		/// Position of arrowhead B's geometry before translation, also left at the origin.
		/// </summary>
		private Point3D endB;

		/// <summary>
		/// Translation step of arrow B's group from Create, written by Update.
		/// </summary>
		private TranslateTransform3D endBTransform;

		/// <summary>
		/// Last step of arrow B's group, created with the default identity rotation and never
		/// changed by the update methods.
		/// </summary>
		private RotateTransform3D endBRotTransform;

		// Properties
		protected TranslateTransform3D EndATranslation
		{
			get;
			set;
		}

		/// <summary>
		/// Rotation steps of arrow A's alternative group, created by AttachTransforms; Update1
		/// centers them on the arrow's translated position so the arrow turns about its own end.
		/// </summary>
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

		/// <summary>
		/// Angles behind those steps: pitch turns about X, roll about Y and heading about Z;
		/// Update1 sets the heading and holds pitch and roll at zero.
		/// </summary>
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

		/// <summary>
		/// Arrow B counterparts of the rotation steps and angles above, likewise created by
		/// AttachTransforms and driven by Update1.
		/// </summary>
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
			// Builds everything only on the first call; later calls return the existing tube and
			// ignore all arguments, so moving the arrow afterwards has to go through Update.
			if (line == null)
			{
				// The scale sets the tube diameter (scale 2 gives a diameter of 2) and also,
				// below, the size of both arrowheads.
				double diameter = 1.0 * scale;
				Point3DCollection path = new Point3DCollection(2);
				path.Add(fromPt);
				path.Add(toPt);
				Point3D midpoint = new Point3D((fromPt.X + toPt.X) / 2.0, (fromPt.Y + toPt.Y) / 2.0, (fromPt.Z + toPt.Z) / 2.0);
				line = new TubeVisual3D
				{
					Path = path,
					Diameter = diameter,
					ThetaDiv = 8,
					Material = new DiffuseMaterial(new SolidColorBrush(color))
				};
				// Points from toPt back toward fromPt, so arrowhead A faces outward at the fromPt
				// end; negated below, it gives B's direction, outward past toPt. Example: fromPt
				// (0,0,0) and toPt (10,0,0) give (-10,0,0) for A and (10,0,0) for B.
				Vector3D directionA = path[0] - path[1];
				Transform3DGroup transformsA = new Transform3DGroup();
				Transform3DGroup transformsB = new Transform3DGroup();
				ScaleTransform3D scaleA = new ScaleTransform3D(scale, scale, scale);
				ScaleTransform3D scaleB = new ScaleTransform3D(scale, scale, scale);
				endATransform = new TranslateTransform3D();
				endBTransform = new TranslateTransform3D();
				endARotTransform = new RotateTransform3D();
				endBRotTransform = new RotateTransform3D();
				// A Transform3DGroup applies its children in order, so each arrowhead is scaled
				// about its origin first and then moved, which keeps the translation distances
				// unscaled.
				transformsA.Children.Add(scaleA);
				transformsA.Children.Add(endATransform);
				transformsA.Children.Add(endARotTransform);
				transformsB.Children.Add(scaleB);
				transformsB.Children.Add(endBTransform);
				transformsB.Children.Add(endBRotTransform);
				// The arrowhead geometry is built at the origin; the translation that Update sets
				// carries it to its end point.
				arrowA = ModelHelper.CreateArrow(default(Point3D), directionA, color, 3.0, 1.0, 0.5);
				endA = default(Point3D);
				arrowA.Transform = transformsA;
				// Attaching the arrowheads to the tube makes them part of the single visual
				// returned to the caller.
				line.Children.Add(arrowA);
				directionA *= -1.0;
				arrowB = ModelHelper.CreateArrow(default(Point3D), directionA, color, 3.0, 1.0, 0.5);
				endB = default(Point3D);
				arrowB.Transform = transformsB;
				line.Children.Add(arrowB);
				// The label text comes from the straight 3D length between the points, wrapped as
				// a Length and formatted by ToDistanceString; for example, (0,0,0) to (3,4,0)
				// gives 5.
				Length distance = Length.FromProjected2D((fromPt - toPt).Length);
				Vector3D labelOffset = midpoint - fromPt;
				// The label starts with an offset from fromPt to the midpoint; Update, called
				// next, passes its own offset and text to the billboard.
				ModelHelper.CreateBillboard(line, distance.ToDistanceString(), Brushes.White, new Point3D(0.0, 0.0, 0.5), isThreeDimensional: true, labelOffset);
				// Moves the arrowheads from the origin onto the two points; without this call they
				// would stay at the origin.
				Update(fromPt, toPt);
			}
			return line;
		}

		public void Update(Point3D fromPt, Point3D toPt)
		{
			// Requires Create to have run, because line and the translation fields are null until
			// then.
			Point3DCollection path = new Point3DCollection(2);
			path.Add(fromPt);
			path.Add(toPt);
			line.Path = path;
			// endA is the origin, so the offset is fromPt itself; for example, fromPt (2,3,0)
			// moves arrow A by (2,3,0).
			Vector3D offsetA = path[0] - endA;
			endATransform.OffsetX = offsetA.X;
			endATransform.OffsetY = offsetA.Y;
			endATransform.OffsetZ = offsetA.Z;
			Vector3D offsetB = path[1] - endB;
			endBTransform.OffsetX = offsetB.X;
			endBTransform.OffsetY = offsetB.Y;
			endBTransform.OffsetZ = offsetB.Z;
			Point3D midpoint = new Point3D((fromPt.X + toPt.X) / 2.0, (fromPt.Y + toPt.Y) / 2.0, (fromPt.Z + toPt.Z) / 2.0);
			// The label offset is measured from endA, the origin, so it equals the midpoint;
			// points (0,0,0) and (10,0,0) give (5,0,0).
			Vector3D labelOffset = midpoint - endA;
			// The distance is recomputed on each call so the label follows the current points.
			Length distance = Length.FromProjected2D((fromPt - toPt).Length);
			ModelHelper.UpdateBillboard(line, distance.ToDistanceString(), labelOffset);
		}

		public void Update1(Point3D fromPt, Point3D toPt)
		{
			// Writes the properties that AttachTransforms creates, so it works only after that
			// call; before it, those properties are null.
			Point3DCollection path = new Point3DCollection(2);
			path.Add(fromPt);
			path.Add(toPt);
			line.Path = path;
			Vector3D offsetA = path[0] - endA;
			Vector3D offsetB = path[1] - endB;
			EndATranslation.OffsetX = offsetA.X;
			EndATranslation.OffsetY = offsetA.Y;
			EndATranslation.OffsetZ = offsetA.Z;
			// Each rotation is centered on the translated arrow position; because the group
			// rotates after translating, the arrow turns about its own end instead of about the
			// scene origin.
			EndAHeadingRT.CenterX = offsetA.X;
			EndAHeadingRT.CenterY = offsetA.Y;
			EndAHeadingRT.CenterZ = offsetA.Z;
			EndAPitchRT.CenterX = offsetA.X;
			EndAPitchRT.CenterY = offsetA.Y;
			EndAPitchRT.CenterZ = offsetA.Z;
			EndARollRT.CenterX = offsetA.X;
			EndARollRT.CenterY = offsetA.Y;
			EndARollRT.CenterZ = offsetA.Z;
			// Unit direction from toPt to fromPt. The headings compare it with the X axis for A
			// and the Y axis for B, minus 90: direction (0,1,0) gives angles of 90 and 0, so
			// headingA is 0 and headingB is -90 degrees.
			Vector3D direction = offsetA - offsetB;
			direction.Normalize();
			double headingA = Vector3D.AngleBetween(new Vector3D(1.0, 0.0, 0.0), direction) - 90.0;
			double headingB = Vector3D.AngleBetween(new Vector3D(0.0, 1.0, 0.0), direction) - 90.0;
			EndAHeadingRotation.Angle = headingA;
			// Pitch and roll are reset to zero on every call, so only the heading turns the
			// arrowheads.
			EndAPitchRotation.Angle = 0.0;
			EndARollRotation.Angle = 0.0;
			EndBTranslation.OffsetX = offsetB.X;
			EndBTranslation.OffsetY = offsetB.Y;
			EndBTranslation.OffsetZ = offsetB.Z;
			EndBHeadingRT.CenterX = offsetB.X;
			EndBHeadingRT.CenterY = offsetB.Y;
			EndBHeadingRT.CenterZ = offsetB.Z;
			EndBPitchRT.CenterX = offsetB.X;
			EndBPitchRT.CenterY = offsetB.Y;
			EndBPitchRT.CenterZ = offsetB.Z;
			EndBRollRT.CenterX = offsetB.X;
			EndBRollRT.CenterY = offsetB.Y;
			EndBRollRT.CenterZ = offsetB.Z;
			EndBHeadingRotation.Angle = headingB;
			EndBPitchRotation.Angle = 0.0;
			EndBRollRotation.Angle = 0.0;
			Point3D midpoint = new Point3D((fromPt.X + toPt.X) / 2.0, (fromPt.Y + toPt.Y) / 2.0, (fromPt.Z + toPt.Z) / 2.0);
			Vector3D labelOffset = midpoint - endA;
			Length distance = Length.FromProjected2D((fromPt - toPt).Length);
			ModelHelper.UpdateBillboard(line, distance.ToDistanceString(), labelOffset);
		}

		public void AttachTransforms(double scale)
		{
			// Replaces each arrowhead's group from Create with one holding scale, translation,
			// then pitch (X), roll (Y) and heading (Z) rotations. The new translations start at
			// zero, so the arrowheads sit at the origin until Update1 runs, and Update's
			// translation fields no longer reach them. Needs Create first, because it writes to
			// arrowA and arrowB.
			Transform3DGroup transformsA = new Transform3DGroup();
			ScaleTransform3D scaleA = new ScaleTransform3D(scale, scale, scale);
			transformsA.Children.Add(scaleA);
			EndATranslation = new TranslateTransform3D();
			transformsA.Children.Add(EndATranslation);
			EndAPitchRotation = new AxisAngleRotation3D(new Vector3D(1.0, 0.0, 0.0), 0.0);
			EndARollRotation = new AxisAngleRotation3D(new Vector3D(0.0, 1.0, 0.0), 0.0);
			EndAHeadingRotation = new AxisAngleRotation3D(new Vector3D(0.0, 0.0, 1.0), 0.0);
			EndAPitchRT = new RotateTransform3D();
			EndAPitchRT.Rotation = EndAPitchRotation;
			transformsA.Children.Add(EndAPitchRT);
			EndARollRT = new RotateTransform3D();
			EndARollRT.Rotation = EndARollRotation;
			transformsA.Children.Add(EndARollRT);
			EndAHeadingRT = new RotateTransform3D();
			EndAHeadingRT.Rotation = EndAHeadingRotation;
			transformsA.Children.Add(EndAHeadingRT);
			arrowA.Transform = transformsA;
			Transform3DGroup transformsB = new Transform3DGroup();
			ScaleTransform3D scaleB = new ScaleTransform3D(scale, scale, scale);
			transformsB.Children.Add(scaleB);
			EndBTranslation = new TranslateTransform3D();
			transformsB.Children.Add(EndBTranslation);
			EndBPitchRotation = new AxisAngleRotation3D(new Vector3D(1.0, 0.0, 0.0), 0.0);
			EndBRollRotation = new AxisAngleRotation3D(new Vector3D(0.0, 1.0, 0.0), 0.0);
			EndBHeadingRotation = new AxisAngleRotation3D(new Vector3D(0.0, 0.0, 1.0), 0.0);
			EndBPitchRT = new RotateTransform3D();
			EndBPitchRT.Rotation = EndBPitchRotation;
			transformsB.Children.Add(EndBPitchRT);
			EndBRollRT = new RotateTransform3D();
			EndBRollRT.Rotation = EndBRollRotation;
			transformsB.Children.Add(EndBRollRT);
			EndBHeadingRT = new RotateTransform3D();
			EndBHeadingRT.Rotation = EndBHeadingRotation;
			transformsB.Children.Add(EndBHeadingRT);
			arrowB.Transform = transformsB;
		}

		public void Dispose(Map3D map3D)
		{
			// Does nothing when the map is null. Each visual that exists is removed from the
			// viewport's children; the fields are kept, so a later Create returns the same tube
			// without rebuilding it.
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
