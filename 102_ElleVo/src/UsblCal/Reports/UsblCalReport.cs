/*
 * Builds a calibration report for printing by chaining async factories: UsblCalReport.CreateAsync
 * passes the calibration and a ReportConfiguration to the view model factory, which builds the
 * report data, and the resulting collection is exposed to the report template under a fixed data
 * source key. ReportConfiguration holds the logo, paper and per-chart include flags, is exported
 * through MEF as IUsblCalReportConfiguration, and round-trips through XML with ToXElement and
 * FromXElement. Its setters raise nothing; listeners hear of changes only when a caller invokes
 * NotifyChanged after editing.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Reports;
using ElleVo.Common.ViewModel;
using ElleVo.UsblCal.Models;
using ElleVo.UsblCal.Reports.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ElleVo.UsblCal.Reports
{
    /// <summary>
    /// Report wrapper whose constructor is private, so the only way to obtain one is the async
    /// factory, which ensures the view model and its data exist before the report is handed out.
    /// Disposing it disposes that view model.
    /// </summary>
    internal class UsblCalReport : INavViewReport
    {
        readonly Dictionary<string, object> dataSources;

        public static async Task<UsblCalReport> CreateAsync(UsblCalibration usblCalibration, ReportConfiguration reportConfiguration)
        {
            var vm = await UsblCalReportViewModel.CreateAsync(usblCalibration, reportConfiguration);

            return new UsblCalReport(vm);
        }

        private UsblCalReport(UsblCalReportViewModel vm)
        {
            UsblCalibrationReportVM = vm;
            dataSources = new Dictionary<string, object>();
            // The key must match the data source name the report template binds to. The dictionary
            // holds the collection itself, so after Dispose clears the view model's Data, this
            // entry still points at the emptied collection.
            dataSources.Add("UsblCalReportData", vm.Data);
        }

        public string Title => "Usbl Calibration Report";

        public string Description => "Usbl Calibration Report";

        /// <summary>
        /// A new Uri is built on each read; it points at the A4 template embedded in this assembly
        /// regardless of the PaperSize chosen in the configuration.
        /// </summary>
        public Uri Uri => new Uri(@"pack://application:,,,/ElleVo.UsblCal;component/Reports/UsblCalibrationReportA4.igr");

        public Dictionary<string, object> DataSources => dataSources;

        /// <summary>
        /// No report parameters are supplied; callers receive null rather than an empty dictionary.
        /// </summary>
        public Dictionary<string, object> Parameters => null;


        public ViewModelBase ViewModelBase => UsblCalibrationReportVM;

        public UsblCalReportViewModel UsblCalibrationReportVM { get; }


        public void Dispose()
        {
            UsblCalibrationReportVM.Dispose();
        }
    }

    [Export(typeof(IUsblCalReportConfiguration))]
    public class ReportConfiguration : IUsblCalReportConfiguration
    {
        /// <summary>
        /// Starting with an empty handler means Changed is never null, so NotifyChanged can invoke
        /// it without a null check.
        /// </summary>
        public event EventHandler<EventArgs> Changed = (a, b) => { };

        string defaultLogoPath = AppDomain.CurrentDomain.BaseDirectory + @"Reports\dorneTia_logo.png";

        /// <summary>
        /// IncludeLogo and every chart flag are left false here, so a fresh configuration shows no
        /// logo and no optional charts until FromXElement or a caller sets them.
        /// </summary>
        public ReportConfiguration()
        {
            LogoFilePath = defaultLogoPath;
            PaperSize = ReportPrinterExtensions.ReportPaperSizeTypes.A4;
            PaperOrientation = ReportPrinterExtensions.ReportPageOrientationTypes.Portrait;
        }

        int revision = 1;

        /// <summary>
        /// Writes one child element per setting plus a Version attribute. The element names must
        /// stay identical to the keys read in FromXElement, including the spelling of the three
        /// "Historgram" names, or saved values silently fall back to defaults on load.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var xe = new XElement(name, new XAttribute("Version", revision));
            xe.Add(new XElement("IncludeLogo", IncludeLogo));
            xe.Add(new XElement("LogoFilePath", LogoFilePath));
            xe.Add(new XElement("PaperSize", PaperSize));
            xe.Add(new XElement("PaperOrientation", PaperOrientation));
            xe.Add(new XElement("IncludeBeforeMap", IncludeBeforeMap));
            xe.Add(new XElement("IncludeAfterMap", IncludeAfterMap));
            xe.Add(new XElement("IncludeVesselPositionMap", IncludeVesselPositionMap));

            xe.Add(new XElement("IncludeBeforeSlantRangeResidualTimeSeries", IncludeBeforeSlantRangeResidualTimeSeries));
            xe.Add(new XElement("IncludeAfterSlantRangeResidualTimeSeries", IncludeAfterSlantRangeResidualTimeSeries));

            xe.Add(new XElement("IncludeBeforeSlantRangeResidualHistogram", IncludeBeforeSlantRangeResidualHistogram));
            xe.Add(new XElement("IncludeAfterSlantRangeResidualHistorgram", IncludeAfterSlantRangeResidualHistogram));

            xe.Add(new XElement("IncludeBeforeBeaconTimeSeries", IncludeBeforeBeaconTimeSeries));
            xe.Add(new XElement("IncludeAfterBeaconTimeSeries", IncludeAfterBeaconTimeSeries));

            xe.Add(new XElement("IncludeBeforeBeaconHistogram", IncludeBeforeBeaconHistogram));
            xe.Add(new XElement("IncludeAfterBeaconHistorgram", IncludeAfterBeaconHistogram));

            xe.Add(new XElement("IncludeBeforeUsblResidualTimeSeries", IncludeBeforeUsblResidualTimeSeries));
            xe.Add(new XElement("IncludeAfterUsblResidualTimeSeries", IncludeAfterUsblResidualTimeSeries));

            xe.Add(new XElement("IncludeBeforeUsblResidualHistogram", IncludeBeforeUsblResidualHistogram));
            xe.Add(new XElement("IncludeAfterUsblResidualHistorgram", IncludeAfterUsblResidualHistogram));
            return xe;
        }

        /// <summary>
        /// A null element leaves every property as it is. Values are read one at a time, so if a
        /// read throws partway through, the settings already assigned keep their loaded values and
        /// the rest keep their previous ones. When IncludeLogo is read here its fallback is true,
        /// while the other include flags fall back to false. The Version attribute is not read
        /// back.
        /// </summary>
        public void FromXElement(XElement xElement)
        {
            if (xElement != null)
            {
                try
                {
                    LogoFilePath = xElement.GetElementValue<string>("LogoFilePath", defaultLogoPath);
                    IncludeLogo = xElement.GetElementValue<bool>("IncludeLogo", true);
                    PaperSize = xElement.GetElementValue<ReportPrinterExtensions.ReportPaperSizeTypes>("PaperSize", ReportPrinterExtensions.ReportPaperSizeTypes.A4);
                    PaperOrientation = xElement.GetElementValue<ReportPrinterExtensions.ReportPageOrientationTypes>("PaperOrientation", ReportPrinterExtensions.ReportPageOrientationTypes.Portrait);
                    IncludeBeforeMap = xElement.GetElementValue<bool>("IncludeBeforeMap", false);
                    IncludeAfterMap = xElement.GetElementValue<bool>("IncludeAfterMap", false);
                    IncludeVesselPositionMap = xElement.GetElementValue<bool>("IncludeVesselPositionMap", false);
                    IncludeBeforeSlantRangeResidualTimeSeries = xElement.GetElementValue<bool>("IncludeBeforeSlantRangeResidualTimeSeries", false);
                    IncludeAfterSlantRangeResidualTimeSeries = xElement.GetElementValue<bool>("IncludeAfterSlantRangeResidualTimeSeries", false);
                    IncludeBeforeSlantRangeResidualHistogram = xElement.GetElementValue<bool>("IncludeBeforeSlantRangeResidualHistogram", false);
                    IncludeAfterSlantRangeResidualHistogram = xElement.GetElementValue<bool>("IncludeAfterSlantRangeResidualHistorgram", false);
                    IncludeBeforeBeaconTimeSeries = xElement.GetElementValue<bool>("IncludeBeforeBeaconTimeSeries", false);
                    IncludeAfterBeaconTimeSeries = xElement.GetElementValue<bool>("IncludeAfterBeaconTimeSeries", false);
                    IncludeBeforeBeaconHistogram = xElement.GetElementValue<bool>("IncludeBeforeBeaconHistogram", false);
                    IncludeAfterBeaconHistogram = xElement.GetElementValue<bool>("IncludeAfterBeaconHistorgram", false);
                    IncludeBeforeUsblResidualTimeSeries = xElement.GetElementValue<bool>("IncludeBeforeUsblResidualTimeSeries", false);
                    IncludeAfterUsblResidualTimeSeries = xElement.GetElementValue<bool>("IncludeAfterUsblResidualTimeSeries", false);
                    IncludeBeforeUsblResidualHistogram = xElement.GetElementValue<bool>("IncludeBeforeUsblResidualHistogram", false);
                    IncludeAfterUsblResidualHistogram = xElement.GetElementValue<bool>("IncludeAfterUsblResidualHistorgram", false);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("Loading Average Position report configuration failed: {0}", e.Message));
                }
            }
        }

        public int Revision => revision;
        public bool IncludeLogo { get; set; }
        public string LogoFilePath { get; set; }
        public ReportPrinterExtensions.ReportPaperSizeTypes PaperSize { get; set; }
        public ReportPrinterExtensions.ReportPageOrientationTypes PaperOrientation { get; set; }
        public bool IncludeBeforeMap { get; set; }
        public bool IncludeAfterMap { get; set; }
        public bool IncludeVesselPositionMap { get; set; }
        public bool IncludeBeforeSlantRangeResidualTimeSeries { get; set; }
        public bool IncludeAfterSlantRangeResidualTimeSeries { get; set; }
        public bool IncludeBeforeSlantRangeResidualHistogram { get; set; }
        public bool IncludeAfterSlantRangeResidualHistogram { get; set; }
        public bool IncludeBeforeBeaconTimeSeries { get; set; }
        public bool IncludeAfterBeaconTimeSeries { get; set; }
        public bool IncludeBeforeBeaconHistogram { get; set; }
        public bool IncludeAfterBeaconHistogram { get; set; }
        public bool IncludeBeforeUsblResidualTimeSeries { get; set; }
        public bool IncludeAfterUsblResidualTimeSeries { get; set; }
        public bool IncludeBeforeUsblResidualHistogram { get; set; }
        public bool IncludeAfterUsblResidualHistogram { get; set; }

        public void NotifyChanged()
        {
            try
            {
                // Handlers run in subscription order; an exception from one is swallowed but also
                // stops the handlers after it from running.
                Changed(this, EventArgs.Empty);
            }
            catch { }
        }

    }
}
