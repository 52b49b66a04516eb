// Stand-in for Infragistics: a page of a paged report instance.
namespace Infragistics.Reports.Instance;

public class Page : SectionBase
{
    public PageSettings PageSettings { get; set; } = new PageSettings();
}
