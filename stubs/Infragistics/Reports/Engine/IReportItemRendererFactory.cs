// Stand-in for Infragistics: finds the renderer of a report item type for a platform.
using System;

namespace Infragistics.Reports.Engine;

public interface IReportItemRendererFactory
{
    /// <summary>Gets the renderer for the item type on the platform, or null when there is none.</summary>
    IReportItemRenderer GetRenderer(Type reportItemType, string platform);
}
