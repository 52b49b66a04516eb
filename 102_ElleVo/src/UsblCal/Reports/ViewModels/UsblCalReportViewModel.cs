/*
 * Wraps the report data for a single calibration in a view model that owns it. The async factory
 * builds the data first and then passes it to a private constructor, which places it in a one-item
 * collection for the report to bind to; disposal then disposes and releases that data.
 */
using ElleVo.Common.ViewModel;
using ElleVo.UsblCal.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace ElleVo.UsblCal.Reports.ViewModels
{
    public class UsblCalReportViewModel : ViewModelBase
    {
        public static async Task<UsblCalReportViewModel> CreateAsync(UsblCalibration cal, ReportConfiguration rep)
        {
            var data = await UsblCalReportData.CreateAsync(cal, rep);

            return new UsblCalReportViewModel(data, rep);
        }

        /// <summary>
        /// Leaves ReportConfiguration and Data null, so code using an instance made this way must
        /// handle both.
        /// </summary>
        public UsblCalReportViewModel()
        {
        }
        
        /// <summary>
        /// Static and writable, so these sizes are shared by every instance and a change affects
        /// all reports.
        /// </summary>
        public static double GraphicWidth = 600;
        public static double GraphicHeight = 300;
        public static double ScatterHeight = 550;

        private UsblCalReportViewModel(UsblCalReportData data, ReportConfiguration rep)
        {
            ReportConfiguration = rep;
            Data = new ObservableCollection<UsblCalReportData>() { data };
        }
        public ReportConfiguration ReportConfiguration { get; }

        public ObservableCollection<UsblCalReportData> Data { get; set; }

        protected override void OnDispose()
        {
            base.OnDispose();

            // After the first disposal Data is null, so a repeated call skips the loop instead of
            // disposing items twice.
            if (Data != null)
            {
                foreach (var item in Data)
                {
                    item.Dispose();
                }
                Data.Clear();
                Data = null;
            }
        }
    }
}
