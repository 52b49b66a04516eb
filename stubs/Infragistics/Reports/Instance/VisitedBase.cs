// Stand-in for Infragistics: walks a report instance item tree depth first, calling a visitor's Enter and Leave for each item.

namespace Infragistics.Reports.Instance;

public class VisitedBase
{
    private readonly ReportItemVisitorBase _visitor;

    public VisitedBase(ReportItemVisitorBase visitor)
    {
        _visitor = visitor;
    }

    /// <summary>Visits the item and then its children: a report's sections, a section's items, a table's records, a record's fields and a field's item.</summary>
    public void Accept(ReportItem item)
    {
        if (item == null)
        {
            return;
        }

        Enter(item);
        foreach (var child in Children(item))
        {
            Accept(child);
        }

        Leave(item);
    }

    internal static System.Collections.Generic.IEnumerable<ReportItem> Children(ReportItem item)
    {
        switch (item)
        {
            case Report report:
                foreach (var section in report.Sections)
                {
                    yield return section;
                }

                break;
            case SectionBase section:
                foreach (var child in section.Items)
                {
                    yield return child;
                }

                break;
            case Table table:
                foreach (var record in table.Records)
                {
                    yield return record;
                }

                break;
            case TableRecord record:
                foreach (var field in record.Fields)
                {
                    yield return field;
                }

                break;
            case TableRecordField field:
                if (field.Item != null)
                {
                    yield return field.Item;
                }

                break;
        }
    }

    private void Enter(ReportItem item)
    {
        switch (item)
        {
            case Report x: _visitor.VisitEnter(x); break;
            case Section x: _visitor.VisitEnter(x); break;
            case Page x: _visitor.VisitEnter(x); break;
            case Fragment x: _visitor.VisitEnter(x); break;
            case SectionBase x: _visitor.VisitEnter(x); break;
            case Table x: _visitor.VisitEnter(x); break;
            case TableRecord x: _visitor.VisitEnter(x); break;
            case TableRecordField x: _visitor.VisitEnter(x); break;
            case Label x: _visitor.VisitEnter(x); break;
            case Image x: _visitor.VisitEnter(x); break;
            case Chart x: _visitor.VisitEnter(x); break;
            case HorizontalLine x: _visitor.VisitEnter(x); break;
            default: _visitor.VisitEnter(item); break;
        }
    }

    private void Leave(ReportItem item)
    {
        switch (item)
        {
            case Report x: _visitor.VisitLeave(x); break;
            case Section x: _visitor.VisitLeave(x); break;
            case Page x: _visitor.VisitLeave(x); break;
            case Fragment x: _visitor.VisitLeave(x); break;
            case SectionBase x: _visitor.VisitLeave(x); break;
            case Table x: _visitor.VisitLeave(x); break;
            case TableRecord x: _visitor.VisitLeave(x); break;
            case TableRecordField x: _visitor.VisitLeave(x); break;
            case Label x: _visitor.VisitLeave(x); break;
            case Image x: _visitor.VisitLeave(x); break;
            case Chart x: _visitor.VisitLeave(x); break;
            case HorizontalLine x: _visitor.VisitLeave(x); break;
            default: _visitor.VisitLeave(item); break;
        }
    }
}
