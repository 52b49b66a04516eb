using System;
using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report.Projection;
using Infragistics.Documents.Reports.Report.Segment;

namespace Infragistics.Documents.Reports.Report.Section
{
	/// <summary>
	/// A section of a report: one page of the given size, its content stacked from the top inside the page margins
	/// (or placed, for sites added at a position). Content that does not fit is not carried to another page.
	/// </summary>
	internal class Section : Container, ISection
	{
		#region Members.

		private PageSize _pageSize = PageSize.Letter;
		private Margins _pageMargins;
		private ContentAlignment _pageAlignment;

		#endregion //Members.


		#region Constructors.

		public Section(Report report) :
			base(report, report)
		{
		}

		#endregion //Constructors.


		#region Properties.

		public bool Flip { get; set; }

		public PageSize PageSize
		{
			get { return _pageSize; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}

				_pageSize = value;
			}
		}

		public PageOrientation PageOrientation { get; set; }

		public ContentAlignment PageAlignment
		{
			get { return _pageAlignment ?? (_pageAlignment = new ContentAlignment()); }
			set { _pageAlignment = value; }
		}

		public Borders PageBorders { get; set; }

		/// <summary>
		/// None unless set, so content is placed from the page's edges.
		/// </summary>
		public Margins PageMargins
		{
			get { return _pageMargins ?? (_pageMargins = new Margins()); }
			set { _pageMargins = value; }
		}

		public Paddings PagePaddings { get; set; }

		public Background PageBackground { get; set; }

		public PageNumbering PageNumbering { get; set; }

		public SectionLineNumbering LineNumbering { get; set; }

		/// <summary>
		/// Parent component.
		/// </summary>
		public new Report Parent
		{
			get { return _report; }
		}

		public override ElementType Type
		{
			get { return ElementType.Section; }
		}

		/// <summary>
		/// The page's width and height in points: the page size, turned to landscape when the orientation asks for it.
		/// </summary>
		internal float PageWidth
		{
			get { return PageOrientation == PageOrientation.Landscape ? Math.Max(_pageSize.Width, _pageSize.Height) : _pageSize.Width; }
		}

		internal float PageHeight
		{
			get { return PageOrientation == PageOrientation.Landscape ? Math.Min(_pageSize.Width, _pageSize.Height) : _pageSize.Height; }
		}

		#endregion //Properties.


		#region Methods.

		public ISectionHeader AddHeader()
		{
			throw Unsupported("section header");
		}

		public ISectionFooter AddFooter()
		{
			throw Unsupported("section footer");
		}

		public IStationery AddStationery()
		{
			throw Unsupported("stationery");
		}

		public IDecoration AddDecoration()
		{
			throw Unsupported("decoration");
		}

		public ISectionPage AddPage()
		{
			throw Unsupported("section page");
		}

		public ISectionPage AddPage(PageSize size)
		{
			throw Unsupported("section page");
		}

		public ISectionPage AddPage(float width, float height)
		{
			throw Unsupported("section page");
		}

		public ISegment AddSegment()
		{
			throw Unsupported("segment");
		}

		/// <summary>
		/// Lays the section's content out on its page.
		/// </summary>
		internal Composition LayoutPage(IGraphics graphics)
		{
			Margins margins = PageMargins;
			var page = new Composition
			{
				Left = margins.Left,
				Top = margins.Top,
				Width = Math.Max(0f, PageWidth - margins.Left - margins.Right),
				Height = Math.Max(0f, PageHeight - margins.Top - margins.Bottom),
				Borders = PageBorders,
				Paddings = PagePaddings,
				Background = PageBackground,
			};
			page.ResetScene();

			Reset();
			MeasureContent(page, graphics);
			Composition.AlignHorizontal(page, PageAlignment, Layout.Vertical);
			Composition.AlignVertical(page, PageAlignment, Layout.Vertical);
			return page;
		}

		#endregion //Methods.
	}
}
