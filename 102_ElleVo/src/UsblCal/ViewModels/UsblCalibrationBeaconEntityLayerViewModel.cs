/*
 * Draws one station's beacon observations from a USBL calibration on a map layer, together with
 * the starting and computed beacon positions. The UsblCalibration setter wires the calibration's
 * events. Changed triggers a full clear-and-rebuild, EpochAdded and EpochsAdded append symbols
 * without clearing, and CalibrationUnloaded empties the layer. Each epoch symbol is a circle when
 * used and a faded X otherwise. Each carries a SelectableEpoch, whose menu actions raise Changed
 * and so redraw this layer. Appends are handed to the dispatcher without blocking the caller.
 */
namespace ElleVo.UsblCal.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Xml.Linq;
    using Common;
    using Common.Events;
    using Common.Extensions;
    using ElleVo.Maps;
    using ElleVo.Maps.ViewModels;
    using Models;

    /// <summary>
    /// A MapEntityLayerViewModel that renders the beacon observations of a usbl calibration.
    /// </summary>
    public class UsblCalibrationBeaconEntityLayerViewModel : MapEntityLayerViewModel
    {
        /// <summary>
        /// A full rebuild draws only the epochs whose station Id equals this station's Id.
        /// </summary>
        private StationDataConfig station;
        private UsblCalibration usblCalibration;

        public UsblCalibrationBeaconEntityLayerViewModel(UsblCalibration usblCalibration, StationDataConfig station,
            MapEntityLayer layer, XElement configElement = null)
                : base(layer)
        {
            // station is assigned before UpdateObservations reads station.Id. The calibration must
            // be non-null here, because UpdateObservations reads its Epochs and SelectedBeacon.
            this.station = station;
            this.UsblCalibration = usblCalibration;
            // Hit testing is enabled so that symbols can be picked and their SelectableEpoch menus
            // opened.
            this.EntityLayer.IsHitTestVisible = true;
            this.UpdateObservations();
            this.FromXElement(configElement);
            EntityLayer.Render();
        }

        [Browsable(false)]
        public UsblCalibration UsblCalibration
        {
            get => usblCalibration;

            set
            {
                // Assigning the same instance again does nothing, which keeps the handlers from
                // being subscribed twice.
                if (usblCalibration != value)
                {
                    if (usblCalibration != null)
                    {
                        // Handlers come off the old calibration before the swap, so it can no
                        // longer redraw this layer. Setting null, as Dispose does, only detaches
                        // them.
                        usblCalibration.Changed -= OnUsblCalibrationsChanged;
                        usblCalibration.EpochAdded -= OnEpochAdded;
                        usblCalibration.EpochsAdded -= OnEpochsAdded;
                        usblCalibration.CalibrationUnloaded -= OnCalibrationUnloaded;
                    }

                    usblCalibration = value;

                    if (usblCalibration != null)
                    {
                        usblCalibration.Changed += OnUsblCalibrationsChanged;
                        usblCalibration.EpochAdded += OnEpochAdded;
                        usblCalibration.EpochsAdded += OnEpochsAdded;
                        usblCalibration.CalibrationUnloaded += OnCalibrationUnloaded;
                    }
                }
            }
        }

        private void OnCalibrationUnloaded(object sender, EventArgs e)
        {
            // Removes every entity, including the starting and computed beacon markers, and leaves
            // an empty layer.
            entityLayer.Clear();
            EntityLayer.Render();
        }

        private void OnEpochsAdded(object sender, EventArgs<IEnumerable<UsblEpoch>> e)
        {
            this.AddObservations(e.Value);
        }

        private void OnEpochAdded(object sender, EventArgs<UsblEpoch> e)
        {
            this.AddObservation(e.Value);
        }

        private void OnUsblCalibrationsChanged(object sender, EventArgs e)
        {
            // The rename and rebuild are handed to the layer's dispatcher at Background priority.
            currentDispatcher.InvokeIfRequired(() =>
            {
                // The layer name follows the calibration name: a calibration named Cal1 gives Cal1
                // Beacon. The name is only reassigned when it differs.
                if ($"{usblCalibration.Name} Beacon" != this.EntityLayer.Name)
                {
                    entityLayer.LayerName = $"{usblCalibration.Name} Beacon";
                }

                this.UpdateObservations();
                EntityLayer.Render();
            }, DispatcherPriority.Background);
        }

        private void AddObservation(UsblEpoch epoch)
        {
            // Appends one symbol without clearing the layer and then renders. Every epoch passed
            // here is drawn, whatever its station.
            currentDispatcher.InvokeWithoutBlocking(() =>
            {
                var symbol = new MapSymbolEntity(entityLayer.Map)
                {
                    Origin = Projection.ProjectToMap(epoch.BeaconGeo2D),
                };

                // Epochs with no station fall back to gray.
                var color = epoch.Station?.Color ?? Colors.Gray;

                symbol.Foreground = new SolidColorBrush(color);
                // The stroke is a frozen copy of the brush, which cannot be modified afterwards.
                symbol.Stroke = new SolidColorBrush(color).GetAsFrozen() as SolidColorBrush;
                symbol.SymbolType = epoch.IsUsed ? EntitySymbolType.Circle : EntitySymbolType.X;
                symbol.MinimumScale = 0.005;
                // Rejected epochs are drawn as an X at 35% opacity, and used epochs as an opaque
                // circle.
                symbol.Opacity = epoch.IsUsed ? 1.0 : 0.35;
                symbol.ISelectable = new SelectableEpoch(epoch, entityLayer.Map, usblCalibration);

                AddMapEntity(symbol);
                EntityLayer.Render();
            });
        }

        private void AddObservations(IEnumerable<UsblEpoch> epochs)
        {
            // Builds the same symbol as AddObservation for each epoch, but calls Render once after
            // the whole batch instead of once per epoch.
            currentDispatcher.InvokeWithoutBlocking(() =>
            {
                foreach (var epoch in epochs)
                {
                    var symbol = new MapSymbolEntity(entityLayer.Map)
                    {
                        Origin = Projection.ProjectToMap(epoch.BeaconGeo2D),
                    };

                    var color = epoch.Station?.Color ?? Colors.Gray;

                    symbol.Foreground = new SolidColorBrush(color);
                    symbol.Stroke = new SolidColorBrush(color).GetAsFrozen() as SolidColorBrush;
                    symbol.SymbolType = epoch.IsUsed ? EntitySymbolType.Circle : EntitySymbolType.X;
                    symbol.MinimumScale = 0.005;
                    symbol.Opacity = epoch.IsUsed ? 1.0 : 0.35;
                    symbol.ISelectable = new SelectableEpoch(epoch, entityLayer.Map, usblCalibration);

                    AddMapEntity(symbol);
                }

                EntityLayer.Render();
            });
        }

        private void UpdateObservations()
        {
            // The elapsed time of the rebuild goes only to the trace output.
            Trace.WriteLine("Updating usbl cal map observations");

            // Clearing first makes this a full rebuild. It also removes the beacon markers, which
            // PlotBoxinResultStation draws again next.
            entityLayer.Clear();
            entityLayer.IsHitTestVisible = true;

            var sw = new Stopwatch();
            sw.Start();

            this.PlotBoxinResultStation(usblCalibration);
            // Epochs without a station match no station and are skipped here.
            foreach (var epoch in usblCalibration.Epochs.Where(s => s.Station?.Id == station.Id))
            {
                var symbol = new MapSymbolEntity(entityLayer.Map)
                {
                    Origin = Projection.ProjectToMap(epoch.BeaconGeo2D),
                };

                var color = epoch.Station?.Color ?? Colors.Gray;

                symbol.Foreground = new SolidColorBrush(color);
                symbol.Stroke = new SolidColorBrush(color);
                symbol.SymbolType = epoch.IsUsed ? EntitySymbolType.Circle : EntitySymbolType.X;
                symbol.MinimumScale = 0.005;
                symbol.Opacity = epoch.IsUsed ? 1.0 : 0.35;
                symbol.ISelectable = new SelectableEpoch(epoch, entityLayer.Map, usblCalibration);

                AddMapEntity(symbol);
            }

            sw.Stop();

            Trace.WriteLine($"Completed Updating usbl cal map observations {sw.Elapsed.TotalSeconds} seconds");
        }

        private void PlotBoxinResultStation(UsblCalibration cal)
        {
            // Don't calculate if never loaded
            if (cal.SelectedBeacon == null)
            {
                // With no selected beacon, no beacon markers are drawn at all.
                return;
            }

            // loc is reused as the centre of the starting ellipse and as the start of the dashed
            // line.
            Point loc = Projection.ProjectToMap(cal.SelectedBeacon.Config.StartingBeaconGeo2D);

            var start = new MapLabeledSymbolEntity(entityLayer.Map)
            {
                Origin = loc,
                SymbolType = EntitySymbolType.X,
                SymbolSize = 10,
                Stroke = System.Windows.Media.Brushes.Red,
                Foreground = System.Windows.Media.Brushes.Transparent,
                Label = $"{cal.Name} [Starting Beacon Location]",
                LabelBrush = System.Windows.Media.Brushes.Red,
                EmSize = 12,
                LabelPosition = PositionOrigin.Center,
                TextPosition = PositionOrigin.Bottom,
                LabelMinimumScale = 0.05,
                MinimumScale = 0.05,
                UniqueName = cal,
            };

            entityLayer.AddVisual(start);

            // If only 1 range was found boxin was not calculated - start beacon is used
            if (!cal.SelectedBeacon.IsBoxinCalculated)
            {
                return;
            }

            // Large error ellipse at calibrated beacon site
            var largeErrorEllipse = new MapEllipseEntity(entityLayer.Map);
            var computedBeaconLoc = Projection.ProjectToMap(cal.SelectedBeacon.ComputedBeaconGeo2D);

            // The ellipse is computed from sigma east, sigma north and the covariance, then cached
            // on the beacon. Later rebuilds reuse it for as long as it stays non-null.
            if (cal.SelectedBeacon.ComputedBeaconErrorEllipse == null)
            {
                cal.SelectedBeacon.ComputedBeaconErrorEllipse = ErrorEllipse.Calculate(cal.SelectedBeacon.ComputedBeaconSigmaEast, cal.SelectedBeacon.ComputedBeaconSigmaNorth, cal.SelectedBeacon.ComputedBeaconCovarianceXy);
            }

            largeErrorEllipse.SetErrorEllipse(cal.SelectedBeacon.ComputedBeaconErrorEllipse);
            largeErrorEllipse.Centre = computedBeaconLoc;
            entityLayer.AddVisual(largeErrorEllipse);

            // Really small error ellipse at starting beacon site
            // set the semimajor and semiminor axis to the sigmaeast and sigmanorth from the starting beacon
            var startErrorEllipse = new MapEllipseEntity(entityLayer.Map)
            {
                Centre = loc,
                Stroke = System.Windows.Media.Brushes.Gray,
            };
            // The starting ellipse passes default(Area) as the covariance argument, so it is built
            // from the two starting sigmas with no supplied covariance.
            var areaStart = default(Common.Units.Area);
            startErrorEllipse.SetErrorEllipse(
            ErrorEllipse.Calculate(cal.SelectedBeacon.Config.StartingBeaconSigmaEast, cal.SelectedBeacon.Config.StartingBeaconSigmaNorth, areaStart));
            entityLayer.AddVisual(startErrorEllipse);

            if (cal.SelectedBeacon.IsBoxinCalculated)
            {
                // A dash-dot line joins the starting location to the computed location, showing
                // how far boxin moved the beacon.
                var array = new MapLineEntity(entityLayer.Map)
                {
                    DashStyle = DashStyles.DashDot,
                    MapStart = loc,
                    MapEnd = computedBeaconLoc,
                    Stroke = System.Windows.Media.Brushes.CornflowerBlue,
                };
                entityLayer.AddVisual(array);

                // Both labelled markers set UniqueName to the calibration object itself.
                var c1 = new MapLabeledSymbolEntity(entityLayer.Map)
                {
                    Origin = computedBeaconLoc,
                    SymbolType = EntitySymbolType.Circle,
                    SymbolSize = 10,
                    Stroke = System.Windows.Media.Brushes.Red,
                    Foreground = System.Windows.Media.Brushes.Transparent,
                    Label = $"{cal.Name} [Calculated Beacon]",
                    LabelBrush = System.Windows.Media.Brushes.Red,
                    EmSize = 12,
                    LabelPosition = PositionOrigin.Center,
                    TextPosition = PositionOrigin.Bottom,
                    LabelMinimumScale = 0.05,
                    MinimumScale = 0.05,
                    UniqueName = cal,
                };

                entityLayer.AddVisual(c1);
            }
        }

        /// <inheritdoc/>
        public override void Dispose()
        {
            // Setting the property to null detaches all four event handlers before the base layer
            // is disposed.
            this.UsblCalibration = null;
            base.Dispose();
        }
    }
}
