/*
 * Turns a cut-to-length tool's results into one flat row of display strings for a report. Project
 * metadata comes from configuration resolved through IoC, and unit symbols and the CRS name come
 * from the working geodesy. Positions, stations and distances are then formatted through unit
 * extension methods. Everything is formatted once at construction, so the row is a snapshot and
 * does not track later changes in the tool.
 */
using Caliburn.Micro;
using ElleVo.Common.Time;
using ElleVo.Configuration;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using System.Collections.ObjectModel;
using ElleVo.NavViewCore.Routes.ViewModels;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.LocalizedResources;

namespace ElleVo.NavViewCore.RouteCalcReport.ViewModels
{
    public class RouteCalcReportViewModel : ViewModelBase
    {
        /// <summary>
        /// Leaves Data null, because only the data constructor allocates the collection.
        /// </summary>
        public RouteCalcReportViewModel()
        {

        }
        public RouteCalcReportViewModel(CutToLengthToolViewModel data)
        {
            Data = new ObservableCollection<RouteCalcReportData>();
            // Data must be allocated before CreateReport runs, because CreateReport ends by adding
            // to it.
            CreateReport(data);
        }

        /// <summary>
        /// Reads every value from the tool view model and from the global configuration and
        /// geodesy, then adds exactly one row. It is called once per instance, so Data ends up
        /// holding a single element.
        /// </summary>
        private void CreateReport(CutToLengthToolViewModel dataVM)
        {
            // Resolved through the Caliburn.Micro IoC container, so an IProjectConfiguration must
            // be registered before a report is built.
            var configManagement = IoC.Get<IProjectConfiguration>();
            var data = new RouteCalcReportData();

            data.ReportTitle = Strings.RouteCalculationReport;
            data.CreatedDateTime = TimeController.UtcNow.ToUserString();
            data.ProjectName = configManagement.ProjectConfiguration.ProjectName;
            data.Client = configManagement.ProjectConfiguration.ClientName;
            data.VesselName = configManagement.ProjectConfiguration.VesselName;
            data.CreatedBy = configManagement.ProjectConfiguration.CreatedBy;
            data.ApprovedBy = configManagement.ProjectConfiguration.ApprovedBy;
            data.CheckedBy = configManagement.ProjectConfiguration.CheckedBy;

            // The easting/northing unit comes from the working CRS, while depth and XYZ use the
            // global Length display units. The header can therefore show different symbols for
            // these.
            data.EnUnit = Geodesy.Instance.Working.UoM.Symbol;
            data.DepthUnit = Length.DisplayElevationUnit.Symbol;
            data.XyzUnit = Length.DistanceUnit.Symbol;
            data.Geodetics = Geodesy.Instance.Working.CrsName;

            data.RouteName = dataVM.RouteName;
            data.TotalRouteGridLength = dataVM.TotalGridRouteLength.ToDistanceString();
            data.CalcPointEast = dataVM.Position.Easting.ToProjected2DString();
            data.CalcPointNorth = dataVM.Position.Northing.ToProjected2DString();
            data.CalcPointDepth = dataVM.Depth.ToElevationString();
            data.CalcPointStation = Station.Format(dataVM.Station, -1); // Note specific number rather than configurable
            data.CalcPointDCC = dataVM.Offline.ToDistanceString();
            data.CalcGeoidSeparation = dataVM.ReferenceGeoidSeparation.ToDisplayElevationString();
            // The target position is read once, so easting and northing come from the same value.
            var targetPosition = dataVM.TargetPosition;
            data.TargetPointEast = targetPosition.Easting.ToProjected2DString();
            data.TargetPointNorth = targetPosition.Northing.ToProjected2DString();
            data.TargetPointDepth = dataVM.TargetDepth.ToElevationString();
            data.TargetPointStation = Station.Format(dataVM.TargetStation, -1); // Note specific number rather than configurable
            data.TargetGeoidSeparation = dataVM.TargetGeoidSeparation.ToDisplayElevationString();

            // When there is no profile, these fields show the placeholders "--" or "(Requires
            // Profile)" instead of formatting profile values. The horizontal, slope and
            // ellipsoidal distances are formatted whether or not a profile exists.
            data.ProfileInterval = dataVM.HasProfile ? dataVM.ProfileInterval.ToDistanceString() : "--";
            data.GridHorizontalDistance = dataVM.HorizontalGridDistanceToTarget.ToDistanceString();
            data.GridSlopeDistance = dataVM.SlopeGridDistanceToTarget.ToDistanceString();
            data.GridProfileDistance = dataVM.HasProfile ? dataVM.ProfileGridDistanceToTarget.ToDistanceString() : "(Requires Profile)";
            data.EllipoidalDistance = dataVM.HorizontalEllipsoidDistanceToTarget.ToDistanceString();
            data.SpatialDistance = dataVM.HasProfile ? dataVM.SpatialDistanceToTarget.ToDistanceString() : "(Requires Profile)";
            data.SpatialProfileDistance = dataVM.HasProfile ? dataVM.ProfileSpatialDistanceToTarget.ToDistanceString() : "(Requires Profile)";
            // HasProfile is copied as a bool so the layout can switch on it alongside the
            // placeholder strings.
            data.HasProfile = dataVM.HasProfile;

            Data.Add(data);
        }

        public ObservableCollection<RouteCalcReportData> Data { get; private set; }

    }

    /// <summary>
    /// A flat bag of preformatted strings that the report layout binds to. FieldName and
    /// BlockReference are never set by CreateReport, so they stay null.
    /// </summary>
    public class RouteCalcReportData
    {
        public string ReportTitle { get; set; }
        public string CreatedDateTime { get; set; }
        public string CreatedBy { get; set; }
        public string CheckedBy { get; set; }
        public string ApprovedBy { get; set; }
        public string Client { get; set; }

        public string ProjectName { get; set; }
        public string EnUnit { get; set; }
        public string DepthUnit { get; set; }
        public string XyzUnit { get; set; }

        public string VesselName { get; set; }

        public string FieldName { get; set; }
        public string BlockReference { get; set; }
        public string Geodetics { get; set; }

        public string RouteName { get; set; }
        public string TotalRouteGridLength { get; set; }
        public string CalcPointEast { get; set; }
        public string CalcPointNorth { get; set; }
        public string CalcPointDepth { get; set; }
        public string CalcPointStation { get; set; }
        public string CalcPointDCC { get; set; }
        public string CalcGeoidSeparation { get; set; }

        public string TargetPointEast { get; set; }
        public string TargetPointNorth { get; set; }
        public string TargetPointDepth { get; set; }
        public string TargetPointStation { get; set; }
        public string TargetGeoidSeparation { get; set; }

        public string GridHorizontalDistance { get; set; }
        public string GridSlopeDistance { get; set; }
        public string GridProfileDistance { get; set; }
        public string EllipoidalDistance { get; set; }
        public string SpatialDistance { get; set; }
        public string SpatialProfileDistance { get; set; }

        public string ProfileInterval { get; set; }

        public bool HasProfile { get; set; }
    }
}
