/*
 * Bottom pane that reports a measurement as three row lists for binding: start and end points,
 * distances with slope, and east, north and elevation deltas. Update reads them all from the
 * measurement tool again. The constructor calls it, and the measurement context menu calls it to
 * refresh an open report.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Maps3D.Models;
using ElleVo.Common.Units;

using System;
using System.Collections.Generic;

using Caliburn.Micro;
using System.ComponentModel.Composition;
using ElleVo.NavViewCore;
using System.Windows;
using ElleVo.Framework.Services;
using ElleVo.Common.Interfaces;
using HelixToolkit.Wpf;
using ElleVo.Modules.Menu.ViewModels;
using ElleVo.Documents.Models;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Framework.Results;

namespace ElleVo.Maps3D.Tools.ViewModels
{
    /// <summary>
    /// Measurement view model class.
    /// </summary>
    public class MeasurementViewModel : ElleVo.Framework.Tool
    {
        private MeasurementTool measurementTool = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public MeasurementViewModel(MeasurementTool tool)
        {
            measurementTool = tool;

            // The pane title comes from the localized string table, not from a literal.
            DisplayName = Maps3D.LocalizedResources.Strings.MeasurementTool;

            // Filling the lists here means the first render already has data.
            Update();
        }

        /// <summary>
        /// Start and end points of the measurement.
        /// </summary>
        public List<Tuple<string, Length, Length, Length, Length>> Points { get; set; }

        /// <summary>
        /// Distances and slope between the measured points.
        /// </summary>
        public List<Tuple<Length, Length, Length, Length, Angle>> Distances { get; set; }

        /// <summary>
        /// Coordinate deltas between the measured points.
        /// </summary>
        public List<Tuple<Length, Length, Length>> Deltas { get; set; }

        /// <summary>
        /// Update
        /// </summary>
        public void Update()
        {
            // Each call builds new lists rather than editing the old ones, so the notification
            // that follows makes bindings read the new instances.
            Points = new List<Tuple<string, Length, Length, Length, Length>>();       
            // Each row holds a label, the X, Y and Z coordinates converted with
            // Length.FromProjected2D, and the altitude from the tool, which is taken as is.
            Points.Add(new Tuple<string, Length, Length, Length, Length>("Start", Length.FromProjected2D(measurementTool.Point1.X), Length.FromProjected2D(measurementTool.Point1.Y), Length.FromProjected2D(measurementTool.Point1.Z), measurementTool.Point1Altitude));                
            Points.Add(new Tuple<string, Length, Length, Length, Length>("End", Length.FromProjected2D(measurementTool.Point2.X), Length.FromProjected2D(measurementTool.Point2.Y), Length.FromProjected2D(measurementTool.Point2.Z), measurementTool.Point2Altitude));
            NotifyOfPropertyChange("Points");

            Distances = new List<Tuple<Length, Length, Length, Length, Angle>>();
            // Always a single row: grid, true, terrain and slope distance, then the slope angle.
            Distances.Add(new Tuple<Length, Length, Length, Length, Angle>(measurementTool.GridDistance, measurementTool.TrueDistance, measurementTool.TerrainDistance, measurementTool.SlopeDistance, measurementTool.Slope));
            NotifyOfPropertyChange("Distances");

            Deltas = new List<Tuple<Length, Length, Length>>();
            // Always a single row of the east, north and elevation differences taken from the
            // tool.
            Deltas.Add(new Tuple<Length, Length, Length>(measurementTool.DeltaEast, measurementTool.DeltaNorth, measurementTool.DeltaElevation));
            NotifyOfPropertyChange("Deltas");
        }

        /// <summary>
        /// This panel is at the bottom by default.
        /// </summary>
        public override PaneLocation PreferredLocation
        {
            get
            {
                return ElleVo.Framework.Services.PaneLocation.Bottom;
            }
        }
    }
}
