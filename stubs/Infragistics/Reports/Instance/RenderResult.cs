// Stand-in for Infragistics: outcome of rendering one element: a rendered object, or a status.
namespace Infragistics.Reports.Instance;

/// <summary>
/// The result of rendering an element. <see cref="Rendered"/> holds what the surface produced for it;
/// the statuses tell the engine whether to go on into the element's children.
/// </summary>
public sealed class RenderResult
{
    public static readonly RenderResult DoNotRender = new RenderResult(RenderStatus.DoNotRender);

    public static readonly RenderResult RenderFailed = new RenderResult(RenderStatus.Failed);

    public RenderResult(object rendered)
    {
        Rendered = rendered;
        Status = RenderStatus.Rendered;
    }

    private RenderResult(RenderStatus status)
    {
        Status = status;
    }

    public object Rendered { get; }

    public RenderStatus Status { get; }
}

public enum RenderStatus
{
    Rendered,
    RenderChildren,
    DoNotRender,
    Failed,
}
