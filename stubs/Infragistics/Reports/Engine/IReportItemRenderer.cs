// Stand-in for Infragistics: renders one kind of report item on one rendering surface.
using Infragistics.Reports.Instance;

namespace Infragistics.Reports.Engine;

public interface IReportItemRenderer
{
    RenderResult BeginRender(IRenderableElementRenderer document, IRenderableElement element);

    RenderResult EndRender(IRenderableElementRenderer document, IRenderableElement element);
}
