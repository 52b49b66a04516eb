// Stand-in for Infragistics: a fragment of a report instance (an item group laid out together).
namespace Infragistics.Reports.Instance;

public class Fragment : SectionBase
{
}
