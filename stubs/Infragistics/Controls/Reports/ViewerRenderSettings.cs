// Stand-in for Infragistics: the base of the settings that tell the report viewer what to render.
using System;

namespace Infragistics.Controls.Reports;

public abstract class ViewerRenderSettings
{
    /// <summary>The report definition (.igr) to render.</summary>
    public Uri DefinitionUri { get; set; }
}
