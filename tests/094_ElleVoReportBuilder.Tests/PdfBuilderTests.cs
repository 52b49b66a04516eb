/*
 * Builds a one-page report with two section titles around a table, writes it to a temporary PDF
 * and reopens it with PdfSharp to check its title and page count. WpfFact marks the test as
 * skipped instead of running it where the Mono runtime is detected.
 */
using System;
using System.IO;
using PdfSharp.Pdf.IO;
using Xunit;

namespace ElleVo.ReportBuilder.Tests
{
    /// <summary>
    /// The report definitions carry WPF colours (PresentationCore), which Mono lacks: there the
    /// test is skipped; it runs on .NET Framework.
    /// </summary>
    public sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            // The Mono.Runtime type resolves only under Mono; setting Skip makes xUnit report the
            // test as skipped.
            if (Type.GetType("Mono.Runtime") != null)
            {
                Skip = "needs WPF (PresentationCore), which Mono lacks";
            }
        }
    }

    public class PdfBuilderTests
    {
        [WpfFact]
        public void ReportWithTwoSectionsAndATableIsWrittenAsPdf()
        {
            var report = new ReportDefinition
            {
                Title = "Calibration Report",
                PageDefinitions = new[]
                {
                    new PageDefinition
                    {
                        // The table has two columns of width 50, a header row and one data row.
                        ReportItems = new ReportItem[]
                        {
                            new SectionTitle { Title = "Offsets" },
                            new BasicTableDefinition
                            {
                                Title = "Offsets Table",
                                ColumnDefinitions = new[] { 50, 50 },
                                Header = new[] { "Name", "Value" },
                                RowData = new RowDefinition[] { new[] { "Easting", "123456.78" } },
                            },
                            new SectionTitle { Title = "Results" },
                        },
                    },
                },
            };
            // A GUID file name keeps test runs from writing to the same file.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            try
            {
                new PdfBuilder().CreateReport(new PdfBuilderOptions(), report, file);

                // Import mode is enough to read the document info and pages.
                using (var document = PdfReader.Open(file, PdfDocumentOpenMode.Import))
                {
                    Assert.Equal("Calibration Report", document.Info.Title);
                    // Only at least one page is required, not an exact count.
                    Assert.True(document.PageCount >= 1);
                }
            }
            finally
            {
                // Runs even when an assertion fails, so no PDF is left in the temp folder.
                File.Delete(file);
            }
        }
    }
}
