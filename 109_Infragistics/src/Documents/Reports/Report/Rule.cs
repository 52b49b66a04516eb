using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report.Projection;

namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// A horizontal line across the space it is given, drawn through the middle of its height. Unless set, its
	/// height is the pen's width.
	/// </summary>
	internal class Rule : Box, IRule
	{
		public Rule(Report report, object parent) :
			base(report, parent)
		{
			Pen = new Pen(new Color(0, 0, 0), 1f);
		}

		public Pen Pen { get; set; }

		public override ElementType Type
		{
			get { return ElementType.Rule; }
		}

		protected override Area CreateArea(float left, float top, float width, float availableHeight, IGraphics graphics)
		{
			var area = new RuleArea { Pen = Pen, Left = left, Top = top, Width = width };
			area.Height = ResolveHeight(availableHeight, Pen != null ? Pen.Width : 0f);
			return area;
		}

		private sealed class RuleArea : Area
		{
			public Pen Pen;

			protected override void DrawContent(IGraphics graphics)
			{
				if (Pen != null)
				{
					Scene inner = Inner;
					float y = inner.Top + (inner.Height / 2);
					graphics.DrawLine(Pen, inner.Left, y, inner.Left + inner.Width, y);
				}
			}

			public override bool Empty
			{
				get { return Width <= 0; }
			}
		}
	}
}
