/*
 * Data source for 2D geographic observations whose coordinate reference system is chosen at run
 * time through a selector function. The display name is built from the selected CRS name and code
 * plus an optional suffix. Publish forces every outgoing observation onto the selected CRS code
 * before handing it to the base DataSource.
 */
using System;
using System.Diagnostics;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.Observations
{
    public class Geographic2DDataSource : DataSource<Geographic2DObservation>
    {
        public static Geographic2DDataSource Create(Guid namespaceId,
            string staticName,
            Func<IGeographic2DCrs> geographic2DCrsSelector,
            string displayNameSuffix = null,
            IXSerializable configSerializer = null,
            Func<IGeographic2DCrs> inputGeographic2DCrsSelector = null)
        {
            return new Geographic2DDataSource(namespaceId,
                staticName,
                geographic2DCrsSelector,
                displayNameSuffix,
                configSerializer);
        }

        /// <summary>
        /// The name is passed as a lambda, so the CRS name and code are read from the selector
        /// whenever the name is evaluated rather than being fixed here. Trim drops the trailing
        /// space when no suffix is given, giving "Geo2D (Name-Code)".
        /// </summary>
        protected Geographic2DDataSource(Guid namespaceId,
            string staticName,
            Func<IGeographic2DCrs> outputGeographic2DCrsSelector,
            string displayNameSuffix = null,
            IXSerializable configSerializer = null) : base(
            DynamicUniqueName.CreateForNamespace(namespaceId,
                staticName,
                () =>
                    $"Geo2D ({outputGeographic2DCrsSelector().Geog2DCrsName}-{outputGeographic2DCrsSelector().Geog2DCrsCode}) {displayNameSuffix ?? string.Empty}"
                        .Trim(),
                null),
            configSerializer)
        {
            this.outputGeographic2DCrsSelector = outputGeographic2DCrsSelector;
        }

        /// <summary>
        /// Defaults to the publish code; a subclass may override it to report a different input
        /// CRS.
        /// </summary>
        public virtual int InputGeog2DCrsCode => PublishGeog2DCrsCode;
        public int PublishGeog2DCrsCode => outputGeographic2DCrsSelector().Geog2DCrsCode;

        public void UpdateSelector(Func<IGeographic2DCrs> selector)
        {
            geographic2DCrsSelector = selector;
        }

        public override void Publish(Geographic2DObservation observation)
        {
            // The observation CRS *should* match the CRS of the data soruce, 
            // otherwise there will be daa transforms that will need to occur
            // to display it.
            if (observation.CrsCode != PublishGeog2DCrsCode) {
                Trace.WriteLine($"Observation has wrong CRS Code for data sourc. Obs:{observation.CrsCode}  Source:{PublishGeog2DCrsCode} ", "Geographic2DDataSource");
                // A mismatch is only logged, and the code is then overwritten in place. No
                // coordinate transformation takes place, and the caller's observation object is
                // modified.
                observation.Geographic2D.CrsCode = PublishGeog2DCrsCode;
            }
            base.Publish(observation);
        }

        private Func<IGeographic2DCrs> geographic2DCrsSelector;
        private readonly Func<IGeographic2DCrs> outputGeographic2DCrsSelector;
    }
}
