/*
 * Holds the report data for a geodesy model. The model constructor creates the Data collection and
 * immediately adds one report entry stamped with a title and the creation time.
 */
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics.Models;
using System;
using System.Collections.ObjectModel;

namespace ElleVo.Geodetics.Reports.ViewModels
{
    class GeodesyReportViewModel : ViewModelBase
    {
        #region Fields

        private GeodesyModel geodesy;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Leaves Data null, so CreateReport must not be called on an instance made this way.
        /// </summary>
        public GeodesyReportViewModel()
        {
        }

        public GeodesyReportViewModel(GeodesyModel geodesy)
        {
            this.geodesy = geodesy;
            Data = new ObservableCollection<GeodesyReportData>();
            CreateReport(geodesy);
        }

        #endregion

        #region Properties

        public ObservableCollection<GeodesyReportData> Data
        {
            get;
            private set;
        }
        #endregion

        #region Methods

        public void CreateReport(GeodesyModel geodesy)
        {
            GeodesyReportData gr = new GeodesyReportData(geodesy)
            {
                CreatedDateTime = string.Format("Report Generated at {0}",DateTime.Now.ToString("g")),
                ReportTitle = "Geodesy Report",
            };
            Data.Add(gr);
        }
        #endregion
    }
}
