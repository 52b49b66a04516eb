// Stand-in for Infragistics: visits the items of a report instance; each Visit method does nothing unless overridden.

namespace Infragistics.Reports.Instance;

/// <summary>
/// A visitor of report instance items, driven by <see cref="VisitedBase"/>. The overloads for the kinds of section
/// fall back to the <see cref="SectionBase"/> overload, so a visitor may handle all sections in one place.
/// </summary>
public abstract class ReportItemVisitorBase
{
    /// <summary>Starts the visit.</summary>
    public virtual void VisitEnter()
    {
    }

    public virtual void VisitEnter(Report report)
    {
    }

    public virtual void VisitLeave(Report report)
    {
    }

    public virtual void VisitEnter(SectionBase section)
    {
    }

    public virtual void VisitLeave(SectionBase section)
    {
    }

    public virtual void VisitEnter(Section section)
    {
        VisitEnter((SectionBase)section);
    }

    public virtual void VisitLeave(Section section)
    {
        VisitLeave((SectionBase)section);
    }

    public virtual void VisitEnter(Page page)
    {
        VisitEnter((SectionBase)page);
    }

    public virtual void VisitLeave(Page page)
    {
        VisitLeave((SectionBase)page);
    }

    public virtual void VisitEnter(Fragment fragment)
    {
        VisitEnter((SectionBase)fragment);
    }

    public virtual void VisitLeave(Fragment fragment)
    {
        VisitLeave((SectionBase)fragment);
    }

    public virtual void VisitEnter(Table table)
    {
    }

    public virtual void VisitLeave(Table table)
    {
    }

    public virtual void VisitEnter(TableRecord tableRecord)
    {
    }

    public virtual void VisitLeave(TableRecord tableRecord)
    {
    }

    public virtual void VisitEnter(TableRecordField tableRecordField)
    {
    }

    public virtual void VisitLeave(TableRecordField tableRecordField)
    {
    }

    public virtual void VisitEnter(Label label)
    {
    }

    public virtual void VisitLeave(Label label)
    {
    }

    public virtual void VisitEnter(Image image)
    {
    }

    public virtual void VisitLeave(Image image)
    {
    }

    public virtual void VisitEnter(Chart chart)
    {
    }

    public virtual void VisitLeave(Chart chart)
    {
    }

    public virtual void VisitEnter(HorizontalLine line)
    {
    }

    public virtual void VisitLeave(HorizontalLine line)
    {
    }

    /// <summary>Items of other kinds.</summary>
    public virtual void VisitEnter(ReportItem item)
    {
    }

    public virtual void VisitLeave(ReportItem item)
    {
    }
}
