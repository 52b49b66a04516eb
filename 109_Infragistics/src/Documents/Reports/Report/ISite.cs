using Infragistics.Documents.Reports.Report.Grid;
using Infragistics.Documents.Reports.Graphics;

namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// A box whose content is placed at given positions, in points from its top left corner inside its borders
	/// and paddings.
	/// </summary>
	internal interface ISite
	{
		Width Width { get; set; }

		Height Height { get; set; }

		Borders Borders { get; set; }

		Paddings Paddings { get; set; }

		Background Background { get; set; }

		ISite AddSite();

		ISite AddSite(float left, float top);

		IGroup AddGroup(float left, float top);

		IImage AddImage(Image image, float left, float top);

		IRule AddRule(float left, float top);

		IGrid AddGrid(float left, float top);
	}
}
