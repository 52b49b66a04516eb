// Stand-in for Infragistics: a section of a report instance, with the design-time section it came from.

namespace Infragistics.Reports.Instance;

public class Section : SectionBase
{
    /// <summary>The height, in pixels, that the section may use.</summary>
    public double SafeHeight { get; set; }

    public SectionDefinition RelatedSection { get; set; } = new SectionDefinition();
}
