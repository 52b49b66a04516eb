/*
 * Builds a per-point table describing a route, for display and for CSV export.
 * RouteInformationViewModel turns nodes into segments, fills in stations along them when needed,
 * and sets column headers for grid or geographic display. It then walks the segments, adding one
 * row per boundary point and per curve PI. Each row is a RouteInformationItemViewModel that also
 * gathers SegmentDetail entries linking it to the segment view models that start, end or define a
 * curve at it. RouteInformationTableViewModel holds the rows, opens a popup window for the
 * selected row, and writes headers and rows as CSV.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.NavViewCore.Routes.ViewModels
{
    /// <summary>
    /// Links a table row to a segment view model. Description says how the row relates to that
    /// segment: "At start of", "At end of" or "Curve".
    /// </summary>
    public class SegmentDetail
    {
        public string Description { get; set; }
        public object DetailViewModel { get; set; }
    }

    /// <summary>
    /// One table row. Easting1/Northing1 hold a point on the route along with its Station, while
    /// Easting2/Northing2 and Radius are filled only for a curve's PI row. In geographic display,
    /// Easting1/Easting2 hold latitude and Northing1/Northing2 hold longitude.
    /// </summary>
    public class RouteInformationItemViewModel : Screen
    {
        public RouteInformationItemViewModel()
        {
            SegmentDetails = new List<SegmentDetail>();
            DisplayName = Name;
        }

        public string Name { get; set; }
        public string Easting1 { get; set; }
        public string Northing1 { get; set; }
        public string Easting2 { get; set; }
        public string Northing2 { get; set; }
        public string Radius { get; set; }
        public string Station { get; set; }
        public List<SegmentDetail> SegmentDetails { get; private set; }

        /// <summary>
        /// Appends the detail and returns the same row, so calls chain onto a newly created row.
        /// One row can gather several details, such as the end of one segment and the start of the
        /// next.
        /// </summary>
        public RouteInformationItemViewModel WithSegmentDetail(SegmentDetail item)
        {
            SegmentDetails.Add(item);
            return this;
        }
    }

    /// <summary>
    /// Column headers are assigned by RouteInformationViewModel, and Items holds the rows in route
    /// order.
    /// </summary>
    public class RouteInformationTableViewModel : IExportCsv
    {
        private RouteInformationItemViewModel selectedItem;

        public string NameHeader { get; set; }
        public string Easting1Header { get; set; }
        public string Northing1Header { get; set; }
        public string Easting2Header { get; set; }
        public string Northing2Header { get; set; }
        public string RadiusHeader { get; set; }
        public string StationHeader { get; set; }

        public IList<RouteInformationItemViewModel> Items { get; set; }

        public RouteInformationItemViewModel SelectedItem
        {
            get => selectedItem;
            // A new selection first closes the previous row's popup and then opens the new one.
            // Assigning the same row again does nothing.
            set
            {
                if (value != selectedItem)
                {
                    selectedItem?.TryClose();
                    selectedItem = value;
                    // A null selection closes the previous popup and opens none.
                    if (selectedItem != null)
                        ShowPopup(selectedItem);
                }
            }
        }

        /// <summary>
        /// Shows the row view model as a window through the window manager resolved from IoC, kept
        /// off the taskbar.
        /// </summary>
        private void ShowPopup(RouteInformationItemViewModel item)
        {
            var wm = IoC.Get<IWindowManager>();
            wm.ShowWindow(item, null, new Dictionary<string, object> {{"ShowInTaskbar", false}});
        }

        /// <summary>
        /// Writes one header line, then one line per row in table order. Fields are joined with
        /// commas, and a row field that contains a comma, quote or line break is quoted.
        /// </summary>
        public void ExportCsv(StreamWriter writer)
        {
            // Header cells are written without quoting, unlike the row fields below.
            writer.WriteLine(
                $"{NameHeader},{Easting1Header},{Northing1Header},{Easting2Header},{Northing2Header},{RadiusHeader},{StationHeader}");
            // While Items is null, only the header line is written.
            if (Items != null)
            {
                foreach (var vm in Items)
                {
                    writer.WriteLine($"{CsvText.Field(vm.Name)},{CsvText.Field(vm.Easting1)},{CsvText.Field(vm.Northing1)},{CsvText.Field(vm.Easting2)},{CsvText.Field(vm.Northing2)},{CsvText.Field(vm.Radius)},{CsvText.Field(vm.Station)}");
                }
            }
        }
    }

    public class RouteInformationViewModel
    {
        /// <summary>
        /// Returns with TableData left null when there are no node view models. Otherwise each node
        /// view model is copied into a new Node with its name, position and radius, and segments
        /// are built from those in the working CRS.
        /// </summary>
        public RouteInformationViewModel(IEnumerable<NodeViewModel> nodeViewModels, Length initialStation)
        {
            if (!nodeViewModels.Any())
                return;

            var segments =
                RouteHelpers.CreateSegments(
                    nodeViewModels.Select(i => new Node {Name = i.Name, Geographic2D = i.Geographic2D, Radius = i.Radius})
                        .ToList(),
                    Geodesy.Instance.Working);

            // Stations are computed here only when the first node has no scaled station. The
            // running value starts at initialStation, and the value each SetStationData call
            // returns is passed as the start of the next segment, so stations build up along the
            // route.
            if (!nodeViewModels.First().Node.HasScaledStation)
            {
                var currentStation = initialStation;
                foreach (var segment in segments)
                {
                    currentStation = segment.SetStationData(currentStation);
                }
            }

            TableData = new RouteInformationTableViewModel();

            // showGrid chooses projected or geographic coordinate columns from the default
            // coordinate entry preference. showKP chooses kilometre stations with a KP label when
            // the working CRS is metric; otherwise the FP label is used and stations are formatted
            // unconverted.
            var showGrid = CoordinatePreferences.DefaultCoordinateEntryFormat == CoordinateEntryFormat.Grid;
            var showKP = Geodesy.Instance.Working.IsMetric;
            var gridUnit = $"({Length.Projected2DUnit.Symbol})";
            if (showGrid)
            {
                TableData.NameHeader = "Name";
                TableData.Easting1Header = "Easting " + gridUnit;
                TableData.Northing1Header = "Northing " + gridUnit;
                TableData.Easting2Header = "Easting " + gridUnit;
                TableData.Northing2Header = "Northing " + gridUnit;
                TableData.RadiusHeader =  "Radius " + gridUnit;
                TableData.StationHeader = "Station " + (showKP ? "(KP)" : "(FP)");
            }
            else
            {
                // In geographic mode the Easting/Northing columns are relabelled latitude and
                // longitude, while the radius header keeps the projected unit.
                var angularUnit = "(°)";
                TableData.NameHeader = "Name";
                TableData.Easting1Header = "Latitude " + angularUnit;
                TableData.Northing1Header = "Longitude " + angularUnit;
                TableData.Easting2Header = "Latitude " + angularUnit;
                TableData.Northing2Header = "Longitude " + angularUnit;
                TableData.RadiusHeader = "Radius " + gridUnit;
                TableData.StationHeader = "Station " + (showKP ? "(KP)" : "(FP)");
            }

            // Rows are appended in segment order, so the table reads from route start to end.
            var allItemVMs = new List<RouteInformationItemViewModel>();

            // The first row is the start point of the first segment. After this, each segment adds
            // only rows for points after its start, apart from a curve's PC row when its station
            // differs.
            var firstLineSeg = segments.First() as LineSegment;
            allItemVMs.Add(ToRouteInformationItem(firstLineSeg.StartLabel, firstLineSeg.Start,
                firstLineSeg.StationAtStart, showGrid, showKP));

            // A line segment attaches its start detail to the last row, which is its starting
            // point, and adds one row for its end. Adjacent segments therefore share the row where
            // they join.
            foreach (var segment in segments)
            {
                var lineSegment = segment as LineSegment;
                if (lineSegment != null)
                {
                    var segmentViewModel = new LineSegmentViewModel(lineSegment);
                    allItemVMs.Last().WithSegmentDetail(new SegmentDetail
                    {
                        Description = "At start of",
                        DetailViewModel = segmentViewModel
                    });
                    var itemVM = ToRouteInformationItem(lineSegment.EndLabel, lineSegment.End, lineSegment.StationAtEnd, showGrid, showKP)
                        .WithSegmentDetail(new SegmentDetail { Description = "At end of", DetailViewModel = segmentViewModel});
                    allItemVMs.Add(itemVM);
                }
                else
                {
                    // A curve adds a PC row (unless the last row already has the PC station), a PI
                    // row with the radius, and a PT row. Example: line A to PC, curve, then line
                    // PT to B gives rows A, PC, PI, PT, B, where PC and PT each carry details from
                    // two segments.
                    if (segment is CircularCurveSegment curveSegment)
                    {
                        var segmentViewModel = new CircularCurveSegmentViewModel(curveSegment);
                        // When the last row's station text equals the curve's PC station, the
                        // curve starts where the previous segment ended. Its start detail is then
                        // attached to that row instead of adding a duplicate point.
                        if (allItemVMs.Last().Station != segmentViewModel.PCStation)
                        {
                            var itemVmStart = ToRouteInformationItem(curveSegment.StartLabel, curveSegment.CircularCurve.PC,
                                curveSegment.StationAtStart, showGrid, showKP)
                                .WithSegmentDetail(new SegmentDetail {Description = "At start of", DetailViewModel = segmentViewModel});
                            allItemVMs.Add(itemVmStart);
                        }
                        else
                        {
                            allItemVMs.Last().WithSegmentDetail(new SegmentDetail
                            {
                                Description = "At start of",
                                DetailViewModel = segmentViewModel
                            });
                        }

                        // The PI row uses the other overload. It fills the second coordinate pair
                        // and the radius and leaves Station empty.
                        var itemVmPi = ToRouteInformationItem(curveSegment.PILabel, curveSegment.CircularCurve.PI,
                            curveSegment.CircularCurve.Radius, showGrid)
                            .WithSegmentDetail(new SegmentDetail { Description = "Curve", DetailViewModel = segmentViewModel });
                        allItemVMs.Add(itemVmPi);

                        var itemVmEnd = ToRouteInformationItem(curveSegment.EndLabel, curveSegment.CircularCurve.PT,
                            curveSegment.StationAtEnd, showGrid, showKP)
                            .WithSegmentDetail(new SegmentDetail { Description = "At end of", DetailViewModel = segmentViewModel });
                        allItemVMs.Add(itemVmEnd);
                    }
                }
            }

            TableData.Items = allItemVMs;
        }

        /// <summary>
        /// Builds the same table as the other constructor, but takes the nodes directly instead of
        /// copying them out of node view models. Null or empty input leaves TableData null.
        /// </summary>
        public RouteInformationViewModel(IList<Node> nodes, Length initialStation)
        {
            if (nodes == null || nodes.Count() == 0)
                return;

            var segments =
                RouteHelpers.CreateSegments(nodes, Geodesy.Instance.Working);

            // The same station rule applies: stations are filled only when the first node lacks a
            // scaled station, chaining each segment's returned station into the next.
            if (!nodes.First().HasScaledStation)
            {
                var currentStation = initialStation;
                foreach (var segment in segments)
                {
                    currentStation = segment.SetStationData(currentStation);
                }
            }

            TableData = new RouteInformationTableViewModel();

            var showGrid = CoordinatePreferences.DefaultCoordinateEntryFormat == CoordinateEntryFormat.Grid;
            var showKP = Geodesy.Instance.Working.IsMetric;
            var gridUnit = $"({Length.Projected2DUnit.Symbol})";
            if (showGrid)
            {
                TableData.NameHeader = "Name";
                TableData.Easting1Header = "Easting " + gridUnit;
                TableData.Northing1Header = "Northing " + gridUnit;
                TableData.Easting2Header = "Easting " + gridUnit;
                TableData.Northing2Header = "Northing " + gridUnit;
                TableData.RadiusHeader = "Radius " + gridUnit;
                TableData.StationHeader = "Station " + (showKP ? "(KP)" : "(FP)");
            }
            else
            {
                var angularUnit = "(°)";
                TableData.NameHeader = "Name";
                TableData.Easting1Header = "Latitude " + angularUnit;
                TableData.Northing1Header = "Longitude " + angularUnit;
                TableData.Easting2Header = "Latitude " + angularUnit;
                TableData.Northing2Header = "Longitude " + angularUnit;
                TableData.RadiusHeader = "Radius " + gridUnit;
                TableData.StationHeader = "Station " + (showKP ? "(KP)" : "(FP)");
            }

            var allItemVMs = new List<RouteInformationItemViewModel>();

            var firstLineSeg = segments.First() as LineSegment;
            allItemVMs.Add(ToRouteInformationItem(firstLineSeg.StartLabel, firstLineSeg.Start,
                firstLineSeg.StationAtStart, showGrid, showKP));

            foreach (var segment in segments)
            {
                var lineSegment = segment as LineSegment;
                if (lineSegment != null)
                {
                    var segmentViewModel = new LineSegmentViewModel(lineSegment);
                    allItemVMs.Last().WithSegmentDetail(new SegmentDetail
                    {
                        Description = "At start of",
                        DetailViewModel = segmentViewModel
                    });
                    var itemVM = ToRouteInformationItem(lineSegment.EndLabel, lineSegment.End, lineSegment.StationAtEnd, showGrid, showKP)
                        .WithSegmentDetail(new SegmentDetail { Description = "At end of", DetailViewModel = segmentViewModel});
                    allItemVMs.Add(itemVM);
                }
                else
                {
                    if (segment is CircularCurveSegment curveSegment)
                    {
                        var segmentViewModel = new CircularCurveSegmentViewModel(curveSegment);
                        // As above, a matching station merges the curve start into the previous
                        // row instead of adding a new one.
                        if (allItemVMs.Last().Station != segmentViewModel.PCStation)
                        {
                            var itemVmStart = ToRouteInformationItem(curveSegment.StartLabel, curveSegment.CircularCurve.PC,
                                curveSegment.StationAtStart, showGrid, showKP)
                                .WithSegmentDetail(new SegmentDetail {Description = "At start of", DetailViewModel = segmentViewModel});
                            allItemVMs.Add(itemVmStart);
                        }
                        else
                        {
                            allItemVMs.Last().WithSegmentDetail(new SegmentDetail
                            {
                                Description = "At start of",
                                DetailViewModel = segmentViewModel
                            });
                        }

                        var itemVmPi = ToRouteInformationItem(curveSegment.PILabel, curveSegment.CircularCurve.PI,
                            curveSegment.CircularCurve.Radius, showGrid)
                            .WithSegmentDetail(new SegmentDetail { Description = "Curve", DetailViewModel = segmentViewModel });
                        allItemVMs.Add(itemVmPi);

                        var itemVmEnd = ToRouteInformationItem(curveSegment.EndLabel, curveSegment.CircularCurve.PT,
                            curveSegment.StationAtEnd, showGrid, showKP)
                            .WithSegmentDetail(new SegmentDetail { Description = "At end of", DetailViewModel = segmentViewModel });
                        allItemVMs.Add(itemVmEnd);
                    }
                }
            }

            TableData.Items = allItemVMs;
        }

        /// <summary>
        /// Null when the constructor received no nodes; otherwise it holds the headers and every
        /// row.
        /// </summary>
        public RouteInformationTableViewModel TableData { get; private set; }

        /// <summary>
        /// Fills the first coordinate pair and the station. A null point leaves the coordinates
        /// empty but still sets Station. In geographic mode the projected point is converted with
        /// ToGeographic2D. With showKP, a station of 1500 m is converted to kilometres, 1.5 km,
        /// before formatting.
        /// </summary>
        private static RouteInformationItemViewModel ToRouteInformationItem(string name, Projected2D pointOnRoute, Length station, bool showGrid, bool showKP)
        {
            var routeInformationItemViewModel = new RouteInformationItemViewModel {Name = name};
            if (pointOnRoute != null)
            {
                if (showGrid)
                {
                    routeInformationItemViewModel.Easting1 = pointOnRoute.Easting.ToProjected2DValueString();
                    routeInformationItemViewModel.Northing1 = pointOnRoute.Northing.ToProjected2DValueString();
                }
                else
                {
                    var geo2d = pointOnRoute.ToGeographic2D();
                    routeInformationItemViewModel.Easting1 = geo2d.Lat.ToString();
                    routeInformationItemViewModel.Northing1 = geo2d.Lon.ToString();
                }
            }
            routeInformationItemViewModel.Station = showKP ? Station.Format(station.ToUnitType(LengthUoMCode.Kilometre), -1) : Station.Format(station, -1);
            return routeInformationItemViewModel;
        }

        /// <summary>
        /// Fills the second coordinate pair and the radius, and leaves Station empty. With a null
        /// PI the row keeps only its name, because the radius is skipped too.
        /// </summary>
        private RouteInformationItemViewModel ToRouteInformationItem(string name, Projected2D curvePI, Length curveRadius, bool showGrid)
        {
            var routeInformationItemViewModel = new RouteInformationItemViewModel { Name = name };
            if (curvePI != null)
            {
                if (showGrid)
                {
                    routeInformationItemViewModel.Easting2 = curvePI.Easting.ToProjected2DValueString();
                    routeInformationItemViewModel.Northing2 = curvePI.Northing.ToProjected2DValueString();
                }
                else
                {
                    var geo2d = curvePI.ToGeographic2D();
                    routeInformationItemViewModel.Easting2 = geo2d.Lat.ToString();
                    routeInformationItemViewModel.Northing2 = geo2d.Lon.ToString();
                }
                routeInformationItemViewModel.Radius = curveRadius.ToProjected2DValueString();
            }

            return routeInformationItemViewModel;
        }

    }
}
