// Stand-in for Infragistics: renders a paged report instance (PDF, XPS): the pages in order, each with its sections and items.
namespace Infragistics.Reports.Engine;

public class PagedReportVisitor : NonPagedReportVisitor
{
    public PagedReportVisitor(Instance.IRenderableElementRenderer document)
        : base(document)
    {
    }
}
