/*
 * Builds the waypoints for a barge track export from a layback route, then sends them to a device,
 * writes them to a file or passes them to a survey-line processor. Changing the algorithm, the
 * starting or ending KP or the mid-ordinate calls UpdateExportNodes. That method rebuilds the
 * layback nodes through RouteHelpers, flattens them and generates export nodes between the two
 * KPs. Every export reads the private exportNodes list, and ExportNodes holds view models of the
 * same nodes for display. The export commands are enabled only while that list has nodes, and file
 * export also depends on the selected horizontal CRS.
 */
namespace ElleVo.LaybackConnection.ViewModels
{
    using Caliburn.Micro;
    using ElleVo.Common.Cad;
    using ElleVo.Common.Commands;
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Helpers;
    using ElleVo.Common.Interfaces;
    using ElleVo.Framework;
    using ElleVo.Framework.ViewModels;
    using ElleVo.Geodetics;
    using ElleVo.Geodetics.Extensions;
    using ElleVo.Geodetics.Models;
    using ElleVo.Guidance.Calculations;
    using ElleVo.IODevice;
    using ElleVo.LaybackConnection.Models;
    using ElleVo.NavViewCore;
    using ElleVo.NavViewCore.Guidance;
    using ElleVo.NavViewCore.Routes;
    using static ElleVo.NavViewCore.Routes.RouteHelpers;
    using ElleVo.ResourceLibrary.Globalization;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using MessageBox = ElleVo.Framework.MessageBox;
    using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
    using MessageBoxImage = ElleVo.Framework.MessageBoxImage;
    using MessageBoxResult = ElleVo.Framework.MessageBoxResult;

    partial class BargeTrackExportViewModel : Screen
    {
        /// <summary>
        /// Supplies the route, layback nodes, run-in, run-out and guidance used by every rebuild,
        /// and the route name used in file names.
        /// </summary>
        private LocalLayback layback;
        /// <summary>
        /// Export nodes from the latest rebuild; UpdateExportNodes reassigns it, and
        /// NumberOfWaypoints, the can-execute checks and every export read it.
        /// </summary>
        private List<ExportNode> exportNodes;
        private LaybackRouteAlgorithm laybackRouteAlgorithm;
        private ElleVo.Common.Units.Length startingKp;
        private ElleVo.Common.Units.Length endingKp;
        private ElleVo.Common.Units.Length midOrdinate;
        private RelayCommand exportToDeviceCommand;
        private ICommand createSurveyLineCommand;
        private ICommand exportToFileCommand;
        /// <summary>
        /// Command parameters for ExportToFileCommand; each one selects the file name prefix,
        /// extension, formatter and enablement rule.
        /// </summary>
        public const string CsvGrid = "CsvGrid";
        public const string CsvGeographic = "CsvGeographic";
        public const string AutoTrack = "AutoTrack";
        private RelayCommand okCommand;
        private RelayCommand cancleCommand;

        public BargeTrackExportViewModel(LocalLayback layback)
        {
            this.layback = layback;
            this.DisplayName = "Barge Track Export";

            var deviceController = IoC.Get<IDeviceController>();
            this.AvailableDevices = new BindableCollection<IRouteExport>(deviceController.Devices.OfType<IRouteExport>());
            // Becomes null when no device implements IRouteExport, which keeps device export and
            // survey-line creation disabled.
            this.Device = this.AvailableDevices.FirstOrDefault<IRouteExport>();
            // The KP range starts out covering the whole guidance route.
            this.startingKp = layback.LaybackGuidance.StationAtStartOfRoute;
            this.endingKp = layback.LaybackGuidance.StationAtEndOfRoute;
            // Assigned to the field rather than through MidOrdinate, so no rebuild runs before the
            // node collections below exist; 0.1 m is also the setter's lower clamp bound.
            this.midOrdinate = ElleVo.Common.Units.Length.FromMetres(0.1);

            this.LaybackRouteAlgorithmOptions = new BindableCollection<Tuple<LaybackRouteAlgorithm, string, string>>(RouteHelpers.LaybackRouteAlgorithmOptions);
            this.LaybackRouteAlgorithm = LaybackRouteAlgorithm.Zero;

            this.exportNodes = new List<ExportNode>();
            this.ExportNodes = new BindableCollection<ExportNodeViewModel>();
            this.AvailableHorizontalCRSs = new BindableCollection<IHorizontalCrs>(Geodesy.Instance.AllAvailableHorizontalCrs);
            this.HorizontalCrs = Geodesy.Instance.Working;
            // Runs last because it needs the layback, algorithm, KP range, mid-ordinate and both
            // node collections to be set already.
            this.UpdateExportNodes();
        }
        /// <summary>
        /// Gets specific export format of device
        /// </summary>
        public IRouteExport Device { get; set; }

