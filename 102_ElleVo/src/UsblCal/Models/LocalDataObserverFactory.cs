/*
 * Builds the data observer used for USBL calibration by turning the source ids held in the
 * settings into live data providers. It finds the InterpolatedRigidBodyCalc whose Id matches the
 * settings, using the calculation service resolved through the IoC container. Position, elevation,
 * heading and pitch/roll providers are then taken from that calculation's source items, and the
 * USBL source from the real-time observation service.
 */
using System.Linq;

using ElleVo.Calculations;
using ElleVo.Calculations.Models;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Interfaces;


namespace ElleVo.UsblCal.Models
{
    public class LocalDataObserverFactory : IDataObserverFactory
    {
        public IUsblCalDataObserver Create(int databaseId, IHaveDataObserverSettings settings)
        {
            var calcId = settings.VesselCalcId;
            var geo2D = settings.Geographic2DVesselDataSource;
            var heading = settings.HeadingVesselDataSource;
            var elevation = settings.ElevationVesselDataSource;
            var pitchRoll = settings.PitchRollVesselDataSource;
            var usbl = settings.UsblSystemDataSource;

            var calcService = Caliburn.Micro.IoC.Get<ICalculationService>();
            var calc = calcService.Calculations.OfType<InterpolatedRigidBodyCalc>()
                .FirstOrDefault(s => s.Id == calcId);
            // If no calculation matches, calc is null and all four providers become null. A source
            // with no matching Id also yields null, and any nulls go to DataObserver unchanged.
            var geo2DProvider = calc?.Geographic2DDataProvider.SourceItems.FirstOrDefault(s => s.Id == geo2D.Id);
            var elevationProvider = calc?.ElevationDataProvider.SourceItems.FirstOrDefault(s => s.Id == elevation.Id);
            var headingProvider = calc?.HeadingDataProvider.SourceItems.FirstOrDefault(s => s.Id == heading.Id);
            var pitchRollProvider = calc?.PitchRollDataProvider.SourceItems.FirstOrDefault(s => s.Id == pitchRoll.Id);
            var usblObserver = RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<UsblObservation>>()
                .FirstOrDefault(s => s.Id == usbl.Id);

            return new DataObserver(geo2DProvider, elevationProvider, headingProvider, pitchRollProvider, usblObserver);
        }
    }
}
