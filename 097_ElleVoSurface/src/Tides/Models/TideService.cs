/*
 * Holds the tide stations and answers tide queries against them, and is exported through MEF as
 * both ITideService and TideService. Load must run first: it wraps the given context factory in
 * the DataService that every other member reads through TideDataService, then raises Loaded and
 * TideStationsChanged. Each query opens its own ITideDataService from that service and disposes it
 * before returning. Creation and removal go through short-lived helper services and then raise the
 * matching events.
 */
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Tides;
using ElleVo.Surface.Tides.Persistence;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

namespace ElleVo.Surface.Tides.Models
{
    [Export(typeof(ITideService))]
    [Export(typeof(TideService))]
    public partial class TideService : ITideService, ITideProvider, IHaveTideDataService
    {
        private TideContextFactory tideContextFactory;
        private readonly object syncLock;

        public TideService()
        {
            syncLock = new object();
        }

        /// <summary>
        /// A null factory throws. Otherwise IsInitialized is set before Loaded fires, so handlers
        /// already see the service as ready, and the station list is announced right after.
        /// </summary>
        public Task Load(TideContextFactory factory)
        {
            if (factory == null)
                throw new ArgumentNullException();
            tideContextFactory = factory;
            TideDataService = new DataService(tideContextFactory);
            IsInitialized = true;
            NotifyLoaded();
            NotifyTideStationsChanged();
            return Task.CompletedTask;
        }
        /// <summary>
        /// Only clears the flag and raises Unloaded; TideDataService stays in place, so queries
        /// still reach the store after this call.
        /// </summary>
        public void Unload()
        {
            IsInitialized = false;
            NotifyUnloaded();
        }
        public bool IsInitialized { get; private set; }
        /// <summary>
        /// TideStationsChanged fires before Added, the reverse of RemoveTideStation, which raises
        /// Removed first; if creation throws, neither event is raised.
        /// </summary>
        public async Task CreateTideStationAsync(TideStationCreationSpec spec)
        {
            TideStationCreationService creationService = new TideStationCreationService(TideDataService);
            TideStation result = await creationService.CreateTideStationAsync(spec);
            NotifyTideStationsChanged();
            Added?.Invoke(this, result);
        }
        public event EventHandler<EventArgs<TideStation>> Added;
        public event EventHandler<EventArgs<TideStation>> Removed;
        public event EventHandler<EventArgs<TideStation>> StationChanged;
        public void NotifyChanged(TideStation station)
        {
            StationChanged?.Invoke(this, station);
        }
        public void RemoveTideStation(TideStationRemoveSpec spec)
        {
            TideStationRemovalService removalService = new TideStationRemovalService(TideDataService);
            TideStation result = removalService.RemoveTideStation(spec);
            Removed?.Invoke(this, result);
            NotifyTideStationsChanged();
        }
        public event EventHandler<EventArgs> TideStationsChanged;
        private void NotifyTideStationsChanged()
        {
            var handler = TideStationsChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler Loaded;
        private void NotifyLoaded()
        {
            var handler = Loaded;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        public event EventHandler Unloaded;
        private void NotifyUnloaded()
        {
            var handler = Unloaded;
            handler?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// True when any station's MinTime to MaxTime span covers the time, with both ends
        /// inclusive; with no stations the result is false.
        /// </summary>
        public bool HasTideInRange(DateTime time)
        {
            using (ITideDataService service = TideDataService.CreateTideDataService())
            {
                return service.GetTideStations().Any(tideStation => time >= tideStation.MinTime &&
                                                                     time <= tideStation.MaxTime);
            }
        }
        /// <summary>
        /// Returns the tide from the first station, in the order GetTideStations lists them, whose
        /// range covers the time, not from the nearest station; that station's full record set is
        /// loaded for the lookup. Length.Invalid means no station covers the time.
        /// </summary>
        public Length ClosestTide(DateTime time)
        {
            using (ITideDataService service = TideDataService.CreateTideDataService())
            {
                foreach (TideStation tideStation in service.GetTideStations())
                {
                    if (tideStation.HasTideInRange(time))
                    { 
                        var allRecords = service.GetTideRecords(tideStation.TideStationId, 
                                                                DateTime.MinValue, 
                                                                DateTime.MaxValue);
                        return tideStation.FindTide(time, allRecords);
                    }
                }
                return Length.Invalid;
            }
        }

        public IDataService TideDataService { get; private set; }

        /// <summary>
        /// Finds the station by its database id and throws a plain Exception when no station has
        /// that id; all of its records are loaded, and FindTide applies the requested time search
        /// method.
        /// </summary>
        public Length GetTide(int tideStationId, DateTime time, TimeSearchMethod timeInterpMethod)
        {
            using (ITideDataService tideDataService = TideDataService.CreateTideDataService())
            {
                TideStation station =
                    tideDataService.GetTideStations().FirstOrDefault(s => s.TideStationId == tideStationId);
                if (station == null)
                    throw new Exception("Requested tide station not found in service");

                var allRecords = tideDataService.GetTideRecords(station.TideStationId,
                                                                DateTime.MinValue,
                                                                DateTime.MaxValue);
                return station.FindTide(time, allRecords, timeInterpMethod);
            }
        }
        private static RadialBasisFunction TideInterpMethodToBasisMethod(GeographicInterpolationMethod tideInterpMethod)
        {
            switch (tideInterpMethod)
            {
                case GeographicInterpolationMethod.GaussianBasisFunction:
                    return RadialBasisFunction.Gaussian;
                case GeographicInterpolationMethod.ThinPlateSplineBasis:
                    return RadialBasisFunction.ThinPlateSpline;
                case GeographicInterpolationMethod.InverseMultiQuadricBasis:
                    return RadialBasisFunction.InverseMultiQuadric;
                case GeographicInterpolationMethod.MultiQuadricBasis:
                    return RadialBasisFunction.MultiQuadric;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Only used stations are listed, and they are read through GetLoadedTideStations.
        /// </summary>
        public List<TideStation> GetStations()
        {
            using (ITideDataService tideDataService = TideDataService.CreateTideDataService())
            {
                return tideDataService.GetLoadedTideStations().Where(s => s.IsUsed).ToList();
            }
        }
        /// <summary>
        /// Starts with TideStation.None, so the list always has an empty choice, then adds the used
        /// stations from GetTideStations; before Load, TideDataService is null and only None is
        /// returned.
        /// </summary>
        public List<TideStation> GetStationsWithoutData()
        {
            List<TideStation> defaultList = new List<TideStation>() { TideStation.None };
            if (TideDataService == null)
                return defaultList;
            using (ITideDataService tideDataService = TideDataService.CreateTideDataService())
            {
                defaultList.AddRange(tideDataService.GetTideStations().Where(s => s.IsUsed));
                return defaultList;
            }
        }
    }
}