        /// <summary>
        /// Gets all available export formats
        /// </summary>
        public BindableCollection<IRouteExport> AvailableDevices { get; }

        /// <summary>
        /// Gets all available LaybackRouteAlgorithmOptions
        /// </summary>
        public BindableCollection<Tuple<LaybackRouteAlgorithm, string, string>> LaybackRouteAlgorithmOptions { get; }

        /// <summary>
        /// Selecting a different algorithm rebuilds the export nodes; assigning the current value
        /// does nothing.
        /// </summary>
        public LaybackRouteAlgorithm LaybackRouteAlgorithm
        {
            get
            {
                return this.laybackRouteAlgorithm;
            }
            set
            {
                if (this.laybackRouteAlgorithm == value)
                {
                    return;
                }

                this.laybackRouteAlgorithm = value;
                this.NotifyOfPropertyChange("LaybackRouteAlgorithm");
                this.UpdateExportNodes();
                // Raised after the rebuild so the bound count reads the new node list.
                this.NotifyOfPropertyChange("NumberOfWaypoints");
            }
        }

        public BindableCollection<ExportNodeViewModel> ExportNodes { get; }

        /// <summary>
        /// Start of the station range handed to ExportHelper.GenerateExportNodes; an equal value is
        /// ignored, and any other value triggers a full rebuild.
        /// </summary>
        public ElleVo.Common.Units.Length StartingKp
        {
            get
            {
                return this.startingKp;
            }
            set
            {
                if (value == this.startingKp)
                {
                    return;
                }

                this.startingKp = value;
                // The rebuild runs before the notifications, so bindings on StartingKp and
                // NumberOfWaypoints see the refreshed nodes.
                this.UpdateExportNodes();
                this.NotifyOfPropertyChange("StartingKp");
                this.NotifyOfPropertyChange("NumberOfWaypoints");
            }
        }

        /// <summary>
        /// End of the station range; it uses the same rebuild and notification order as StartingKp.
        /// </summary>
        public ElleVo.Common.Units.Length EndingKp
        {
            get
            {
                return this.endingKp;
            }
            set
            {
                if (value == this.endingKp)
                {
                    return;
                }

                this.endingKp = value;
                this.UpdateExportNodes();
                this.NotifyOfPropertyChange("EndingKp");
                this.NotifyOfPropertyChange("NumberOfWaypoints");
            }
        }

        public ElleVo.Common.Units.Length MidOrdinate
        {
            get
            {
                return this.midOrdinate;
            }
            set
            {
                // Values are clamped to 0.1–10 m, so 25 m is stored as 10 m and 0.01 m as 0.1 m;
                // unlike the KP setters, this setter rebuilds even when the value is unchanged.
                this.midOrdinate = value.Clamp(ElleVo.Common.Units.Length.FromMetres(0.1), ElleVo.Common.Units.Length.FromMetres(10));
                this.UpdateExportNodes();
                this.NotifyOfPropertyChange("MidOrdinate");
                this.NotifyOfPropertyChange("NumberOfWaypoints");
            }
        }

