/*
 * Draws one station's transceiver-side observations from a USBL calibration. Each epoch gets a
 * symbol plus a line back to its beacon position. As in the beacon layer, the UsblCalibration
 * setter wires Changed to a full clear-and-rebuild filtered by station, EpochAdded and EpochsAdded
 * to appends without clearing, and CalibrationUnloaded to clearing. Used epochs get a
 * MinusInCircle symbol and a visible line, and rejected ones get a faded X and a collapsed line.
 * These symbols carry no SelectableEpoch, so they offer no epoch context menu.
 */
namespace ElleVo.UsblCal.ViewModels
{
    using Common.Events;
    using Common.Extensions;
    using ElleVo.Maps;
    using ElleVo.Maps.ViewModels;
    using Models;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Xml.Linq;

    /// <summary>
    /// A MapEntityLayerViewModel that renders the transceiver observations of a usbl calibration.
    /// </summary>
    public class UsblCalibrationEntityLayerViewModel : MapEntityLayerViewModel
    {
        /// <summary>
        /// A rebuild draws only the epochs of this station.
        /// </summary>
        private StationDataConfig station;
        private UsblCalibration usblCalibration;
        public UsblCalibrationEntityLayerViewModel(UsblCalibration usblCalibration, StationDataConfig station,
            MapEntityLayer layer, XElement configElement = null)
                    : base(layer)
        {
            // station must be set before UpdateObservations filters on its Id. The calibration
            // must be non-null, because its Epochs are read.
            this.station = station;
            this.UsblCalibration = usblCalibration;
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
                // Assigning the same instance is ignored, so handlers are never attached twice.
                // The old calibration is detached before the new one is attached.
                if (usblCalibration != value)
                {
                    if (usblCalibration != null)
                    {
                        usblCalibration.Changed -= OnUsblCalibrationsChanged;
                        usblCalibration.CalibrationUnloaded -= OnCalibrationUnloaded;
                        usblCalibration.EpochAdded -= OnEpochAdded;
                        usblCalibration.EpochsAdded -= OnEpochsAdded;
                    }

                    usblCalibration = value;

                    if (usblCalibration != null)
                    {
                        usblCalibration.Changed += OnUsblCalibrationsChanged;
                        usblCalibration.CalibrationUnloaded += OnCalibrationUnloaded;
                        usblCalibration.EpochsAdded += OnEpochsAdded;
                        usblCalibration.EpochAdded += OnEpochAdded;
                    }
                }
            }
        }

        private void OnEpochAdded(object sender, EventArgs<UsblEpoch> e)
        {
            AddObservation(e.Value);
        }

        private void OnCalibrationUnloaded(object sender, EventArgs e)
        {
            // Clearing is handed to the layer's dispatcher at Background priority.
            currentDispatcher.InvokeIfRequired(() =>
            {
                entityLayer.Clear();
                entityLayer.Render();
            }, DispatcherPriority.Background);
        }

        private void OnUsblCalibrationsChanged(object sender, EventArgs e)
        {
            currentDispatcher.InvokeIfRequired(() =>
            {
                // The layer name tracks the calibration: Cal1 gives Cal1 TCVR. The name is only
                // reassigned when it differs.
                if ($"{usblCalibration.Name} TCVR" != this.EntityLayer.Name)
                {
                    entityLayer.LayerName = $"{usblCalibration.Name} TCVR";
                }

                this.UpdateObservations();
                EntityLayer.Render();
            }, DispatcherPriority.Background);
        }

        private void OnEpochsAdded(object sender, EventArgs<IEnumerable<UsblEpoch>> e)
        {
            this.AddObservations(e.Value);
        }

        private void AddObservation(UsblEpoch epoch)
        {
            // Appends one symbol and one line without clearing the layer. Every epoch passed here
            // is drawn, whatever its station.
            currentDispatcher.InvokeWithoutBlocking(() =>
            {
                var symbol = new MapSymbolEntity(entityLayer.Map)
                {
                    Origin = Projection.ProjectToMap(epoch.SourceGeographic2D),
                };

                var color = epoch.Station?.Color ?? Colors.Gray;

                symbol.Foreground = new SolidColorBrush(color);
                symbol.Stroke = new SolidColorBrush(color).GetAsFrozen() as SolidColorBrush;
                // Used epochs get MinusInCircle at full opacity, and rejected ones an X at 35%
                // opacity.
                symbol.SymbolType = epoch.IsUsed ? EntitySymbolType.MinusInCircle : EntitySymbolType.X;
                symbol.MinimumScale = 0.005;
                symbol.Opacity = epoch.IsUsed ? 1.0 : 0.35;
                AddMapEntity(symbol);

                // The line runs from the beacon position to the symbol position. For rejected
                // epochs it is collapsed rather than left out, so it still sits in the layer.
                var hydline = new MapLineEntity(entityLayer.Map)
                {
                    MapStart = Projection.ProjectToMap(epoch.BeaconGeo2D),
                    MapEnd = Projection.ProjectToMap(epoch.SourceGeographic2D),
                    Foreground = new SolidColorBrush(color),
                    Stroke = new SolidColorBrush(color).GetAsFrozen() as SolidColorBrush,
                    Thickness = 1.0,
                    Visibility = epoch.IsUsed ? Visibility.Visible : Visibility.Collapsed,
                };
                AddMapEntity(hydline);
                EntityLayer.Render();
            });
        }

