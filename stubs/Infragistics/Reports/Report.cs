// Stand-in for Infragistics: a report instance: its pages or sections and the resources it embeds.
using System.Collections.Generic;
using Infragistics.Reports.Engine;
using Infragistics.Reports.Instance;

namespace Infragistics.Reports;

public class Report : ReportItem
{
    public IList<SectionBase> Sections { get; } = new List<SectionBase>();

    public IEnumerable<EmbeddedImage> EmbeddedImages { get; set; } = new List<EmbeddedImage>();

    public PageSettings PageSettings { get; set; } = new PageSettings();

    public DesignTimeSettings DesignTimeSettings { get; set; } = new DesignTimeSettings();
}
