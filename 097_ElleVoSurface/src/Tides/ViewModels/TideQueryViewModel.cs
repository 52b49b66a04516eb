/*
 * Screen for a single-point tide query. The constructor sets defaults, loads the station list from
 * the tide service and selects the first station; the other properties hold query settings and
 * raise change notifications for binding. The *Options properties yield tuples for pickers, each
 * holding a value, a label and, except for location methods, a description. QueryCommand runs
 * RunQuery, which asks the service for the tide at the selected station's id, StartTime and the
 * chosen time search method, stores it in SingleResult and shows it, or the exception message, in
 * a message box. Selecting a station moves StartTime to that station's MinTime.
 */
using System.Linq;

namespace ElleVo.Surface.Tides.ViewModels
{
    internal class TideQueryViewModel : Caliburn.Micro.Screen
    {
        /// <summary>
        /// Used for the station list at construction and for each query.
        /// </summary>
        private readonly ElleVo.Surface.Tides.Models.TideService tideService;

        private ElleVo.NavViewCore.Tides.TideStation station;

        private ElleVo.Surface.Tides.ViewModels.TimeOption timeOption;

        private System.DateTime startTime;

        private System.TimeSpan interval;

        private System.DateTime endTime;

        private ElleVo.NavViewCore.Tides.TimeSearchMethod timeSearchMethod;

        private ElleVo.NavViewCore.Tides.TideStationType tideStationType;

        private ElleVo.Surface.Tides.Models.GeographicInterpolationMethod locationInterpolationMethod;

        private ElleVo.Common.Units.Length singleResult;

        /// <summary>
        /// Backing field for the lazily created QueryCommand.
        /// </summary>
        private ElleVo.Common.Commands.AsyncDelegateCommand queryCommand;

        public TideQueryViewModel(ElleVo.Surface.Tides.Models.TideService tideService)
        {
            this.tideService = tideService;
            // Set through the field, so no change notification is raised; the default step is 10
            // minutes.
            interval = System.TimeSpan.FromMinutes(10.0);
            QueryLocation = ElleVo.Common.Coordinates.Geographic2D.Default;
            Option = ElleVo.Surface.Tides.ViewModels.TimeOption.SingleTime;
            // Both start as the current UTC time from TimeController; StartTime is replaced when a
            // station is selected below.
            StartTime = ElleVo.Common.Time.TimeController.UtcNow;
            EndTime = ElleVo.Common.Time.TimeController.UtcNow;
            // Defaults are a 1000 m search radius, polynomial time search, predicted stations and
            // inverse multi-quadric location interpolation.
            SearchRadius = ElleVo.Common.Units.Length.FromMetres(1000.0);
            SearchMethod = ElleVo.NavViewCore.Tides.TimeSearchMethod.Polynomial;
            StationType = ElleVo.NavViewCore.Tides.TideStationType.Predicted;
            LocationInterpolationMethod = ElleVo.Surface.Tides.Models.GeographicInterpolationMethod.InverseMultiQuadricBasis;
            // Stations is get-only, so this one list serves the view model for its lifetime.
            Stations = tideService.GetStations();
            // An empty list gives a null Station, which keeps CanRunQuery false.
            Station = Stations.FirstOrDefault();
        }

        public System.Collections.Generic.List<ElleVo.NavViewCore.Tides.TideStation> Stations { get; }

        public ElleVo.NavViewCore.Tides.TideStation Station
        {
            get
            {
                return station;
            }

            set
            {
                // There is no equality check, so assigning the same station again still resets
                // StartTime and raises the notification; null leaves StartTime unchanged.
                station = value;
                if (station is not null)
                {
                    StartTime = station.MinTime;
                }

                // StartTime has already been updated and announced by the time the Station change
                // is announced.
                NotifyOfPropertyChange("Station");
            }
        }

        public ElleVo.Surface.Tides.ViewModels.TimeOption Option
        {
            get
            {
                return timeOption;
            }

            set
            {
                timeOption = value;
                NotifyOfPropertyChange("Option");
                // EnableEndTime is computed from timeOption, so it is announced again whenever
                // Option changes.
                NotifyOfPropertyChange(() => EnableEndTime);
            }
        }

        public bool EnableEndTime
        {
            get
            {
                return timeOption == ElleVo.Surface.Tides.ViewModels.TimeOption.Range;
            }
        }

        public System.Collections.Generic.IEnumerable<System.Tuple<ElleVo.Surface.Tides.ViewModels.TimeOption, string, string>> TimeOptionOptions
        {
            get
            {
                // Only Single Time is offered, so a picker bound here cannot choose Range.
                yield return System.Tuple.Create(ElleVo.Surface.Tides.ViewModels.TimeOption.SingleTime, "Single Time", "Return a single time");
            }
        }

        public System.DateTime StartTime
        {
            get
            {
                return startTime;
            }

            set
            {
                startTime = value;
                NotifyOfPropertyChange("StartTime");
            }
        }

        public System.TimeSpan Interval
        {
            get
            {
                return interval;
            }

            set
            {
                interval = value;
                NotifyOfPropertyChange("Interval");
            }
        }

        public System.DateTime EndTime
        {
            get
            {
                return endTime;
            }

            set
            {
                endTime = value;
                NotifyOfPropertyChange("EndTime");
            }
        }

        public ElleVo.NavViewCore.Tides.TimeSearchMethod SearchMethod
        {
            get
            {
                return timeSearchMethod;
            }

            set
            {
                timeSearchMethod = value;
                NotifyOfPropertyChange("SearchMethod");
            }
        }