        /// <summary>
        /// Shows the mid-ordinate setting only when the route has at least one segment with a
        /// non-zero bulge; a null route gives Collapsed.
        /// </summary>
        public Visibility MidOrdinateVisibility
        {
            get => this.layback.Route?.Segments.Any(i => i.Bulge != 0)
                    == true ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Counts the private export list, so it stays zero until a rebuild produces nodes.
        /// </summary>
        public int NumberOfWaypoints
        {
            get
            {
                return this.exportNodes.Count;
            }
        }

        public BindableCollection<IHorizontalCrs> AvailableHorizontalCRSs { get; }

        /// <summary>
        /// Changing the output CRS does not rebuild the nodes; it affects only file names, file
        /// formatters and CanExportToFile.
        /// </summary>
        public IHorizontalCrs HorizontalCrs { get; set; }

        /// <summary>
        /// Returns the selected CRS when it is geographic, the geographic base when it is
        /// projected, or null for any other CRS type; AutoTrack output uses it.
        /// </summary>
        private IGeographic2DCrs GetGeographic2DCrsFromSelected()
        {
            switch (this.HorizontalCrs)
            {
                case Geographic2DCrs geographic2DCrs:
                    return geographic2DCrs;
                case ProjectedCrs projectedCrsto3D:
                    return projectedCrsto3D.SourceGeographic2DCrs;
                default:
                    return null;
            }
        }

        private void UpdateExportNodes()
        {
            // Both lists are emptied first, so any early return below leaves nothing to export and
            // the commands disabled.
            this.exportNodes?.Clear();
            this.ExportNodes.Clear();

            IList<PolylineNodeR> laybackNodes = this.layback.LaybackNodes;
            var routeSegments = this.layback.Route?.Segments;

            // Each branch passes its algorithm to RouteHelpers.GetLaybackNodes along with the
            // layback segments, run-in and run-out; unrecognised values are treated as Zero, and a
            // missing route yields null.
            switch (this.LaybackRouteAlgorithm)
            {
                case LaybackRouteAlgorithm.LaybackApex:
                    laybackNodes = routeSegments == null ? null : RouteHelpers.GetLaybackNodes(routeSegments, this.layback.LaybackValueModel.GetLaybackSegments(), layback.RunIn, layback.RunOut, LaybackRouteAlgorithm.LaybackApex);
                    break;
                case LaybackRouteAlgorithm.OrdinateToRoute:
                    laybackNodes = routeSegments == null ? null : RouteHelpers.GetLaybackNodes(routeSegments, this.layback.LaybackValueModel.GetLaybackSegments(), layback.RunIn, layback.RunOut, LaybackRouteAlgorithm.OrdinateToRoute);
                    break;
                case LaybackRouteAlgorithm.Survey:
                    laybackNodes = routeSegments == null ? null : RouteHelpers.GetLaybackNodes(routeSegments, this.layback.LaybackValueModel.GetLaybackSegments(), layback.RunIn, layback.RunOut, LaybackRouteAlgorithm.Survey);
                    break;
                case LaybackRouteAlgorithm.Zero:
                default:
                    laybackNodes = routeSegments == null ? null : RouteHelpers.GetLaybackNodes(routeSegments, this.layback.LaybackValueModel.GetLaybackSegments(), layback.RunIn, layback.RunOut, LaybackRouteAlgorithm.Zero);
                    break;
            }

            // Without a route or layback nodes, the rebuild ends with both lists empty.
            if (laybackNodes == null || laybackNodes.Count == 0)
            {
                return;
            }

            var polyLineEntity = new PolylineEntity(laybackNodes, false);

            // Flattening uses MidOrdinate, which MidOrdinateVisibility shows only for routes that
            // have bulged segments.
            var flattenedPolyline = polyLineEntity.Flatten(this.MidOrdinate).ToList();

            // Export nodes are generated only when the guidance target is an IGuidanceRoute, whose
            // segments supply the stations between StartingKp and EndingKp; otherwise both lists
            // stay empty.
            if (this.layback.LaybackGuidance.ToItem is IGuidanceRoute guidRoute)
            {
                this.exportNodes = ExportHelper.GenerateExportNodes(flattenedPolyline, guidRoute.Segments, this.StartingKp, this.EndingKp);
                // ExportNodes is refilled in place, so the bound collection instance never
                // changes.
                this.ExportNodes.AddRange(this.exportNodes.Select(i => new ExportNodeViewModel(i)));
            }
        }

        /// <summary>
        /// The command is created on first access and then cached; CanExportToDevice decides
        /// whether it can run.
        /// </summary>
        public ICommand ExportToDeviceCommand
        {
            get
            {
                if (this.exportToDeviceCommand == null)
                {
                    this.exportToDeviceCommand = new RelayCommand(
                        param => this.ExportToDevice(),
                        param => this.CanExportToDevice());
                }

                return this.exportToDeviceCommand;
            }
        }

        /// <summary>
        /// Requires a selected device and at least one export node; CreateSurveyLineCommand uses
        /// the same check.
        /// </summary>
        private bool CanExportToDevice()
        {
            return this.Device != null && this.exportNodes.Count > 0;
        }

        public Task ExportToDevice()
        {
            return this.DoExportToDevice();
        }

        public ICommand CreateSurveyLineCommand
        {
            get
            {
                if (this.createSurveyLineCommand == null)
                {
                    this.createSurveyLineCommand = new DelegateResultCommand(CreateSurveyLine, this.CanExportToDevice);
                }

                return this.createSurveyLineCommand;
            }
        }

        /// <summary>
        /// An iterator, so nothing runs until the command enumerates it. It yields the survey-line
        /// processor's results, or nothing when that processor is not registered, there are no
        /// nodes, or the processor rejects the polyline.
        /// </summary>
        public IEnumerable<IResult> CreateSurveyLine()
        {
            var surveyLineProcessorId = new Guid("085082B7-B5FF-4EE6-8113-F2332626F796");

            // Picks the registered IProcessPolyline whose Id matches the fixed identifier above.
            var processor = IoC.GetAll<IProcessPolyline>().FirstOrDefault(i => i.Id == surveyLineProcessorId);
            if (processor != null)
            {
                if (!this.exportNodes.Any())
                {
                    yield break;
                }

                var polylinePoints = new List<PolylineNodeR>(exportNodes.Count);
                // Each node's geographic position is converted to projected coordinates, with
                // easting as X and northing as Y.
                polylinePoints.AddRange(
                    this.exportNodes.Select(item => item.Geographic2D)
                    .Select(i => i.ToProjected2D())
                    .Select(proj2D => new PolylineNodeR() { X = proj2D.Easting.Projected2DValue, Y = proj2D.Northing.Projected2DValue }));

                var exportPolyline = new PolylineEntity(polylinePoints, false);

                // When the processor declines the polyline, no results are produced.
                if (!processor.CanProcess(exportPolyline))
                {
                    yield break;
                }

                foreach (IResult result in processor.Process(exportPolyline))
                {
                    yield return result;
                }
            }
        }

        /// <summary>
        /// Takes CsvGrid, CsvGeographic or AutoTrack as its parameter, and CanExportToFile checks
        /// it.
        /// </summary>
        public ICommand ExportToFileCommand
        {
            get
            {
                if (this.exportToFileCommand == null)
                {
                    this.exportToFileCommand = new RelayCommand<string>(this.ExportToFile, this.CanExportToFile);
                }

                return this.exportToFileCommand;
            }
        }

        /// <summary>
        /// Builds the suggested file name from the format, route, export settings and CRS. For
        /// example, CsvGrid gives
        /// Grid_&lt;route&gt;_MO(&lt;mid&gt;)_RI(&lt;run-in&gt;)_RO(&lt;run-out&gt;)_StartKP(&lt;start&gt;)_EndKP(&lt;end&gt;)_&lt;crs&gt;.csv,
        /// and each MO, RI or RO part is left out when that length equals Length.Empty.
        /// </summary>
        private string FormatDefaultFileName(string param)
        {
            StringBuilder result = new StringBuilder();

            switch (param)
            {
                case CsvGrid:
                    result.Append("Grid_");
                    break;
                case CsvGeographic:
                    result.Append("Geo_");
                    break;
                case AutoTrack:
                    result.Append("AutoTrack_");
                    break;
                default:
                    break;
            }

            // Reads layback.Route.Name directly, so the layback must have a route here.
            result.Append(this.layback.Route.Name);

            if (this.MidOrdinate != Common.Units.Length.Empty)
            {
                result.AppendFormat("_MO({0})", this.MidOrdinate.ToDistanceString());
            }

            if (layback.RunIn != Common.Units.Length.Empty)
            {
                result.AppendFormat("_RI({0})", layback.RunIn.ToDistanceString());
            }

            if (layback.RunOut != Common.Units.Length.Empty)
            {
                result.AppendFormat("_RO({0})", layback.RunOut.ToDistanceString());
            }

            result.Append("_StartKP(" + this.StartingKp.ToProjected2DString() + ")");
            result.Append("_EndKP(" + this.EndingKp.ToProjected2DString() + ")");
            // The CRS name goes through FileHelpers.MakeValidFileName before it is appended.
            result.Append("_" + FileHelpers.MakeValidFileName(this.HorizontalCrs.CrsName, '_'));

            // An unrecognised parameter gets neither a prefix nor an extension.
            switch (param)
            {
                case CsvGrid:
                    result.Append(".csv");
                    break;
                case CsvGeographic:
                    result.Append(".csv");
                    break;
                case AutoTrack:
                    result.Append(".txt");
                    break;
                default:
                    break;
            }

            return result.ToString();
        }

        /// <summary>
        /// Returns false when there are no nodes or the parameter is unknown. Both CSV formats need
        /// a projected CRS, while AutoTrack accepts a geographic CRS and otherwise needs a
        /// projected one; so a geographic CRS enables AutoTrack but disables both CSV exports.
        /// </summary>
        public bool CanExportToFile(string param)
        {
            if (this.exportNodes.Count == 0)
                return false;

            switch (param)
            {
                case CsvGrid:
                case CsvGeographic:
                    return (this.HorizontalCrs.IsProjcted2D);
                case AutoTrack:
                    if (!this.HorizontalCrs.IsGeographic2D)
                    {
                        return this.HorizontalCrs.IsProjcted2D;
                    }
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Sets up the save dialog and formatter for the chosen format, writes the nodes to the
        /// chosen file and offers to open it; any exception is shown in an error message box and
        /// does not leave the command.
        /// </summary>
        private void ExportToFile(string param)
        {
            try
            {
                var fd = new SaveFileDialog();
                fd.FileName = FormatDefaultFileName(param);

                IRouteFormatter formatter = null;

                switch (param)
                {
                    case CsvGrid:
                        fd.Title = "Save CSV (Grid)";
                        fd.DefaultExt = ".csv";
                        fd.Filter = "Export file (*.csv)|*.csv";

                        // Grid output reprojects from the working CRS's geographic base to the
                        // selected projected CRS, in that CRS's unit of measure; a selection that
                        // is not a ProjectedCrs throws, and the catch shows the message.
                        if (HorizontalCrs is ProjectedCrs outputProjectedCrs)
                        {
                            var reprojector = ReprojectorFactory.CreateFromCrs(ElleVo.Geodetics.Geodesy.Instance.Working.SourceGeographic2DCrs, outputProjectedCrs, ElleVo.Geodetics.Geodesy.Instance) as IReprojector<Geographic2D, Projected2D>;
                            formatter = new CsvGridFormatter(reprojector, outputProjectedCrs.UoM);
                        }
                        else
                        {
                            throw new ArgumentException("Output CRS must be a Projected2D CRS");
                        }

                        break;
                    case CsvGeographic:
                        fd.Title = "Save CSV (Geographic)";
                        fd.DefaultExt = ".csv";
                        fd.Filter = "Export file (*.csv)|*.csv";

                        // Geographic CSV is written in the geographic base of the selected
                        // projected CRS, reprojected from the working CRS's geographic base, using
                        // the projected CRS's unit of measure.
                        if (HorizontalCrs is ProjectedCrs outputProjectedCrstoGeo)
                        {
                            var outputGeoCrs = outputProjectedCrstoGeo.SourceGeographic2DCrs;
                            var reprojector = ReprojectorFactory.CreateFromCrs(ElleVo.Geodetics.Geodesy.Instance.Working.SourceGeographic2DCrs, outputGeoCrs, ElleVo.Geodetics.Geodesy.Instance) as IReprojector<Geographic2D, Geographic2D>;
                            formatter = new CsvGeoFormatter(reprojector, outputProjectedCrstoGeo.UoM);
                        }
                        else
                        {
                            throw new ArgumentException("Output CRS must be a Projected2D CRS");
                        }

                        break;
                    case AutoTrack:
                        fd.Title = "Save Kongsberg AutoTrack File";
                        fd.DefaultExt = ".txt";
                        fd.Filter = "Export file (*.txt)|*.txt";

                        // AutoTrack takes the route name and the geographic CRS derived from the
                        // selection, which is null for CRS types that are neither geographic nor
                        // projected.
                        var geographic2DCrs = GetGeographic2DCrsFromSelected();

                        formatter = new KongsbergAutoTrack(this.layback.Route.Name, geographic2DCrs);
                        break;
                    default:
                        break;
                }

                // Cancelling or closing the dialog returns without writing anything.
                if (fd.ShowDialog() != true)
                {
                    return;
                }

                var filename = fd.FileName;

                // The using block disposes the exporter before the prompt below, so the writer is
                // finished before the file is offered for viewing.
                using (var exporter = new FileRouteExporter(filename))
                {
                    // This route carries only a name, the route name with -Layback appended; the
                    // waypoints come from exportNodes.
                    IRoute exportRoute = new Route()
                    {
                        Name = this.layback.Route.Name + "-Layback",
                    };

                    exporter.Export(exportRoute, this.exportNodes, formatter);
                }

                // Answering Yes passes the file path to Process.Start for viewing.
                if (MessageBoxResult.Yes == MessageBox.Show("Exported to " + filename + ". Do you wish to open the file for viewing?", "File Exported", MessageBoxButton.YesNo, MessageBoxImage.Information))
                {
                    Process.Start(filename);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Always enabled; it closes the screen with a true result.
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                if (this.okCommand == null)
                {
                    this.okCommand = new RelayCommand(
                        param => this.OnOk(),
                        param => true);
                }

                return this.okCommand;
            }
        }

        private void OnOk()
        {
            TryClose(true);
        }

        /// <summary>
        /// Always enabled; it closes the screen with a false result.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (this.cancleCommand == null)
                {
                    this.cancleCommand = new RelayCommand(
                        param => this.OnCancel(),
                        param => true);
                }

                return this.cancleCommand;
            }
        }

        private void OnCancel()
        {
            TryClose(false);
        }
    }
}
