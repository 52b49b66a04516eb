// Stand-in for Infragistics: a rendering surface that renders the elements of a report instance.
namespace Infragistics.Reports.Instance;

public interface IRenderableElementRenderer
{
    RenderResult BeginRender(IRenderableElement element);

    RenderResult EndRender(IRenderableElement element);
}
