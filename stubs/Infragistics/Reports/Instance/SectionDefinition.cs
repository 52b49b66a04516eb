// Stand-in for Infragistics: the design-time settings of a report section that instance sections refer to.
namespace Infragistics.Reports.Instance;

public class SectionDefinition
{
    /// <summary>Whether the section grows with its content.</summary>
    public bool CanGrow { get; set; }
}
