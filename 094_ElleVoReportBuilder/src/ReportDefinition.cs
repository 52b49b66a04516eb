/*
 * Describes a report as plain data: document metadata, an optional header and footer, and a list
 * of pages. Each page holds a sequence of ReportItem subclasses: images, basic tables, section
 * titles and signature blocks. Property initializers supply defaults, so values that are never set
 * fall back to them. Table rows come either as plain string arrays or as styled cells, and
 * implicit conversions let a string array stand in for a RowDefinition.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace ElleVo.ReportBuilder
{
    public class ReportDefinition
    {
        public string Title { get; set; } = "NavView Report";
        public string Subject { get; set; }
        public string Keywords { get; set; }
        public string Author { get; set; } = "NavView";
        /// <summary>
        /// Both stay null unless assigned; each PageDefinition also carries its own IncludeHeader
        /// and IncludeFooter flags.
        /// </summary>
        public HeaderDefinition HeaderDefinition { get; set; }
        public FooterDefinition FooterDefinition { get; set; }
        public IReadOnlyList<PageDefinition> PageDefinitions { get; set; }
    }

    public class HeaderDefinition
    {
        public double FontSize1 { get; set; } = 12;
        public double FontSize2 { get; set; } = 12;
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string LogoFilePath { get; set; }
        /// <summary>
        /// This opaque color is the same default used for FooterDefinition.BorderColor and
        /// SignatureDefinition.LineColor.
        /// </summary>
        public System.Windows.Media.Color BorderColor { get; set; } = System.Windows.Media.Color.FromArgb(0xff, 0x40, 0x90, 0xce);
    }

    public class FooterDefinition
    {
        public string Line1 { get; set; }
        public double FontSize { get; set; } = 8;
        public System.Windows.Media.Color BorderColor { get; set; } = System.Windows.Media.Color.FromArgb(0xff, 0x40, 0x90, 0xce);
    }

    public class PageDefinition
    {
        public bool IsLandscape { get; set; }
        public bool IncludeHeader { get; set; } = true;
        public bool IncludeFooter { get; set; } = true;
        public IEnumerable<ReportItem> ReportItems { get; set; }
    }

    /// <summary>
    /// Shared layout settings for every item: KeepWithNext false, SpaceBeforeItem 0 and
    /// SpaceAfterItem 18 by default. A subclass can change these in its constructor, as
    /// SectionTitle does.
    /// </summary>
    public abstract class ReportItem
    {
        public bool KeepWithNext { get; set; } = false;
        public double SpaceBeforeItem { get; set; }
        public double SpaceAfterItem { get; set; } = 18;
    }

    public class ImageDefinition : ReportItem
    {
        public string Title { get; set; }
        public int MinimumHeight { get; set; }
        /// <summary>
        /// Width defaults to 100 and MinimumHeight to 0.
        /// </summary>
        public int Width { get; set; } = 100;
        public BitmapImage Image { get; set; }
        public string Caption { get; set; }
        public bool HasBorder { get; set; }
    }

    public class Style
    {
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public bool IsMultiline { get; set; }
        /// <summary>
        /// Unstyled content gets a transparent background and opaque black text.
        /// </summary>
        public System.Windows.Media.Color BackgroundColor { get; set; } = System.Windows.Media.Colors.Transparent;
        public System.Windows.Media.Color TextColor { get; set; } = System.Windows.Media.Color.FromArgb(0xff, 0x00, 0x00, 0x00);
        public Alignment ContentAlignment { get; set; } = Alignment.MiddleLeft;
    }

    /// <summary>
    /// A row carries either SimpleRowData or CellData; each constructor that takes data sets one of
    /// them and leaves the other null.
    /// </summary>
    public class RowDefinition
    {
        public Style Style { get; set; }
        public string[] SimpleRowData { get; set; }
        public CellDefinition[] CellData { get; set; }

        public RowDefinition() { }
        public RowDefinition(string[] simpleRowData)
        {
            SimpleRowData = simpleRowData;
        }
        public RowDefinition(CellDefinition[] cellData)
        {
            CellData = cellData;
        }
        /// <summary>
        /// Lets a string array be written wherever a RowDefinition is expected, e.g. new
        /// RowDefinition[] { new[] { "a", "b" } }. The reverse conversion returns SimpleRowData, so
        /// a row built from cells converts to null.
        /// </summary>
        public static implicit operator RowDefinition(string[] simpleRowData) { return new RowDefinition(simpleRowData); }
        public static implicit operator string[] (RowDefinition item) { return item.SimpleRowData; }
    }

    public class CellDefinition
    {
        public Style Style { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Both merge counts default to 0.
        /// </summary>
        public int MergeRight { get; set; }
        public int MergeDown { get; set; }

        public CellDefinition() { }
        public CellDefinition(string text)
        {
            Text = text;
        }
        public CellDefinition(string text, Style style)
        {
            Text = text;
            Style = style;
        }
    }

    public class BasicTableDefinition : ReportItem
    {
        public string Title { get; set; }
        /// <summary>
        /// These arrays default to empty rather than null, so a table that is never filled has zero
        /// columns, header cells and rows.
        /// </summary>
        public int[] ColumnDefinitions { get; set; } = new int[] { };
        public string[] Header { get; set; } = new string[] { };
        public IEnumerable<RowDefinition> RowData { get; set; } = new RowDefinition[] { };
        public TableBorderType Border { get; set; } = TableBorderType.All;
        public string FontFamily { get; set; } = "Helvetica";
        public int FontSize { get; set; } = 8;
        public bool IsFirstColumnHeader { get; set; } = false;

        /// <summary>
        /// The initializer runs for every instance, so each table gets its own Style object, and
        /// changing one table's HeaderStyle leaves other tables unchanged.
        /// </summary>
        public Style HeaderStyle { get; set; } = new Style
        {            
            ContentAlignment = Alignment.MiddleLeft,
            BackgroundColor = System.Windows.Media.Colors.LightGray,
            TextColor = System.Windows.Media.Colors.Black,
            IsItalic = false,
            IsBold = true
        };

        public Style DefaultCellStyle { get; set; } = new Style
        {
            ContentAlignment = Alignment.MiddleLeft,
            BackgroundColor = System.Windows.Media.Colors.Transparent,
            TextColor = System.Windows.Media.Colors.Black,
            IsItalic = false,
            IsBold = false
        };
    }

    public class SectionTitle : ReportItem
    {
        /// <summary>
        /// Base initializers run before this body, so the assignment replaces ReportItem's default
        /// of 18 with 10 for section titles.
        /// </summary>
        public SectionTitle()
        {
            this.SpaceAfterItem = 10;
        }
        public string Title { get; set; }
        public Justify Justify { get; set; }
        public bool AddLineAfter { get; set; } = true;
        public double FontSize { get; set; } = 10;
    }

    public class SignatureDefinition : ReportItem
    {
        /// <summary>
        /// Default label texts for the two signature parties; each can be replaced per item.
        /// </summary>
        public string ContractorLine1 { get; set; } = "Survey Contractor";
        public string ContractorLine2 { get; set; } = "Party Chief";
        public string ClientLine1 { get; set; } = "Client Representative";
        public string ClientLine2 { get; set; } = "Client Name";
        public System.Windows.Media.Color LineColor { get; set; } =
            System.Windows.Media.Color.FromArgb(0xff, 0x40, 0x90, 0xce);
    }
}
