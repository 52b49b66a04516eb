/*
 * Places and orients a vehicle model in a 3D map layer. The constructor builds one transform group
 * (a translation, then pitch, roll and heading rotations), and the UpdateModel overloads rewrite
 * it on each update. Each update converts a world position into layer coordinates, moves the model
 * there, centers the three rotations on that point and sets their angles. Both overloads keep the
 * last position in LookAt and raise PositionUpdated with the movement since the previous call.
 * GetHeading and the vector helpers read back the stored heading, and Export writes the model's
 * content to an OBJ file.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.Common.Rotations;
using ElleVo.Common.Units;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Lib3D.Models;
using ElleVo.Maps3D.Models;
using HelixToolkit.Wpf;
using System;
using System.IO;
using System.Windows.Media.Media3D;
using Rotation3D = ElleVo.Common.Rotations.Rotation3D;

namespace ElleVo.Maps3D
{
	public class Vehicle3DModel : ModelControl
	{
		/// <summary>
		/// Layer whose coordinate conversion turns world points into the positions the model is
		/// drawn at.
		/// </summary>
		private LayerControl layer;
		/// <summary>
		/// Set at start and whenever the model leaves the view frustum, so the map re-centers once
		/// when the model comes back into view.
		/// </summary>
		private bool needsRefresh;

		public Vehicle3DModel(LayerControl layer, string name, ModelLevels modelLevels)
			: base(name, modelLevels, layer.Map3D)
		{
			this.layer = layer;
			needsRefresh = true;
			// Builds the transform group that the update methods write into; it must exist before
			// any update.
			AttachTransform();
		}

		protected TranslateTransform3D Translation
		{
			get;
			set;
		}

		protected RotateTransform3D HeadingRT
		{
			get;
			set;
		}

		protected RotateTransform3D PitchRT
		{
			get;
			set;
		}

		protected RotateTransform3D RollRT
		{
			get;
			set;
		}

		protected AxisAngleRotation3D HeadingRotation
		{
			get;
			set;
		}

		protected AxisAngleRotation3D PitchRotation
		{
			get;
			set;
		}

		protected AxisAngleRotation3D RollRotation
		{
			get;
			set;
		}

		public void Export(string path)
		{
			// The exporter is chosen by the .obj extension of the given name, not by path; if the
			// result is not an ObjExporter, the file at path is still created but stays empty.
			ObjExporter objExporter = Exporters.Create("vehicleExport.obj") as ObjExporter;
			using (FileStream fileStream = File.Create(path))
			{
				if (objExporter != null)
				{
					objExporter.MaterialsFile = "soemthing.mtl";
					objExporter.ExportNormals = true;
					objExporter.Export(Content, fileStream);
				}
			}
		}

		public Vector3D GetForwardVector(Angle tiltAngle, Angle rotationAngle)
		{
			// HeadingRotation holds the negated heading, so negating it again recovers the
			// heading; a heading of 30 is stored as -30 and enters the matrix as 30 plus
			// rotationAngle. The result is a 1000-unit +Y vector rotated by this matrix.
			Matrix3D rotationMatrix = Matrix3DHelpers.GetRotationMatrix(Angle.FromDegrees(0.0), tiltAngle, Angle.FromDegrees(-HeadingRotation.Angle) + rotationAngle);
			return Vector3D.Multiply(new Vector3D(0.0, 1000.0, 0.0), rotationMatrix);
		}

		public Vector3D GetUpVector(Angle tiltAngle, Angle rotationAngle)
		{
			// Same matrix as the forward vector, applied to a 1000-unit +Z vector.
			Matrix3D rotationMatrix = Matrix3DHelpers.GetRotationMatrix(Angle.FromDegrees(0.0), tiltAngle, Angle.FromDegrees(-HeadingRotation.Angle) + rotationAngle);
			return Vector3D.Multiply(new Vector3D(0.0, 0.0, 1000.0), rotationMatrix);
		}

		public Angle GetHeading()
		{
			// Returns zero until an UpdateModel call has set a heading.
			return Angle.FromDegrees(-HeadingRotation.Angle);
		}

		private void AttachTransform()
		{
			// Children apply in order: the model is moved first, then pitched about X, rolled
			// about Y and turned about Z, each about the centers that UpdateModel sets to the
			// moved position.
			Transform3DGroup transform3DGroup = new Transform3DGroup();
			Translation = new TranslateTransform3D();
			transform3DGroup.Children.Add(Translation);
			PitchRotation = new AxisAngleRotation3D(new Vector3D(1.0, 0.0, 0.0), 0.0);
			RollRotation = new AxisAngleRotation3D(new Vector3D(0.0, 1.0, 0.0), 0.0);
			HeadingRotation = new AxisAngleRotation3D(new Vector3D(0.0, 0.0, 1.0), 0.0);
			PitchRT = new RotateTransform3D();
			PitchRT.Rotation = PitchRotation;
			transform3DGroup.Children.Add(PitchRT);
			RollRT = new RotateTransform3D();
			RollRT.Rotation = RollRotation;
			transform3DGroup.Children.Add(RollRT);
			HeadingRT = new RotateTransform3D();
			HeadingRT.Rotation = HeadingRotation;
			transform3DGroup.Children.Add(HeadingRT);
			base.Transform = transform3DGroup;
		}

		public void PrependTransform(Transform3D transform3D)
		{
			// Inserting at index 0 makes the extra transform act before the translation and
			// rotations, in the model's own coordinates; a null transform is ignored, and nothing
			// happens if Transform is no longer a group.
			if (transform3D == null)
			{
				 return;
			}
			(base.Transform as Transform3DGroup)?.Children.Insert(0, transform3D);
		}

		public virtual void UpdateModel(Point3D position3D, Angle heading, Angle pitch, Angle roll, Engineering3D offsets, Guid? hostId = default(Guid?))
		{
			// Offsets are in the vehicle's frame; rotating them by heading, pitch and roll before
			// adding them keeps an offset point fixed to the vehicle as it turns.
			Engineering3D rotatedOffsets = new Rotation3D(heading, pitch, roll).TranslateEngineering3D(offsets);
			Point3D worldPosition = new Point3D(position3D.X + rotatedOffsets.X.Projected2DValue, position3D.Y + rotatedOffsets.Y.Projected2DValue, position3D.Z + rotatedOffsets.Z.Projected2DValue);
			// The translation and all three rotation centers use this layer-local point.
			Point3D localPosition = ModelHelper.Transform(layer, worldPosition);
			Translation.OffsetX = localPosition.X;
			Translation.OffsetY = localPosition.Y;
			Translation.OffsetZ = localPosition.Z;
			HeadingRT.CenterX = localPosition.X;
			HeadingRT.CenterY = localPosition.Y;
			HeadingRT.CenterZ = localPosition.Z;
			PitchRT.CenterX = localPosition.X;
			PitchRT.CenterY = localPosition.Y;
			PitchRT.CenterZ = localPosition.Z;
			RollRT.CenterX = localPosition.X;
			RollRT.CenterY = localPosition.Y;
			RollRT.CenterZ = localPosition.Z;
			// Stored negated; GetHeading and the vector helpers negate it back.
			HeadingRotation.Angle = -heading.DecimalDegrees;
			// An invalid pitch or roll is drawn as level (zero) instead of keeping the previous
			// angle.
			if (pitch.IsValid)
			{
				PitchRotation.Angle = pitch.DecimalDegrees;
			}
			else
			{
				PitchRotation.Angle = 0.0;
			}
			if (roll.IsValid)
			{
				RollRotation.Angle = roll.DecimalDegrees;
			}
			else
			{
				RollRotation.Angle = 0.0;
			}
			// Movement is measured between raw positions, without offsets; it is null on the first
			// call, so the event fires only from the second update on.
			Vector3D? movement = LookAt.HasValue ? (position3D - LookAt.GetValueOrDefault()) : null;
			LookAt = position3D;
			ModelHelper.UpdateBillboard(this, string.Empty, new Vector3D(0.0, 0.0, 0.0));
			// Re-centers the map once per visit into the frustum: the first update inside it calls
			// LookAt and clears the flag, and leaving the frustum sets the flag again.
			if (IsInsideFrustum)
			{
				if (needsRefresh)
				{
					Map3D.LookAt(updateDist: false, animateTime: 0);
					needsRefresh = false;
				}
			}
			else if (!needsRefresh)
			{
				needsRefresh = true;
			}
			if (movement.HasValue)
			{
				if (!movement.Value.IsUndefined())
				{
					NotifyPositionChanged(movement.Value);
				}
			}
		}

        public virtual void UpdateModel(Projected2D projected2D, Length elevation, Angle heading, Angle Pitch, Angle Roll)
        {
            // Returns when either position or elevation is invalid; both are needed to place the
            // model.
            if (!(projected2D.IsValid & elevation.IsValid))
            {
                return;
            }
            // Uses easting, northing and elevation directly; unlike the other overload, this one
            // applies no offsets and does no frustum re-centering.
            Point3D worldPosition = new Point3D(projected2D.Easting.Projected2DValue, projected2D.Northing.Projected2DValue, elevation.ElevationValue);
            Point3D localPosition = ModelHelper.Transform(layer, worldPosition);
            Translation.OffsetX = localPosition.X;
            Translation.OffsetY = localPosition.Y;
            Translation.OffsetZ = localPosition.Z;
            HeadingRT.CenterX = localPosition.X;
            HeadingRT.CenterY = localPosition.Y;
            HeadingRT.CenterZ = localPosition.Z;
            PitchRT.CenterX = localPosition.X;
            PitchRT.CenterY = localPosition.Y;
            PitchRT.CenterZ = localPosition.Z;
            RollRT.CenterX = localPosition.X;
            RollRT.CenterY = localPosition.Y;
            RollRT.CenterZ = localPosition.Z;
            HeadingRotation.Angle = -heading.DecimalDegrees;
            if (Pitch.IsValid)
            {
                PitchRotation.Angle = Pitch.DecimalDegrees;
            }
            else
            {
                PitchRotation.Angle = 0.0;
            }
            if (Roll.IsValid)
            {
                RollRotation.Angle = Roll.DecimalDegrees;
            }
            else
            {
                RollRotation.Angle = 0.0;
            }
            // Movement and LookAt here use the world position from before the conversion to layer
            // coordinates.
            Vector3D? movement = (!LookAt.HasValue) ? null : worldPosition - LookAt.GetValueOrDefault();
            LookAt = worldPosition;
            Projected2D = projected2D;
            
            ModelHelper.UpdateBillboard(this, string.Empty, new Vector3D(0.0, 0.0, 0.0));
            if (movement.HasValue && !movement.Value.IsUndefined())
            {
                NotifyPositionChanged(movement.Value);
            }
        }

        public event EventHandler<ElleVo.Common.Events.EventArgs<Vector3D>> PositionUpdated;

		/// <summary>
		/// Exceptions from subscribers are swallowed, so a failing handler cannot interrupt
		/// UpdateModel; a throwing handler still stops any later handlers on the same event.
		/// </summary>
		private void NotifyPositionChanged(Vector3D vector)
		{
			try
			{
				PositionUpdated?.Invoke(this, vector);
			}
			catch
			{
			}
		}
	}
}
