using System;
using ElleVo.Common.Interfaces;

namespace ElleVo.Common.Reports
{
    /// <summary>
    /// Interface IReportConfiguration
    /// </summary>
    public interface IReportConfiguration : IXSerializable
    {
        /// <summary>
        /// Gets the revision.
        /// </summary>
        /// <value>The revision.</value>
        int Revision { get; }
        /// <summary>
        /// Gets or sets a value indicating whether [include logo].
        /// </summary>
        /// <value><c>true</c> if [include logo]; otherwise, <c>false</c>.</value>
        bool IncludeLogo { get; set; }
        /// <summary>
        /// Gets or sets the logo file path.
        /// </summary>
        /// <value>The logo file path.</value>
        string LogoFilePath { get; set; }
        /// <summary>
        /// Gets or sets the size of the paper.
        /// </summary>
        /// <value>The size of the paper.</value>
        ReportPrinterExtensions.ReportPaperSizeTypes PaperSize { get; set; }
        /// <summary>
        /// Gets or sets the paper orientation.
        /// </summary>
        /// <value>The paper orientation.</value>
        ReportPrinterExtensions.ReportPageOrientationTypes PaperOrientation { get; set; }

        /// <summary>
        /// Occurs when [changed].
        /// </summary>
        event EventHandler<EventArgs> Changed;
    }
}
