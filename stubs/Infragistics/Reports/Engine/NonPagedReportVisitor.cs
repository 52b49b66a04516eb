// Stand-in for Infragistics: renders a report instance on a surface without pages (Excel): every item in document order.
using Infragistics.Reports.Instance;

namespace Infragistics.Reports.Engine;

/// <summary>Walks the report and has the document render each item: BeginRender on the way in, EndRender on the way out.</summary>
public class NonPagedReportVisitor
{
    private readonly IRenderableElementRenderer _document;

    public NonPagedReportVisitor(IRenderableElementRenderer document)
    {
        _document = document;
    }

    public virtual void Render(Report report)
    {
        Render((ReportItem)report);
    }

    protected void Render(ReportItem item)
    {
        if (item == null)
        {
            return;
        }

        var result = _document.BeginRender(item);
        if (result != RenderResult.RenderFailed)
        {
            foreach (var child in VisitedBase.Children(item))
            {
                Render(child);
            }
        }

        _document.EndRender(item);
    }
}
