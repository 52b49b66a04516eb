/*
 * Solves the direct and inverse geodetic problems in the working coordinate system for a window.
 * Inverse takes the start and end positions and fills the ellipsoidal distance and bearing through
 * Geodesy.Instance.Working. It also fills a grid distance and bearing measured between the same
 * two points after projection. Direct takes the start point and either the ellipsoidal pair or the
 * grid pair, chosen by IsEnteringGrid, computes the end point, and then fills the other pair.
 * Start and end positions are kept in application settings, restored at construction and written
 * back by SaveSettings from both solvers.
 */
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Geodetics.Controls;
using ElleVo.Geodetics.Extensions;
using ElleVo.Geodetics.Utilities.Views;
using System;
using System.Windows.Input;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    public class GeoDirectInverseViewModel : WindowBase
    {
        #region Construction
        /// <summary>
        /// Distance and Bearing must be seeded before Inverse runs, because Inverse reads
        /// Distance.Units to pick the unit of its results. The zero projected length seeded here
        /// therefore sets the unit of the first solution.
        /// </summary>
        public GeoDirectInverseViewModel(SolutionType type)
        {
            DisplayName = "Direct/Inverse";
            LoadSettings();

            Distance = Length.FromProjected2D(0);
            Bearing = Angle.Empty;
            Inverse();
        }

        /// <summary>
        /// Reaches the start coordinate control through the loaded view. If the view is not a
        /// GeoDirectInverseView, the control stays null and the entry mode is left as it was.
        /// Otherwise the mode is copied from the control and kept in step through its
        /// GeoGridChanged event.
        /// </summary>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            var directInverseView = view as GeoDirectInverseView;
            directStartCoordinateControl = directInverseView != null ? directInverseView.DirectStart : null;
            if (directStartCoordinateControl != null)
            {
                IsEnteringGrid = directStartCoordinateControl.GridSelected;
                directStartCoordinateControl.GeoGridChanged += OnStartGeoGridChanged;
            }
        }

        /// <summary>
        /// Each point is read in its own try block, so a failure reading one pair of settings falls
        /// back to a default Geographic2D for that point only.
        /// </summary>
        private void LoadSettings()
        {
            try
            {
                StartGeo = new Geographic2D(Properties.Settings.Default.DirectInverseStartLat, Properties.Settings.Default.DirectInverseStartLong);
            }
            catch
            {
                StartGeo = new Geographic2D();
            }
            try
            {
                EndGeo = new Geographic2D(Properties.Settings.Default.DirectInverseEndLat, Properties.Settings.Default.DirectInverseEndLong);
            }
            catch
            {
                EndGeo = new Geographic2D();
            }
        }
        #endregion //Construction

        #region Bindable Properties

        private Coordinate2DControl directStartCoordinateControl;
        private Geographic2D startGeo;
        private Geographic2D endGeo;

        private Length distance;
        private Angle bearing;

        private Length gridDistance;
        private Angle gridBearing;

        private bool isEnteringGrid;
        private bool isDirect = true;

        public Geographic2D StartGeo
        {
            get { return startGeo; }
            set
            {
                startGeo = value;
                NotifyOfPropertyChange(() => StartGeo);
            }
        }

        public Geographic2D EndGeo
        {
            get { return endGeo; }
            set
            {
                endGeo = value;
                NotifyOfPropertyChange(() => EndGeo);
            }
        }

        public Length Distance
        {
            get { return distance; }
            set
            {
                distance = value;
                NotifyOfPropertyChange(() => Distance);
            }
        }

        public Angle Bearing
        {
            get { return bearing; }
            set
            {
                bearing = value;
                NotifyOfPropertyChange(() => Bearing);
            }
        }

        public Length GridDistance
        {
            get { return gridDistance; }
            set
            {
                gridDistance = value;
                NotifyOfPropertyChange(() => GridDistance);
            }
        }

        public Angle GridBearing
        {
            get { return gridBearing; }
            set
            {
                gridBearing = value;
                NotifyOfPropertyChange(() => GridBearing);
            }
        }

        /// <summary>
        /// Raises notices for both properties, because IsEnteringGeo is derived from the same field
        /// and bound controls would otherwise show a stale mode.
        /// </summary>
        public bool IsEnteringGrid
        {
            get { return isEnteringGrid; }
            set 
            {
                isEnteringGrid = value;
                NotifyOfPropertyChange(() => IsEnteringGrid);
                NotifyOfPropertyChange(() => IsEnteringGeo);
            }
        }

        public bool IsEnteringGeo
        {
            get { return !isEnteringGrid; }
            set 
            { 
                IsEnteringGrid = !value;
            }
        }

        /// <summary>
        /// Changing the mode only refreshes bindings: EndGeo when switching to direct, Distance and
        /// Bearing when switching to inverse. Nothing is recalculated here.
        /// </summary>
        public bool IsDirect
        {
            get { return isDirect; }
            set
            {
                isDirect = value;
                if (isDirect)
                {
                    NotifyOfPropertyChange(() => EndGeo);
                }
                else
                {
                    NotifyOfPropertyChange(() => Distance);
                    NotifyOfPropertyChange(() => Bearing);
                }
            }
        }
        #endregion //Bindable Properties

        #region Event Handlers
        private void OnStartGeoGridChanged(object sender, EventArgs e)
        {
            // With no start control attached, the mode falls back to geographic entry.
            IsEnteringGrid = directStartCoordinateControl?.GridSelected ?? false;
        }
        #endregion //Events Handlers

        #region Methods
        private RelayCommand solveDirectCommand;

        /// <summary>
        /// Gets the SolveDirectCommand.
        /// </summary>
        public ICommand SolveDirectCommand
        {
            get
            {
                if (solveDirectCommand == null)
                {
                    solveDirectCommand = new RelayCommand(
                        param => Direct(), param => CanSolveDirect());
                }
                return solveDirectCommand;
            }
        }

        private bool CanSolveDirect()
        {
            return StartGeo.IsValid || IsEnteringGeo || IsEnteringGrid;
        }

        private RelayCommand solveInverseCommand;

        /// <summary>
        /// Gets the SolveInverseCommand which quantifies the relationship between the Start and End locations on earth in the selected CRS'.
        /// </summary>
        public ICommand SolveInverseCommand
        {
            get
            {
                if (solveInverseCommand == null)
                {
                    solveInverseCommand = new RelayCommand(
                        param => Inverse(), param => CanSolveInverse());
                }
                return solveInverseCommand;
            }
        }

        /// <summary>
        /// Inverse can run only when both points are valid.
        /// </summary>
        private bool CanSolveInverse()
        {
            return StartGeo.IsValid && EndGeo.IsValid;
        }

        /// <summary>
        /// Each point is stored only when valid and is saved separately. An invalid end point
        /// therefore leaves its previously stored value in place while a valid start point is still
        /// written.
        /// </summary>
        private void SaveSettings()
        {
            if (StartGeo.IsValid)
            {
                Properties.Settings.Default.DirectInverseStartLat = StartGeo.Lat.DecimalDegrees;
                Properties.Settings.Default.DirectInverseStartLong = StartGeo.Lon.DecimalDegrees;
                Properties.Settings.Default.Save();
            }
            if (EndGeo.IsValid)
            {
                Properties.Settings.Default.DirectInverseEndLat = EndGeo.Lat.DecimalDegrees;
                Properties.Settings.Default.DirectInverseEndLong = EndGeo.Lon.DecimalDegrees;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Geographic entry solves on the ellipsoid and derives the grid pair from the projected
        /// ends. Grid entry solves in the projection and derives the true pair from the result.
        /// </summary>
        private void Direct()
        {
            if (IsEnteringGeo)
            {
                EndGeo = Geodesy.Instance.Working.Direct(StartGeo, Distance, Bearing);

                var gridStart = StartGeo.ToProjected2D();
                var gridEnd = EndGeo.ToProjected2D();

                var cartesianRange = gridStart.HorizontalRangeFrom(gridEnd);
                // The grid distance is converted into the unit of Distance so both lengths show in
                // the same unit.
                GridDistance = cartesianRange.ToUnitType(Distance.Units);
                GridBearing = gridStart.DirectionTo(gridEnd);
            }
            else
            {
                // The start point is projected, the direct problem is solved in grid terms, and
                // the end point is converted back to geographic.
                EndGeo = Geodesy.Instance.Working.Direct(StartGeo.ToProjected2D(), GridDistance, GridBearing).ToGeographic2D();

                // The line scale factor needs both ends, so EndGeo must be assigned before this
                // conversion. The bearing is turned to true at the start point.
                Distance = GridDistance.ToTrue(Geodesy.Instance.Working.LineScaleFactor(StartGeo, EndGeo));
                Bearing = GridBearing.ToTrue(StartGeo);
            }

            // Settings are written after the new end point exists, so the computed end is
            // persisted as well.
            SaveSettings();
        }

        private void Inverse()
        {
            // The current points are stored before any solving happens.
            SaveSettings();
            Length range = Length.Invalid;
            Angle angle = Angle.Invalid;
            Geodesy.Instance.Working.Inverse(StartGeo, EndGeo, out range, out angle);

            // The unit of the previous Distance is captured before Distance is replaced. If
            // Distance was in some unit U, the new range is converted to U, so the chosen unit
            // carries over from one solve to the next.
            var unitDistance = Distance;
            Distance = range.ToUnitType(unitDistance.Units);
            Bearing = angle;

            var gridStart = StartGeo.ToProjected2D();
            var gridEnd = EndGeo.ToProjected2D();

            var cartesianRange = gridStart.HorizontalRangeFrom(gridEnd);
            GridDistance = cartesianRange.ToUnitType(Distance.Units);
            GridBearing = gridStart.DirectionTo(gridEnd);
        }
        #endregion //Methods
    }
}
