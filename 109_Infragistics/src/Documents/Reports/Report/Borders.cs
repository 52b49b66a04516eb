namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// The four sides of a border; a null side is not drawn.
	/// </summary>
	internal class Borders
	{
		public Borders()
		{
		}

		public Borders(Border all)
		{
			All = all;
		}

		public Border Left { get; set; }

		public Border Top { get; set; }

		public Border Right { get; set; }

		public Border Bottom { get; set; }

		/// <summary>
		/// Sets all four sides at once.
		/// </summary>
		public Border All
		{
			set
			{
				Left = value;
				Top = value;
				Right = value;
				Bottom = value;
			}
		}

		internal static float LeftWidth(Borders borders)
		{
			return borders != null && borders.Left != null ? borders.Left.Width : 0f;
		}

		internal static float TopWidth(Borders borders)
		{
			return borders != null && borders.Top != null ? borders.Top.Width : 0f;
		}

		internal static float RightWidth(Borders borders)
		{
			return borders != null && borders.Right != null ? borders.Right.Width : 0f;
		}

		internal static float BottomWidth(Borders borders)
		{
			return borders != null && borders.Bottom != null ? borders.Bottom.Width : 0f;
		}
	}
}
