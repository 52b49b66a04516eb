using Infragistics.Documents.Reports.Graphics;

namespace Infragistics.Documents.Reports.Report.Projection
{
	/// <summary>
	/// A laid-out box on a page: position and size in points (border box, margins outside it), borders, paddings and
	/// background. An empty area takes no room and draws nothing.
	/// </summary>
	internal class Area
	{
		public float Left { get; set; }

		public float Top { get; set; }

		public float Width { get; set; }

		public float Height { get; set; }

		public Borders Borders { get; set; }

		public Margins Margins { get; set; }

		public Paddings Paddings { get; set; }

		public Background Background { get; set; }

		public Composition Parent { get; set; }

		/// <summary>
		/// Placed at a position of its own, so it is not moved when the flow of its composition is aligned.
		/// </summary>
		public bool Floating { get; set; }

		/// <summary>
		/// An area with no width or no height takes no room and draws nothing.
		/// </summary>
		public virtual bool Empty
		{
			get { return Width <= 0 || Height <= 0; }
		}

		/// <summary>
		/// The content rectangle: the area less its borders and paddings.
		/// </summary>
		internal Scene Inner
		{
			get
			{
				float left = Borders.LeftWidth(Borders) + (Paddings != null ? Paddings.Left : 0f);
				float top = Borders.TopWidth(Borders) + (Paddings != null ? Paddings.Top : 0f);
				float right = Borders.RightWidth(Borders) + (Paddings != null ? Paddings.Right : 0f);
				float bottom = Borders.BottomWidth(Borders) + (Paddings != null ? Paddings.Bottom : 0f);
				return new Scene
				{
					Left = Left + left,
					Top = Top + top,
					Width = System.Math.Max(0f, Width - left - right),
					Height = System.Math.Max(0f, Height - top - bottom),
				};
			}
		}

		/// <summary>
		/// The room borders and paddings take across and down.
		/// </summary>
		internal float ExtraWidth
		{
			get { return Width - Inner.Width; }
		}

		/// <summary>
		/// Fits the scene to the area again after its size changed. A plain area has no scene.
		/// </summary>
		public virtual void ResetScene()
		{
		}

		/// <summary>
		/// Moves the area, and anything in it, by the given distances.
		/// </summary>
		public virtual void Offset(float dx, float dy)
		{
			Left += dx;
			Top += dy;
		}

		/// <summary>
		/// Draws the background, then the content, then the borders over them.
		/// </summary>
		public void Draw(IGraphics graphics)
		{
			if (Empty)
			{
				return;
			}

			if (Background != null && Background.Brush != null && Width > 0 && Height > 0)
			{
				graphics.FillRectangle(Background.Brush, Left, Top, Width, Height);
			}

			DrawContent(graphics);

			if (Borders != null)
			{
				// Each side is drawn inside the area, centred on the middle of its own width.
				float right = Left + Width;
				float bottom = Top + Height;
				if (Borders.Top != null && Borders.Top.Pen != null)
				{
					float y = Top + (Borders.Top.Width / 2);
					graphics.DrawLine(Borders.Top.Pen, Left, y, right, y);
				}

				if (Borders.Bottom != null && Borders.Bottom.Pen != null)
				{
					float y = bottom - (Borders.Bottom.Width / 2);
					graphics.DrawLine(Borders.Bottom.Pen, Left, y, right, y);
				}

				if (Borders.Left != null && Borders.Left.Pen != null)
				{
					float x = Left + (Borders.Left.Width / 2);
					graphics.DrawLine(Borders.Left.Pen, x, Top, x, bottom);
				}

				if (Borders.Right != null && Borders.Right.Pen != null)
				{
					float x = right - (Borders.Right.Width / 2);
					graphics.DrawLine(Borders.Right.Pen, x, Top, x, bottom);
				}
			}
		}

		protected virtual void DrawContent(IGraphics graphics)
		{
		}
	}
}
