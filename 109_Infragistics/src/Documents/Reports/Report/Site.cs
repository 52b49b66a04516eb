using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report.Grid;

namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// A box whose content is placed at given positions, in points from its top left corner inside its borders and
	/// paddings. Content added without a position flows from the top.
	/// </summary>
	internal class Site : Container, ISite
	{
		public Site(Report report, object parent) :
			base(report, parent)
		{
		}

		public override ElementType Type
		{
			get { return ElementType.Site; }
		}

		public ISite AddSite(float left, float top)
		{
			return AddAt(new Site(_report, this), left, top);
		}

		public IGroup AddGroup(float left, float top)
		{
			return AddAt(new Group(_report, this), left, top);
		}

		public IImage AddImage(Image image, float left, float top)
		{
			return AddAt(new ReportImage(_report, this, image), left, top);
		}

		public IRule AddRule(float left, float top)
		{
			return AddAt(new Rule(_report, this), left, top);
		}

		public IGrid AddGrid(float left, float top)
		{
			return AddAt(new Grid.Grid(_report, this), left, top);
		}
	}
}
