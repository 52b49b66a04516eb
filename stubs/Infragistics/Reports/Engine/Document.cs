// Stand-in for Infragistics: the base of a rendering surface (PDF, XPS, Excel): renders a report instance item by item.
using System;
using System.Collections.Generic;
using System.IO;
using Infragistics.Reports.Controls;
using Infragistics.Reports.Instance;
using Infragistics.Reports.Logging;

namespace Infragistics.Reports.Engine;

/// <summary>
/// A rendering surface. The engine initializes it, walks the report instance calling <see cref="BeginRender"/> and
/// <see cref="EndRender"/> for each item (each goes to the item type's <see cref="IReportItemRenderer"/>), then
/// calls <see cref="Export"/>.
/// </summary>
public abstract class Document : IRenderableElementRenderer
{
    private IReportItemRendererFactory _itemRendererFactory;
    private IReportExporterEventsNotifier _exporterEventsNotifier;

    public ILogger Log { get; set; }

    /// <summary>Export options by name, e.g. "IncludePrintingScript" = "true".</summary>
    public IDictionary<string, string> ExportPreferences { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    public IEnumerable<EmbeddedFont> EmbeddedFonts { get; private set; } = new EmbeddedFont[0];

    public string PlatformName { get; private set; }

    public virtual void Initialize(IBitmapRenderingService bitmapRenderingService, string platform, IReportItemRendererFactory itemRendererFactory, Report report, IEnumerable<EmbeddedFont> embeddedFonts, IReportExporterEventsNotifier exporterEventsNotifier)
    {
        PlatformName = platform;
        _itemRendererFactory = itemRendererFactory;
        _exporterEventsNotifier = exporterEventsNotifier;
        EmbeddedFonts = embeddedFonts ?? new EmbeddedFont[0];
    }

    public abstract void Export(Stream targetStream);

    public virtual RenderResult BeginRender(IRenderableElement element)
    {
        var renderer = GetRenderer(element);
        if (renderer == null)
        {
            return RenderResult.DoNotRender;
        }

        var result = renderer.BeginRender(this, element);
        var item = element as ReportItem;
        if (item != null && result != null && result.Rendered != null)
        {
            AddToRenderedItems(item, result.Rendered);
            PlaceRenderedElement(item, result.Rendered);
        }

        if (item != null)
        {
            _exporterEventsNotifier?.ItemRendered(item);
        }

        return result ?? RenderResult.DoNotRender;
    }

    public virtual RenderResult EndRender(IRenderableElement element)
    {
        var renderer = GetRenderer(element);
        return renderer == null ? RenderResult.DoNotRender : (renderer.EndRender(this, element) ?? RenderResult.DoNotRender);
    }

    internal abstract void PlaceRenderedElement(ReportItem item, object element);

    internal abstract void AddToRenderedItems(ReportItem item, object rendered);

    private IReportItemRenderer GetRenderer(IRenderableElement element)
    {
        if (_itemRendererFactory == null || element == null)
        {
            return null;
        }

        return _itemRendererFactory.GetRenderer(element.GetType(), PlatformName);
    }
}
