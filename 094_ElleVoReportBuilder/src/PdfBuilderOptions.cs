/*
 * Holds the page, margin, resolution, author and font settings for building a PDF, each with a
 * default set in its initializer. Two static iterator properties list the paper sizes, with
 * display names, and the DPI values on offer.
 */
using System.Collections.Generic;
using System.Windows;

namespace ElleVo.ReportBuilder
{
    public class PdfBuilderOptions
    {
        public PdfBuilderOptions() { }
        public PaperSize PaperSize { get; set; } = PaperSize.Letter;
        /// <summary>
        /// new Thickness(36) gives all four sides the same value of 36.
        /// </summary>
        public Thickness Margin { get; set; } = new Thickness(36);
        /// <summary>
        /// The default of 300 is one of the values that DpiOptions yields.
        /// </summary>
        public double Dpi { get; set; } = 300;
        public string Author { get; set; } = "NavView";
        public string FontFamilyBody { get; set; } = "Helvetica";
        public int FontSizeBody { get; set; } = 8;
        public int FontSizeSectionTitle { get; set; } = 10;
        /// <summary>
        /// Pairs each of five PaperSize values with its display name, in a fixed order; each
        /// enumeration builds new tuples.
        /// </summary>
        public static IEnumerable<System.Tuple<PaperSize, string>> PaperSizeOptions
        {
            get
            {
                yield return System.Tuple.Create<PaperSize, string>(PaperSize.Letter, "Letter");
                yield return System.Tuple.Create<PaperSize, string>(PaperSize.Legal, "Legal");
                yield return System.Tuple.Create<PaperSize, string>(PaperSize.A3, "A3");
                yield return System.Tuple.Create<PaperSize, string>(PaperSize.A4, "A4");
                yield return System.Tuple.Create<PaperSize, string>(PaperSize.A5, "A5");
            }
        }
        /// <summary>
        /// Six resolutions in ascending order from 96 to 600; nothing here limits Dpi to these
        /// values.
        /// </summary>
        public static IEnumerable<int> DpiOptions
        {
            get
            {
                yield return 96;
                yield return 120;
                yield return 150;
                yield return 200;
                yield return 300;
                yield return 600;
            }
        }
    }
}
