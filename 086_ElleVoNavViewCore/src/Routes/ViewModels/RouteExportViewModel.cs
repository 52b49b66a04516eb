/*
 * Lets the user export a route's nodes to a file in one of four formats, optionally after turning
 * curves into straight line segments. The constructor fills the format and CRS choices and
 * defaults the CRS to the working one. The bound properties then hold the user's choices until
 * ExportToFile reads them. ExportToFile asks for a path, builds the node list, picks a formatter
 * from the selected type and CRS, and writes either through FileRouteExporter or, for RTZ,
 * straight to a file stream. Errors raised anywhere on that path are caught and shown in a message
 * box rather than propagated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Geodetics.Models;
using ElleVo.NavViewCore.Routes.Rtz;
using Microsoft.Win32;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxImage = ElleVo.Framework.MessageBoxImage;
using MessageBoxResult = ElleVo.Framework.MessageBoxResult;

namespace ElleVo.NavViewCore.Routes.ViewModels
{
    public class RouteExportViewModel : Screen
    {
        private bool flattenCurves;
        private ICommand exportToFileCommand;

        /// <summary>
        /// Pairs each output type with its display label. A new sequence is produced on each read,
        /// and the constructor copies it once into OutputTypeOptions for binding.
        /// </summary>
        public static IEnumerable<Tuple<OutputFileType, string>> OutputFileTypeOptions
        {
            get
            {
                yield return Tuple.Create(OutputFileType.CsvGrid, "CSV (grid)");
                yield return Tuple.Create(OutputFileType.CsvGeographic, "CSV (geo)");
                yield return Tuple.Create(OutputFileType.NavipacRln, "Navipac (.rln)");
                yield return Tuple.Create(OutputFileType.Rtz, "Route Exchange Format (*.rtz)");
            }
        }

        public RouteExportViewModel(IRoute route)
        {
            OutputTypeOptions = new BindableCollection<Tuple<OutputFileType, string>>(OutputFileTypeOptions);

            Route = route;
            // HasCurves is true when at least one node has a radius. It is computed once here and,
            // being get-only, is not refreshed if the route changes later.
            HasCurves = route.Nodes.Any(i => i.HasRadius);
            HasCurvesVisibility = HasCurves ? Visibility.Visible : Visibility.Visible;
            AvailableHorizontalCRSs = new BindableCollection<IHorizontalCrs>(Geodesy.Instance.AllAvailableHorizontalCrs);
            HorizontalCrs = Geodesy.Instance.Working;

            // The default mid-ordinate distance is 0.1 m, passed to curve flattening when
            // FlattenCurves is set.
            MidOrdinateDistance = Length.FromMetres(0.1);
        }

        public IRoute Route { get; }
        public bool HasCurves { get; }


        public enum OutputFileType
        {
            CsvGrid,
            CsvGeographic,
            NavipacRln,
            Rtz
        }

        public BindableCollection<Tuple<OutputFileType, string>> OutputTypeOptions { get; }
        public OutputFileType SelectedOutputType { get; set; }
        public BindableCollection<IHorizontalCrs> AvailableHorizontalCRSs { get; }
        public IHorizontalCrs HorizontalCrs { get; set; }

        public bool FlattenCurves
        {
            get => flattenCurves;
            // Both notifications are needed because MidOrdinateDistanceVisibility is computed from
            // FlattenCurves and has no setter of its own to raise a change.
            set
            {
                if (flattenCurves == value) return;
                flattenCurves = value;
                NotifyOfPropertyChange(nameof(FlattenCurves));
                NotifyOfPropertyChange(nameof(MidOrdinateDistanceVisibility));
            }
        }

        public Length MidOrdinateDistance { get; set; }

        public Visibility HasCurvesVisibility { get; }

        public Visibility MidOrdinateDistanceVisibility => FlattenCurves ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// A geographic CRS is returned as is, a projected CRS yields its source geographic CRS,
        /// and any other CRS type yields null.
        /// </summary>
        private IGeographic2DCrs GetGeographic2DCrsFromSelected()
        {
            switch (HorizontalCrs)
            {
                case Geographic2DCrs geoCrs:
                    return geoCrs;
                case ProjectedCrs projCrs:
                    return projCrs.SourceGeographic2DCrs;
                default:
                    return null;
            }
        }

        public ICommand ExportToFileCommand
        {
            // The command is created on first read and reused afterwards. Its can-execute check is
            // CanExportToFile, so the selected type and CRS decide whether it is enabled.
            get
            {
                if (exportToFileCommand == null)
                {
                    exportToFileCommand = new RelayCommand(param =>
                    {
                        ExportToFile();
                    }, param => CanExportToFile());
                }

                return exportToFileCommand;
            }
        }

        /// <summary>
        /// A route with no nodes can never be exported. With nodes, the two CSV formats and Navipac
        /// return true only when the selected CRS reports IsProjcted2D, and RTZ always returns true.
        /// </summary>
        public bool CanExportToFile()
        {
            if (!Route.Nodes.Any())
                return false;

            switch (SelectedOutputType)
            {
                case OutputFileType.CsvGrid:
                case OutputFileType.CsvGeographic:
                case OutputFileType.NavipacRln:
                    return HorizontalCrs.IsProjcted2D;
                case OutputFileType.Rtz:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Both CSV types share the ".csv" extension. An enum value outside the four cases throws.
        /// </summary>
        private static string GetDefaultExtension(OutputFileType value)
        {
            switch (value)
            {
                case OutputFileType.CsvGrid:
                case OutputFileType.CsvGeographic:
                    return ".csv";
                case OutputFileType.NavipacRln:
                    return ".rln";
                case OutputFileType.Rtz:
                    return ".rtz";
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }

        private void ExportToFile()
        {
            try
            {
                // The suggested name is the route name plus the extension, so a route named Main
                // exported as RTZ is offered as Main.rtz.
                var dlg = new SaveFileDialog
                {
                    FileName = Route.Name + GetDefaultExtension(SelectedOutputType),
                    DefaultExt = GetDefaultExtension(SelectedOutputType)
                };
                IRouteFormatter formatter = null;

                // Closing or cancelling the dialog ends the export with no file written and no
                // message shown.
                if (!dlg.ShowDialog().GetValueOrDefault())
                    return;

                var fileName = dlg.FileName;
                var exportNodes = new List<ExportNode>();

                // Flattening rebuilds segments in the working CRS and keeps only the resulting
                // line segments. Each segment's end is the next one's start, so the first segment
                // adds both points and later ones only their end. Segments A-B, B-C, C-D give
                // nodes A, B, C, D with no repeats.
                if (FlattenCurves)
                {
                    var allNodes = Route.Nodes.ToList();
                    var allSegments = RouteHelpers.CreateSegments(allNodes, Geodesy.Instance.Working);
                    var allNodesFlattened = RouteHelpers.FlattenCurves(allSegments, MidOrdinateDistance, Length.Empty);

                    var isFirst = true;
                    foreach (var segment in allNodesFlattened.OfType<LineSegment>())
                    {
                        if (isFirst)
                        {
                            exportNodes.Add(new ExportNode{ Geographic2D = segment.Start.ToGeographic2D() });
                            exportNodes.Add(new ExportNode { Geographic2D = segment.End.ToGeographic2D() });
                            isFirst = false;
                        }
                        else
                        {
                            exportNodes.Add(new ExportNode { Geographic2D = segment.End.ToGeographic2D() });
                        }
                    }
                }
                else
                {
                    // Without flattening, each route node is converted one to one, keeping the
                    // stored node order.
                    exportNodes = Route.Nodes.Select(ExportNode.Create).ToList();
                }

                // The CSV and Navipac branches need a projected CRS and throw otherwise. The throw
                // is caught below and its message is shown to the user.
                switch (SelectedOutputType)
                {
                    case OutputFileType.CsvGrid:
                        if(!(HorizontalCrs is ProjectedCrs projectedCrsGrid))
                            throw new ArgumentException("Output CRS must be a Projected2D CRS");

                        // Coordinates are reprojected from the working CRS's geographic base into
                        // the chosen projected CRS and written in that CRS's unit of measure.
                        formatter = new CsvGridFormatter(ReprojectorFactory.CreateFromCrs(
                            Geodesy.Instance.Working.SourceGeographic2DCrs,
                            projectedCrsGrid,
                            Geodesy.Instance) as IReprojector<Geographic2D, Projected2D>, 
                            projectedCrsGrid.UoM);
                        break;
                    case OutputFileType.CsvGeographic:
                    {
                        if(!(HorizontalCrs is ProjectedCrs projectedCrs))
                            throw new ArgumentException("Output CRS must be a Projected2D CRS");

                        // Geographic CSV reprojects into the projected CRS's own geographic base
                        // rather than into its grid, while still passing the projected CRS's unit.
                        var geo2dCrs = projectedCrs.SourceGeographic2DCrs;
                        formatter = new CsvGeoFormatter(ReprojectorFactory.CreateFromCrs(
                            Geodesy.Instance.Working.SourceGeographic2DCrs,
                            geo2dCrs,
                            Geodesy.Instance) as IReprojector<Geographic2D, Geographic2D>, projectedCrs.UoM);
                        break;
                    }
                    case OutputFileType.NavipacRln:
                        if(!(HorizontalCrs is ProjectedCrs projectedCrsRln))
                            throw new ArgumentException("Output CRS must be a Projected2D CRS");

                        formatter = new NavipacRln(ReprojectorFactory.CreateFromCrs(
                            Geodesy.Instance.Working.SourceGeographic2DCrs,
                            projectedCrsRln,
                            Geodesy.Instance) as IReprojector<Geographic2D, Projected2D>, 
                            projectedCrsRln.UoM);
                        break;
                    case OutputFileType.Rtz:
                        // The output geographic CRS is the selected projected CRS's base, else the
                        // selected CRS if it is geographic, else the working CRS's base.
                        var selectedGeog2DCrs =
                            (HorizontalCrs as ProjectedCrs)?.SourceGeographic2DCrs
                            ?? HorizontalCrs as Geographic2DCrs ?? Geodesy.Instance.Working.SourceGeographic2DCrs;

                        // A reprojector is built only when the target code differs from the
                        // working geographic code. When they match, null is passed.
                        IReprojector<Geographic2D, Geographic2D> reprojector = null;
                        if (selectedGeog2DCrs.CrsCode != Geodesy.Instance.Working.Geog2DCrsCode)
                        {
                            reprojector = ReprojectorFactory.CreateFromCrs(Geodesy.Instance.Working.SourceGeographic2DCrs, selectedGeog2DCrs,
                                Geodesy.Instance) as IReprojector<Geographic2D, Geographic2D>;
                        }

                        // File.Create truncates any existing file, so no old bytes remain after
                        // the new content.
                        using (var fs = File.Create(fileName))
                        {
                            Route.ToRtzStream(fs, exportNodes, reprojector);
                        }
                        
                        // RTZ returns here, so it skips FileRouteExporter and the open-file prompt
                        // that follow.
                        return;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(SelectedOutputType), SelectedOutputType, null);
                }

                // The other three formats are written here. The formatter is always set at this
                // point, since every other switch branch throws or returns.
                using (var exporter = new FileRouteExporter(fileName))
                {
                    exporter.Export(Route, exportNodes, formatter);
                }

                // Answering Yes passes the written path to Process.Start to open it.
                if (MessageBoxResult.Yes == MessageBox.Show($"Exported to {fileName}. Do you wish to open the file for viewing?", "File Exported", MessageBoxButton.YesNo, MessageBoxImage.Question))
                {
                    System.Diagnostics.Process.Start(fileName);
                }
            }
            catch (Exception exception)
            {
                // Any exception, including the CRS checks above and file errors, ends up as one OK
                // message carrying the exception's text.
                MessageBox.Show(exception.Message, "Error", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Runs the same export as the command, but without checking CanExportToFile and without
        /// closing the screen.
        /// </summary>
        public void Ok()
        {
            ExportToFile();
        }

        public void Cancel()
        {
            // Closes the screen with a false result without exporting.
            TryClose(false);
        }
    }
}