        public System.Collections.Generic.IEnumerable<System.Tuple<ElleVo.NavViewCore.Tides.TimeSearchMethod, string, string>> SearchMethodOptions
        {
            get
            {
                // Each tuple holds the method, its label and a description.
                yield return System.Tuple.Create(
                    ElleVo.NavViewCore.Tides.TimeSearchMethod.UseNearest,
                    "Nearest",
                    "Does not interpolate on time, only uses the closest value from a tide station");
                yield return System.Tuple.Create(
                    ElleVo.NavViewCore.Tides.TimeSearchMethod.Linear,
                    "Linear Interpolation",
                    "Linear Interpolate based on time between two values from a tide station");
                yield return System.Tuple.Create(
                    ElleVo.NavViewCore.Tides.TimeSearchMethod.Polynomial,
                    "Polynomial Interpolation",
                    "Polynomial interpolation based on 4 points closest to the given time, for a smoother result");
            }
        }

        public ElleVo.NavViewCore.Tides.TideStationType StationType
        {
            get
            {
                return tideStationType;
            }

            set
            {
                tideStationType = value;
                NotifyOfPropertyChange("StationType");
            }
        }

        public System.Collections.Generic.IEnumerable<System.Tuple<ElleVo.NavViewCore.Tides.TideStationType, string, string>> StationTypeOptions
        {
            get
            {
                yield return System.Tuple.Create(
                    ElleVo.NavViewCore.Tides.TideStationType.Predicted,
                    "Predicted",
                    "Only search on predicted tide stations");
                yield return System.Tuple.Create(
                    ElleVo.NavViewCore.Tides.TideStationType.Observed,
                    "Observed",
                    "Only search on observed tide stations");
            }
        }

        public ElleVo.Surface.Tides.Models.GeographicInterpolationMethod LocationInterpolationMethod
        {
            get
            {
                return locationInterpolationMethod;
            }

            set
            {
                locationInterpolationMethod = value;
                NotifyOfPropertyChange("LocationInterpolationMethod");
                // EnablePower depends on the method, so it is announced again here.
                NotifyOfPropertyChange(() => EnablePower);
            }
        }

        public System.Collections.Generic.IEnumerable<System.Tuple<ElleVo.Surface.Tides.Models.GeographicInterpolationMethod, string>> LocationInterpolationMethodOptions
        {
            get
            {
                yield return System.Tuple.Create(ElleVo.Surface.Tides.Models.GeographicInterpolationMethod.UseNearest, "Nearest Station");
                yield return System.Tuple.Create(ElleVo.Surface.Tides.Models.GeographicInterpolationMethod.MultiQuadricBasis, "Multi Quadric Radial Basis");
                yield return System.Tuple.Create(ElleVo.Surface.Tides.Models.GeographicInterpolationMethod.InverseMultiQuadricBasis, "Inverse Multi Quadric Radial Basis");
                yield return System.Tuple.Create(ElleVo.Surface.Tides.Models.GeographicInterpolationMethod.GaussianBasisFunction, "Gaussian Basis");
                yield return System.Tuple.Create(ElleVo.Surface.Tides.Models.GeographicInterpolationMethod.ThinPlateSplineBasis, "Thin Plate Spline Basis");
                yield return System.Tuple.Create(ElleVo.Surface.Tides.Models.GeographicInterpolationMethod.Shephard, "Shephard");
            }
        }

        /// <summary>
        /// Plain auto-property, so changes raise no notification.
        /// </summary>
        public ElleVo.Common.Units.Length SearchRadius { get; set; }

        public bool EnablePower
        {
            get
            {
                // Power selection is enabled only for Shephard.
                return LocationInterpolationMethod == ElleVo.Surface.Tides.Models.GeographicInterpolationMethod.Shephard;
            }
        }

        public int ShephardPower { get; set; }

        public System.Collections.Generic.IEnumerable<int> AvailablePowers
        {
            get
            {
                // The offered Shephard powers are 1, 2 and 3.
                yield return 1;
                yield return 2;
                yield return 3;
            }
        }

        public ElleVo.Common.Coordinates.Geographic2D QueryLocation { get; set; }

        /// <summary>
        /// Holds the last query result and stays at its default until the first successful query.
        /// </summary>
        public ElleVo.Common.Units.Length SingleResult
        {
            get
            {
                return singleResult;
            }

            set
            {
                singleResult = value;
                NotifyOfPropertyChange("SingleResult");
            }
        }

        public System.Windows.Input.ICommand QueryCommand
        {
            get
            {
                // Created on first read and then cached, so every binding shares one command gated
                // by CanRunQuery.
                return queryCommand ?? (queryCommand = new ElleVo.Common.Commands.AsyncDelegateCommand(RunQuery, CanRunQuery));
            }
        }

        private async System.Threading.Tasks.Task RunQuery()
        {
            try
            {
                // Uses the selected station's id, StartTime and the timeSearchMethod field behind
                // SearchMethod; storing the result through SingleResult notifies bound views.
                SingleResult = tideService.GetTide(Station.TideStationId, StartTime, timeSearchMethod);
                // Awaiting a one-millisecond delay hands control back to the caller before the
                // message box opens; the box appears after the delay completes.
                await System.Threading.Tasks.Task.Delay(1);
                ElleVo.Framework.MessageBox.Show($"Tide Query Result: {SingleResult.ToElevationValueString()}");
            }
            catch (System.Exception ex)
            {
                ElleVo.Framework.MessageBox.Show(ex.Message);
            }
        }

        private bool CanRunQuery()
        {
            // A null Station would throw in RunQuery, so the command is disabled until a station
            // is selected.
            return Station is not null;
        }
    }
}
