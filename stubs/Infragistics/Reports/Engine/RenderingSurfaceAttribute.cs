// Stand-in for Infragistics: the reporting engine's rendering surface export (MEF): a Document for the given platforms.
using System;
using System.ComponentModel.Composition;

namespace Infragistics.Reports.Engine;

/// <summary>Exports a <see cref="Document"/> that renders reports for the given platforms.</summary>
[MetadataAttribute]
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class RenderingSurfaceAttribute : ExportAttribute
{
    public RenderingSurfaceAttribute()
        : base(typeof(Document))
    {
    }

    public string[] Platform { get; set; }

    /// <summary>The visitor type that walks the report for this surface (paged or non paged).</summary>
    public Type ReportVisitor { get; set; }
}
