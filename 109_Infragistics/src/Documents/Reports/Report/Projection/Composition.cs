using System;
using System.Collections.Generic;
using Infragistics.Documents.Reports.Graphics;

namespace Infragistics.Documents.Reports.Report.Projection
{
	/// <summary>
	/// An area that holds other areas. Content is laid out in the scene, from its top down: ActiveHeight is the
	/// height used so far and ResidualHeight what is left.
	/// </summary>
	internal class Composition : Area
	{
		private readonly Stack<Scene> _saved = new Stack<Scene>();

		public Composition()
		{
			Content = new List<Area>();
			Scene = new Scene();
		}

		public List<Area> Content { get; }

		public Scene Scene { get; private set; }

		public float ActiveHeight { get; set; }

		public float ResidualHeight
		{
			get { return Scene.Height - ActiveHeight; }
		}

		public void SaveScene()
		{
			_saved.Push(Scene.Clone());
		}

		public void RestoreScene()
		{
			Scene = _saved.Pop();
		}

		public override void ResetScene()
		{
			Scene = Inner;
		}

		public override void Offset(float dx, float dy)
		{
			base.Offset(dx, dy);
			Scene.Left += dx;
			Scene.Top += dy;
			foreach (Area area in Content)
			{
				area.Offset(dx, dy);
			}
		}

		protected override void DrawContent(IGraphics graphics)
		{
			foreach (Area area in Content)
			{
				area.Draw(graphics);
			}
		}

		/// <summary>
		/// Aligns the flowing content across the scene: in a vertical layout each area on its own, in a horizontal
		/// layout the row as a whole. Aligning again gives the same result.
		/// </summary>
		public static void AlignHorizontal(Composition composition, ContentAlignment alignment, Layout layout)
		{
			if (alignment == null)
			{
				return;
			}

			float factor = Factor(alignment.Horizontal);
			Scene scene = composition.Scene;
			if (layout == Layout.Vertical)
			{
				foreach (Area area in composition.Content)
				{
					if (area.Floating)
					{
						continue;
					}

					float left = area.Margins != null ? area.Margins.Left : 0f;
					float right = area.Margins != null ? area.Margins.Right : 0f;
					float target = scene.Left + left + (Math.Max(0f, scene.Width - area.Width - left - right) * factor);
					area.Offset(target - area.Left, 0f);
				}
			}
			else
			{
				float min, max;
				if (Extent(composition, true, out min, out max))
				{
					float target = scene.Left + (Math.Max(0f, scene.Width - (max - min)) * factor);
					OffsetFlow(composition, target - min, 0f);
				}
			}
		}

		/// <summary>
		/// Aligns the flowing content down the scene: in a vertical layout the stack as a whole, in a horizontal
		/// layout each area on its own. Aligning again gives the same result.
		/// </summary>
		public static void AlignVertical(Composition composition, ContentAlignment alignment, Layout layout)
		{
			if (alignment == null)
			{
				return;
			}

			float factor = Factor(alignment.Vertical);
			Scene scene = composition.Scene;
			if (layout == Layout.Vertical)
			{
				float min, max;
				if (Extent(composition, false, out min, out max))
				{
					float firstMargin = 0f;
					float lastMargin = 0f;
					foreach (Area area in composition.Content)
					{
						if (!area.Floating && area.Margins != null)
						{
							if (area.Top <= min)
							{
								firstMargin = area.Margins.Top;
							}

							if (area.Top + area.Height >= max)
							{
								lastMargin = area.Margins.Bottom;
							}
						}
					}

					float used = (max - min) + firstMargin + lastMargin;
					float target = scene.Top + firstMargin + (Math.Max(0f, scene.Height - used) * factor);
					OffsetFlow(composition, 0f, target - min);
				}
			}
			else
			{
				foreach (Area area in composition.Content)
				{
					if (!area.Floating)
					{
						float target = scene.Top + (Math.Max(0f, scene.Height - area.Height) * factor);
						area.Offset(0f, target - area.Top);
					}
				}
			}
		}

		private static float Factor(Alignment alignment)
		{
			switch (alignment)
			{
				case Alignment.Center:
				case Alignment.Middle:
					return 0.5f;
				case Alignment.Right:
				case Alignment.Bottom:
					return 1f;
				default:
					return 0f;
			}
		}

		private static bool Extent(Composition composition, bool across, out float min, out float max)
		{
			min = float.MaxValue;
			max = float.MinValue;
			foreach (Area area in composition.Content)
			{
				if (area.Floating || area.Empty)
				{
					continue;
				}

				float start = across ? area.Left : area.Top;
				float end = start + (across ? area.Width : area.Height);
				min = Math.Min(min, start);
				max = Math.Max(max, end);
			}

			return min <= max;
		}

		private static void OffsetFlow(Composition composition, float dx, float dy)
		{
			foreach (Area area in composition.Content)
			{
				if (!area.Floating)
				{
					area.Offset(dx, dy);
				}
			}
		}
	}
}
