// Stand-in for Infragistics: an element of a report instance that a rendering surface can render.
namespace Infragistics.Reports.Instance;

public interface IRenderableElement
{
}
