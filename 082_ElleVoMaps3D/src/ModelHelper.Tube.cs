using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using ElleVo.Common.Units;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Models;
using HelixToolkit.Wpf;

namespace ElleVo.Maps3D
{
	public static partial class ModelHelper
	{
		/// <summary>
		/// A tube of the given diameter along a path of projected points (working units) on the
		/// layer's map. The tube's mesh is held relative to its first point, so the control is moved
		/// there in the map's local frame. Null without a map or with fewer than two points.
		/// </summary>
		public static TubeControl CreateTube(LayerControl layer, string name, Point3DCollection path, Length diameter, Material material)
		{
			if (layer?.Map3D == null || path == null || path.Count < 2)
			{
				return null;
			}

			var tube = new TubeControl(name, path, diameter.Projected2DValue, material, layer.Map3D);
			var local = Transform(layer, tube.Origin);
			tube.Transform = new TranslateTransform3D(local.X, local.Y, local.Z);
			return tube;
		}

		/// <summary>
		/// An upright text label: a flat rectangle one unit high, as wide as the text, painted with
		/// the text on both sides. Its bottom centre sits at origin + offset, turned by rotation
		/// degrees about the vertical (Z) axis, text reading along X before the turn. Null without text.
		/// </summary>
		public static ModelVisual3D CreateTextLabel3D(string text, Brush foreground, Point3D origin, Vector3D offset, double rotation)
		{
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}

			var textBlock = new TextBlock(new System.Windows.Documents.Run(text))
			{
				Foreground = foreground,
				FontFamily = new FontFamily("Arial"),
				FontSize = 13
			};
			var formatted = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
				new Typeface("Arial"), 13, foreground, 1.0);
			double height = 1.0;
			double width = formatted.Height > 0 ? height * formatted.WidthIncludingTrailingWhitespace / formatted.Height : height;

			// The quad in the XZ plane, bottom centre on the origin; texture (0,0) is the text's top left.
			var builder = new MeshBuilder(true, true);
			builder.Positions.Add(new Point3D(-width / 2, 0, 0));
			builder.Positions.Add(new Point3D(width / 2, 0, 0));
			builder.Positions.Add(new Point3D(width / 2, 0, height));
			builder.Positions.Add(new Point3D(-width / 2, 0, height));
			var normal = new Vector3D(0, -1, 0);
			for (int i = 0; i < 4; i++)
			{
				builder.Normals.Add(normal);
			}
			builder.TextureCoordinates.Add(new Point(0, 1));
			builder.TextureCoordinates.Add(new Point(1, 1));
			builder.TextureCoordinates.Add(new Point(1, 0));
			builder.TextureCoordinates.Add(new Point(0, 0));
			builder.TriangleIndices.Add(0);
			builder.TriangleIndices.Add(1);
			builder.TriangleIndices.Add(2);
			builder.TriangleIndices.Add(2);
			builder.TriangleIndices.Add(3);
			builder.TriangleIndices.Add(0);

			var material = new DiffuseMaterial(new VisualBrush(textBlock));
			var model = new GeometryModel3D(builder.ToMesh(), material) { BackMaterial = material };

			var transform = new Transform3DGroup();
			transform.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), rotation)));
			var position = origin + offset;
			transform.Children.Add(new TranslateTransform3D(position.X, position.Y, position.Z));

			return new ModelVisual3D { Content = model, Transform = transform };
		}
	}
}
