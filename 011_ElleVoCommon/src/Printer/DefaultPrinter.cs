using System.Printing;

namespace ElleVo.Common.Printer
{
    /// <summary>
    /// Reads the page settings of the default printer's default print ticket. Each property asks the local print
    /// server anew, so a change of default printer is seen at once; each throws when there is no default printer.
    /// </summary>
    public static class DefaultPrinter
    {
        /// <summary>
        /// Gets the default printer's page orientation; Unknown when its ticket names none.
        /// </summary>
        public static PageOrientation DefaultPrinterPageOrientation
        {
            get { return GetDefaultPrintTicket().PageOrientation ?? PageOrientation.Unknown; }
        }

        /// <summary>
        /// Gets the default printer's page media size (width and height in 1/96 inch).
        /// </summary>
        public static PageMediaSize DefaultPrinterPageMediaSize
        {
            get { return GetDefaultPrintTicket().PageMediaSize; }
        }

        /// <summary>
        /// Gets the name of the default printer's page media size; Unknown when its ticket names none.
        /// </summary>
        public static PageMediaSizeName DefaultPrinterPageMediaSizeName
        {
            get
            {
                var mediaSize = GetDefaultPrintTicket().PageMediaSize;
                return mediaSize?.PageMediaSizeName ?? PageMediaSizeName.Unknown;
            }
        }

        private static PrintTicket GetDefaultPrintTicket()
        {
            using (var printQueue = LocalPrintServer.GetDefaultPrintQueue())
            {
                return printQueue.DefaultPrintTicket;
            }
        }
    }
}
