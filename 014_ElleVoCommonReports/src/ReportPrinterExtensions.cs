using System;
using Infragistics.Controls.Reports;
using System.Printing;

namespace ElleVo.Common.Reports
{
    /// <summary>
    /// Provides extension methods to map System.Printing.PageOrientation and System.Printing.PageMediaSize to Infragistics values.
    /// </summary>
    public static class ReportPrinterExtensions
    {
        /// <summary>
        /// Get the Infragistics default report page orientation.
        /// </summary>
        public static Infragistics.Controls.Reports.PageOrientation InfragisticsDefaultReportPageOrientation
        {
            // Landscape and ReverseLandscape both map to Landscape; Unknown, ReversePortrait and
            // any other value fall back to Portrait.
            get
            {
                // Unlike DefaultReportPageOrientation, no try/catch here, so an exception from the
                // default printer lookup reaches the caller.
                switch (ElleVo.Common.Printer.DefaultPrinter.DefaultPrinterPageOrientation)
                {
                    case System.Printing.PageOrientation.Landscape:
                    case System.Printing.PageOrientation.ReverseLandscape:
                        return Infragistics.Controls.Reports.PageOrientation.Landscape;
                    case System.Printing.PageOrientation.Unknown:
                    case System.Printing.PageOrientation.ReversePortrait:
                    default:
                        return Infragistics.Controls.Reports.PageOrientation.Portrait;
                }
            }
        }

        /// <summary>
        /// Gets the default report page orientation type.
        /// </summary>
        public static ReportPageOrientationTypes DefaultReportPageOrientation
        {
            get
            {
                // Any failure reading the default printer yields Portrait, so callers always get
                // Portrait or Landscape, never Unknown.
                try
                {
                    switch (ElleVo.Common.Printer.DefaultPrinter.DefaultPrinterPageOrientation)
                    {
                        case System.Printing.PageOrientation.Landscape:
                        case System.Printing.PageOrientation.ReverseLandscape:
                            return ReportPageOrientationTypes.Landscape;
                        case System.Printing.PageOrientation.Unknown:
                        case System.Printing.PageOrientation.ReversePortrait:
                        default:
                            return ReportPageOrientationTypes.Portrait;
                    }
                }
                catch (Exception)
                {
                    return ReportPageOrientationTypes.Portrait;
                }
            }
        }


        /// <summary>
        /// Get the Infragistics default report paper size.
        /// </summary>
        public static PaperSize InfragisticsDefaultReportPaperSize
        {
            get
            {
                // The media size values (device-independent pixels, 96 per inch) are converted to inches; Height is built
                // first and passed as the second PaperSize argument, Width as the first.
                Infragistics.Reports.Measure height = new Infragistics.Reports.Measure((double)ElleVo.Common.Printer.DefaultPrinter.DefaultPrinterPageMediaSize.Height / 96.0,
                    Infragistics.Reports.Unit.Inch);

                // This property has no try/catch, so a failure reading the default printer's media
                // size propagates to the caller.
                return new PaperSize(new Infragistics.Reports.Measure(
                    (double)ElleVo.Common.Printer.DefaultPrinter.DefaultPrinterPageMediaSize.Width / 96.0, Infragistics.Reports.Unit.Inch), height);
            }
        }
        /// <summary>
        /// Gets the default report paper size type.
        /// </summary>
        public static ReportPaperSizeTypes DefaultReportPaperSize
        {
            get
            {
               
                    // Only ISOA4 and NorthAmericaLetter are distinguished; every other media size
                    // name, and any exception, maps to A4, so Unkown is never returned.
                    try
                    {
                        switch (ElleVo.Common.Printer.DefaultPrinter.DefaultPrinterPageMediaSizeName)
                        {
                            case PageMediaSizeName.ISOA4:
                                return ReportPaperSizeTypes.A4;
                            case PageMediaSizeName.NorthAmericaLetter:
                                return ReportPaperSizeTypes.Letter;
                            default:
                                return ReportPaperSizeTypes.A4;
                        }
                    }
                    catch (Exception)
                    {
                        return ReportPaperSizeTypes.A4;
                    }
            }
        }

        /// <summary>
        /// Reports the types of report page orientations.
        /// </summary>
        public enum ReportPageOrientationTypes 
        {
            /// <summary>
            /// The unknown.
            /// </summary>
            Unknown = 0,
            /// <summary>
            /// The portrait orientation.
            /// </summary>
            Portrait = 1,
            /// <summary>
            /// The landscape orientation.
            /// </summary>
            Landscape = 2
        }

        /// <summary>
        /// Reports the types of report paper sizes.
        /// </summary>
        public enum ReportPaperSizeTypes 
        {
            /// <summary>
            /// The unkown.
            /// </summary>
            Unkown = 0, 
            /// <summary>
            /// The letter size.
            /// </summary>
            Letter = 1, 
            /// <summary>A4 size.</summary>
            A4 = 2
        };

    }
}
