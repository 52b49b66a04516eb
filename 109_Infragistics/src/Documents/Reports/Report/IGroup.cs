using Infragistics.Documents.Reports.Report.Text;

namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// A box whose content is stacked from the top down.
	/// </summary>
	internal interface IGroup
	{
		ContentAlignment Alignment { get; set; }

		Width Width { get; set; }

		Height Height { get; set; }

		Borders Borders { get; set; }

		Paddings Paddings { get; set; }

		Background Background { get; set; }

		IText AddText();

		IRule AddRule();
	}
}
