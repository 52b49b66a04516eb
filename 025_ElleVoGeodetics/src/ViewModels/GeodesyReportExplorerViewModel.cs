/*
 * An explorer tree entry that builds a geodesy report only while it is selected. On selection it
 * creates a GeodesyReportViewModel from the model, hands its Data to a ReportViewerView under the
 * key "GeodesyReportData", and makes that viewer the entry's content with the report view model as
 * its DataContext. On deselection it unbinds the view, disposes the report view model and clears
 * the content, so a later selection builds a fresh report from the model's current state.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Reports;
using ElleVo.Geodetics.Models;
using ElleVo.Geodetics.Reports.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ElleVo.Geodetics.ViewModels
{
    internal class GeodesyReportExplorerViewModel : ExplorerItemViewModel
    {
        /// <summary>
        /// The source for every report built on selection.
        /// </summary>
        private readonly GeodesyModel geodesy;

        private GeodesyReportViewModel geodesyReportVM;

        public GeodesyReportExplorerViewModel(GeodesyModel geodesy)
        {
            DisplayName = "Report";
            Priority = 1;
            ImageSource = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/Document.png"));

            this.geodesy = geodesy;
        }

        #region Bound Properties

        public GeodesyReportViewModel GeodesyReportVM
        {
            get => geodesyReportVM;
            set
            {
                geodesyReportVM = value;
                RaisePropertyChanged("GeodesyReportVM");
            }
        }
        #endregion Bound Properties

        #region Public Methods

        /// <summary>
        /// Navigation only marks the entry as selected; building the report is left to the
        /// selection handling.
        /// </summary>
        public override void NavigateDataCategory(NavigationEventArgs e)
        {
            IsSelected = true;
        }

        #endregion Public Methods

        #region Protected Methods

        protected override void HandleIsSelected(bool isSelected)
        {
            if (isSelected)
            {
                GeodesyReportVM = new GeodesyReportViewModel(geodesy);
                Dictionary<String, dynamic> vmDictionary = new Dictionary<string, dynamic>();
                vmDictionary.Add("GeodesyReportData", GeodesyReportVM.Data);
                ReportViewerView report = new ReportViewerView(
                    new Uri("pack://application:,,,/ElleVo.Geodetics;component/Reports/GeodesyReport.igr"),
                    vmDictionary, null,
                    true)
                {
                    DataContext = GeodesyReportVM
                };

                Content = report;
            }
            else
            {
                // The view stops binding to the report view model before that view model is
                // disposed.
                Content.DataContext = null;
                if (GeodesyReportVM != null)
                {
                    GeodesyReportVM.Dispose();
                    GeodesyReportVM = null;
                }
                Content = null;
            }
        }

        #endregion Protected Methods
    }
}
