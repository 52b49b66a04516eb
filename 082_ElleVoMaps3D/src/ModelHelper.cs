using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Lib3D.Core;
using ElleVo.Maps3D.Lib3D.Models;
using ElleVo.Maps3D.Models;
using HelixToolkit.Wpf;

namespace ElleVo.Maps3D
{
	/// <summary>
	/// Builds the small pieces the 3D map's items are made of: labels, arrows and stand-in sphere
	/// models, and the move from projected coordinates into the map's local frame.
	/// </summary>
	public static partial class ModelHelper
	{
		private const int ThetaDiv = 18;

		/// <summary>
		/// A projected point (working units) in the map's local frame, which is centred on the
		/// project centre.
		/// </summary>
		public static Point3D Transform(LayerControl layer, Point3D point)
		{
			return layer.Map3D.ToMap3DLocal(point);
		}

		/// <summary>
		/// Adds a billboard label to the visual. With isThreeDimensional the label gets its own
		/// translation (set to translate), which UpdateBillboard can move later; without it only
		/// the text can change. A label on a map item is tagged with the item's id, so its layer can
		/// hide and give back the labels of its items.
		/// </summary>
		public static TaggedTextBillboardVisual3D CreateBillboard(ModelVisual3D visual, string text, Brush foreground, Point3D origin,
			bool isThreeDimensional = true, Vector3D? translate = null, string font = "Arial", double fontSize = 13)
		{
			if (visual == null)
			{
				return null;
			}

			var label = new TaggedTextBillboardVisual3D
			{
				FontFamily = new FontFamily(font),
				FontSize = fontSize,
				Foreground = foreground,
				// The heaviest weight WPF accepts.
				FontWeight = FontWeight.FromOpenTypeWeight(999),
				Text = text,
				Position = origin,
				DepthOffset = 0.010
			};

			if (visual is LodControlBase control)
			{
				label.Tag = control.Id;
				label.HostId = control.Id;
			}

			if (isThreeDimensional)
			{
				var group = new Transform3DGroup();
				label.Translation = new TranslateTransform3D();
				if (translate.HasValue)
				{
					label.Translation.OffsetX = translate.Value.X;
					label.Translation.OffsetY = translate.Value.Y;
					label.Translation.OffsetZ = translate.Value.Z;
				}

				group.Children.Add(label.Translation);
				label.Transform = group;
			}

			visual.Children.Add(label);
			return label;
		}

		/// <summary>
		/// Changes the text of the visual's label (an empty text keeps the old one) and, when the
		/// label has its own translation, moves it to translate. A visual without a label (or whose
		/// label is parked by a hidden layer) is left as it is.
		/// </summary>
		public static void UpdateBillboard(ModelVisual3D visual, string text, Vector3D translate)
		{
			var label = visual?.Children.OfType<TaggedTextBillboardVisual3D>().FirstOrDefault();
			if (label == null)
			{
				return;
			}

			if (!string.IsNullOrEmpty(text))
			{
				label.Text = text;
			}

			if (label.Translation == null)
			{
				return;
			}

			label.Translation.OffsetX = translate.X;
			label.Translation.OffsetY = translate.Y;
			label.Translation.OffsetZ = translate.Z;
		}

		/// <summary>
		/// An arrow arrowLength long whose tip is at position, pointing along direction (only its
		/// direction counts, not its length): a shaft of tubeDiameter and a cone head of
		/// arrowDiameter, three shaft diameters long. The placement sits on the model, so the
		/// visual's own Transform stays free for the caller.
		/// </summary>
		public static ModelVisual3D CreateArrow(Point3D position, Vector3D direction, Color color, double arrowLength, double arrowDiameter, double tubeDiameter)
		{
			var headLength = Math.Min(3 * tubeDiameter, arrowLength);
			var builder = new MeshBuilder(true, false);
			// Built along +X with the tip at the origin.
			var axis = new Vector3D(1, 0, 0);
			builder.AddCone(new Point3D(-arrowLength, 0, 0), axis, tubeDiameter / 2, tubeDiameter / 2, arrowLength - headLength, true, false, ThetaDiv);
			builder.AddCone(new Point3D(-headLength, 0, 0), axis, arrowDiameter / 2, 0, headLength, true, false, ThetaDiv);

			var material = new DiffuseMaterial(new SolidColorBrush(color));
			var model = new GeometryModel3D(builder.ToMesh(), material) { BackMaterial = material };
			var arrow = new ModelVisual3D { Content = model };
			UpdateArrow(arrow, position, direction);
			return arrow;
		}

		/// <summary>
		/// Moves an arrow made by CreateArrow so its tip is at position, pointing along direction.
		/// A zero or undefined direction keeps the old one.
		/// </summary>
		public static void UpdateArrow(ModelVisual3D arrow, Point3D position, Vector3D direction)
		{
			if (!(arrow?.Content is GeometryModel3D model))
			{
				return;
			}

			var matrix = Matrix3D.Identity;
			if (direction.LengthSquared > 0 && !direction.IsUndefined())
			{
				var axis = new Vector3D(1, 0, 0);
				var angle = Vector3D.AngleBetween(axis, direction);
				var rotationAxis = Vector3D.CrossProduct(axis, direction);
				if (rotationAxis.LengthSquared > 1e-20)
				{
					matrix.Rotate(new Quaternion(rotationAxis, angle));
				}
				else if (angle > 90)
				{
					// Pointing the opposite way: half a turn about any perpendicular axis.
					matrix.Rotate(new Quaternion(new Vector3D(0, 0, 1), 180));
				}
			}
			else if (model.Transform is MatrixTransform3D old)
			{
				matrix = old.Value;
				matrix.OffsetX = 0;
				matrix.OffsetY = 0;
				matrix.OffsetZ = 0;
			}

			matrix.Translate(new Vector3D(position.X, position.Y, position.Z));
			model.Transform = new MatrixTransform3D(matrix);
		}

		/// <summary>
		/// A plain sphere of the given diameter and colour, centred on the origin, as a model with
		/// its levels of detail.
		/// </summary>
		public static ModelLevels CreateSphereModel(Length diameter, Color color)
		{
			var builder = new MeshBuilder(true, false);
			builder.AddSphere(new Point3D(), diameter.Projected2DValue / 2, 20, 10);

			var material = new DiffuseMaterial(new SolidColorBrush(color));
			var mesh = new Mesh(builder.Positions.Clone(), builder.TriangleIndices.Clone(), builder.Normals.Clone(), material);
			return new ModelLevels(new Model(new ReadOnlyCollection<Mesh>(new List<Mesh> { mesh })));
		}

		/// <summary>
		/// A bright colour picked at random.
		/// </summary>
		public static Color GetRandomColor()
		{
			return RandomColor.GetColor(ColorScheme.Random, Luminosity.Bright);
		}
	}
}
