/*
 * Fluent helpers that wire real-time data sources into an InterpolatedRigidBodyCalc and return the
 * same calculation so calls can be chained. Each helper wraps the data source in a
 * RealTimeObservationStrategy and builds the new source's id with UniqueName.CreateForNamespace
 * from the data source's Id and "Source". The source is then added to the matching provider.
 * Position sources are also handed the calculation's heading and pitch-roll providers, and
 * elevation sources its pitch-roll provider, as those provider objects exist when the helper is
 * called.
 */
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations;


namespace ElleVo.Calculations.Models
{
        public static class FluentExtensions
        {
                public static InterpolatedRigidBodyCalc WithGeographic2DSource(this InterpolatedRigidBodyCalc calc, Geographic2DDataSource dataSource, Position3DConfiguration configuration)
                {
                        var uName = UniqueName.CreateForNamespace(dataSource.Id, "Source");
                        var source = new Geographic2DSource(uName.Id, new RealTimeObservationStrategy<Geographic2DObservation>(dataSource), calc.HeadingDataProvider, calc.PitchRollDataProvider);
                        // The configuration is set on the source before the source is added to the
                        // position provider.
                        source.Configuration = configuration;
                        calc.Geographic2DDataProvider.AddObservationSource(source);
                        return calc;
                }

                public static InterpolatedRigidBodyCalc WithElevationSource(this InterpolatedRigidBodyCalc calc, ElevationDataSource dataSource)
                {
                        var uName = UniqueName.CreateForNamespace(dataSource.Id, "Source");
                        var source = new ElevationSource(uName.Id, new RealTimeObservationStrategy<ElevationObservation>(dataSource), calc.PitchRollDataProvider);
                        calc.ElevationDataProvider.AddObservationSource(source);
                        return calc;
                }

                public static InterpolatedRigidBodyCalc WithHeadingSource(this InterpolatedRigidBodyCalc calc, DataSource<HeadingObservation> dataSource, HeadingConfiguration configuration)
                {
                        var uName = UniqueName.CreateForNamespace(dataSource.Id, "Source");
                        var source = new HeadingSource(uName.Id, new RealTimeObservationStrategy<HeadingObservation>(dataSource));
                        // As with position sources, the heading configuration is set before the
                        // source reaches the provider.
                        source.Configuration = configuration;
                        calc.HeadingDataProvider.AddObservationSource(source);
                        return calc;
                }

                public static InterpolatedRigidBodyCalc WithPitchRollSource(this InterpolatedRigidBodyCalc calc,
                        DataSource<PitchRollObservation> dataSource)
                {
                        var uName = UniqueName.CreateForNamespace(dataSource.Id, "Source");
                        var source = new PitchRollSource(uName.Id, new RealTimeObservationStrategy<PitchRollObservation>(dataSource));
                        calc.PitchRollDataProvider.AddObservationSource(source);
                        return calc;
                }
        }
}
