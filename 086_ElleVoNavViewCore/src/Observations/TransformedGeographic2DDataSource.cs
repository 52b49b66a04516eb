/*
 * Accepts Geographic2D positions in one CRS and republishes them converted to working coordinates
 * on the base Geographic2D source. The input CRS is read through a selector on every call, so a
 * CRS change takes effect without rebuilding the source.
 */
using System.Diagnostics;
using System;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.Observations
{
    internal class TransformedGeographic2DDataSource : Geographic2DDataSource
    {
        private readonly Func<IGeographic2DCrs> inputGeographic2DCrsSelector;

        public static TransformedGeographic2DDataSource Create(Guid namespaceId, string staticName, 
            Func<IGeographic2DCrs> outputGeographic2DCrsSelector, Func<IGeographic2DCrs> inputGeographic2DCrsSelector, 
            string displayNameSuffix = null, IXSerializable configSerializer = null)
        {
            return new TransformedGeographic2DDataSource(namespaceId, staticName, outputGeographic2DCrsSelector, 
                inputGeographic2DCrsSelector, displayNameSuffix, configSerializer);
        }

        protected TransformedGeographic2DDataSource(Guid namespaceId, string staticName, 
            Func<IGeographic2DCrs> outputGeographic2DCrsSelector, Func<IGeographic2DCrs> inputGeographic2DCrsSelector,
            string displayNameSuffix = null, IXSerializable configSerializer = null)
            : base(namespaceId, staticName, outputGeographic2DCrsSelector, displayNameSuffix, configSerializer)
        {
            this.inputGeographic2DCrsSelector = inputGeographic2DCrsSelector;
        }

        /// <summary>
        /// The selector is evaluated on each access, and Publish may call it up to three times for
        /// one observation.
        /// </summary>
        public override int InputGeog2DCrsCode => inputGeographic2DCrsSelector().Geog2DCrsCode;

        /// <summary>
        /// A CRS code mismatch is only traced; the observation is still converted as if it were in
        /// the input CRS. System time and both sigma values are copied unchanged, not transformed.
        /// </summary>
        public override void Publish(Geographic2DObservation observation)
        {
            if(observation.CrsCode != InputGeog2DCrsCode)
            {
                Trace.WriteLine($"Observation has wrong CRS Code for data source. Obs:{observation.CrsCode}. Input:{InputGeog2DCrsCode}", "Transformed Geographic2D DataSource");
            }
            var latLon = inputGeographic2DCrsSelector().ToWorking(observation.Geographic2D);
            var converted = new Geographic2DObservation(observation.SystemTime, latLon,
                observation.SigmaLatitude, observation.SigmaLongitude);
            base.Publish(converted);
        }
    }
}
