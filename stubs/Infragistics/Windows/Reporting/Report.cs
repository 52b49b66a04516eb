// Stand-in for Infragistics: a report of sections showing visuals, printed with WPF's print dialog.
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Infragistics.Windows.Reporting;

public enum HorizontalPaginationMode
{
    Mosaic,
}

public class ReportSettings
{
    public HorizontalPaginationMode HorizontalPaginationMode { get; set; }
}

public abstract class ReportSection
{
    internal abstract System.Windows.Media.Visual Visual { get; }
}

public class ReportSectionCollection : Collection<ReportSection>
{
}

public class Report
{
    public ReportSettings ReportSettings { get; } = new ReportSettings();

    public ReportSectionCollection Sections { get; } = new ReportSectionCollection();

    /// <summary>
    /// Prints each section's visual on a page of its own. Without the dialog the default printer is used.
    /// The progress window of the real library is not shown.
    /// </summary>
    public void Print(bool showPrintDialog, bool showPrintProgress)
    {
        var dialog = new PrintDialog();
        if (showPrintDialog && dialog.ShowDialog() != true)
        {
            return;
        }

        foreach (var section in Sections)
        {
            if (section.Visual != null)
            {
                dialog.PrintVisual(section.Visual, "Report");
            }
        }
    }
}