        /// <summary>
        /// Batch version: each epoch adds a symbol and a line, and Render runs once after the loop.
        /// </summary>
        private void AddObservations(IEnumerable<UsblEpoch> epochs)
        {
            currentDispatcher.InvokeWithoutBlocking(() =>
            {
                foreach (var epoch in epochs)
                {
                    var symbol = new MapSymbolEntity(entityLayer.Map)
                    {
                        Origin = Projection.ProjectToMap(epoch.SourceGeographic2D),
                    };

                    var color = epoch.Station?.Color ?? Colors.Gray;

                    symbol.Foreground = new SolidColorBrush(color);
                    symbol.Stroke = new SolidColorBrush(color).GetAsFrozen() as SolidColorBrush;
                    symbol.SymbolType = epoch.IsUsed ? EntitySymbolType.MinusInCircle : EntitySymbolType.X;
                    symbol.MinimumScale = 0.005;
                    symbol.Opacity = epoch.IsUsed ? 1.0 : 0.35;
                    AddMapEntity(symbol);

                    var hydline = new MapLineEntity(entityLayer.Map)
                    {
                        MapStart = Projection.ProjectToMap(epoch.BeaconGeo2D),
                        MapEnd = Projection.ProjectToMap(epoch.SourceGeographic2D),
                        Foreground = new SolidColorBrush(color),
                        Stroke = new SolidColorBrush(color).GetAsFrozen() as SolidColorBrush,
                        Thickness = 1.0,
                        Visibility = epoch.IsUsed ? Visibility.Visible : Visibility.Collapsed,
                    };
                    AddMapEntity(hydline);
                }

                EntityLayer.Render();
            });
        }

        private void UpdateObservations()
        {
            // Full rebuild: everything is removed, then each matching epoch adds its line and
            // symbol. Rendering is left to the caller.
            entityLayer.Clear();
            // Epochs without a station match no station and are skipped here.
            foreach (var epoch in usblCalibration.Epochs.Where(s => s.Station?.Id == station.Id))
            {
                var symbol = new MapSymbolEntity(entityLayer.Map)
                {
                    Origin = Projection.ProjectToMap(epoch.HydrophoneGeographic2D),
                };

                var color = epoch.Station?.Color ?? Colors.Gray;

                symbol.Foreground = new SolidColorBrush(color);
                symbol.Stroke = new SolidColorBrush(color);
                symbol.SymbolType = epoch.IsUsed ? EntitySymbolType.MinusInCircle : EntitySymbolType.X;
                symbol.MinimumScale = 0.005;
                symbol.Opacity = epoch.IsUsed ? 1.0 : 0.35;

                // The hydrophone line is hidden, not omitted, for rejected epochs, matching the
                // faded X drawn at the same end.
                var hydline = new MapLineEntity(entityLayer.Map)
                {
                    MapStart = Projection.ProjectToMap(epoch.BeaconGeo2D),
                    MapEnd = Projection.ProjectToMap(epoch.HydrophoneGeographic2D),
                    Foreground = new SolidColorBrush(color),
                    Stroke = new SolidColorBrush(color).GetAsFrozen() as SolidColorBrush,
                    Thickness = 1.0,
                    Visibility = epoch.IsUsed ? Visibility.Visible : Visibility.Collapsed,
                };

                // The line is added before its symbol.
                AddMapEntity(hydline);
                AddMapEntity(symbol);
            }
        }

        /// <inheritdoc/>
        public override void Dispose()
        {
            // Detaching the calibration first stops further redraws before the layer is emptied
            // and the base is disposed.
            this.UsblCalibration = null;
            entityLayer.Clear();
            base.Dispose();
        }
    }
}
