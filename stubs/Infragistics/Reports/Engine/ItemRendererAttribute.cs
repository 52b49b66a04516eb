// Stand-in for Infragistics: the reporting engine's renderer export (MEF), matched by report item type and platform.
using System;
using System.ComponentModel.Composition;

namespace Infragistics.Reports.Engine;

/// <summary>Exports an <see cref="IReportItemRenderer"/> for one report item type on the given platforms.</summary>
[MetadataAttribute]
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class ItemRendererAttribute : ExportAttribute
{
    public ItemRendererAttribute()
        : base(typeof(IReportItemRenderer))
    {
    }

    public Type ReportItemType { get; set; }

    public string[] Platform { get; set; }
}
