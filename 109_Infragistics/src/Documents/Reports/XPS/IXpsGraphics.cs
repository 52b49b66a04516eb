namespace Infragistics.Documents.Reports.XPS
{
    using Infragistics.Documents.Reports;

	/// <summary>
	/// Graphics interface for an XPS page, extended with the page it draws on.
	/// </summary>
	internal interface IXpsGraphics : Graphics.IGraphics
	{
        IXpsPage Page { get; }
    }
}
