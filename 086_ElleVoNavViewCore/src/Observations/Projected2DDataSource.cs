using System;
using System.Diagnostics;
using ElleVo.Common.Helpers;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    ///     Projected2D DataSource provides Projected2DObservations to the NavView,
    ///     presenting the data in a User-Selectable output Global Projection (Projected2DCrs).
    /// </summary>
    public class Projected2DDataSource : DataSource<Projected2DObservation>
    {
        public static Projected2DDataSource Create(Guid namespaceId, string staticName, Func<IProjectedCrs> projected2DCrsSelector, string displayNameSuffix = null, ElleVo.Common.Interfaces.IXSerializable configSerializer = null)
        {
            return new Projected2DDataSource(namespaceId, staticName, projected2DCrsSelector, displayNameSuffix, configSerializer);
        }


        /// <summary>
        /// The display name is a delegate, so it follows later changes of the selected CRS. The
        /// selector is called twice for each evaluation.
        /// </summary>
        protected Projected2DDataSource(Guid namespaceId, string staticName, Func<IProjectedCrs> outputProjected2DCrsSelector, string displayNameSuffix = null, Common.Interfaces.IXSerializable configSerializer = null)
            : base(DynamicUniqueName.CreateForNamespace(namespaceId, staticName,
                                                () => $"Proj2D ({outputProjected2DCrsSelector().CrsName}-{outputProjected2DCrsSelector().CrsCode}) {displayNameSuffix ?? string.Empty}".Trim()),
                configSerializer)

        {
            this.outputProjected2DCrsSelector = outputProjected2DCrsSelector;
        }

        /// <summary>
        ///     The Expected input projection Code
        /// </summary>
        public virtual int InputGeog2DCrsCode => PublishProj2DCrsCode;

        /// <summary>
        ///     The Expected output projection Code
        /// </summary>
        public int PublishProj2DCrsCode => outputProjected2DCrsSelector().CrsCode;

        /// <summary>
        ///     Sets the output projection CrsCode on ingested observations
        /// </summary>
        /// <param name="observation"></param>
        public override void Publish(Projected2DObservation observation)
        {
            // A mismatched observation is not rejected. Its code is relabelled to the output CRS
            // and it is still published; the coordinates are not transformed.
            if (observation.CrsCode != PublishProj2DCrsCode)
            {
                Trace.WriteLine($"Observation has wrong CRS Code for data sourc. Obs:{observation.CrsCode}  Source:{PublishProj2DCrsCode} ", "Projected2DDataSource");
                observation.Projected2D.CrsCode = PublishProj2DCrsCode;
            }

            base.Publish(observation);
        }

        /// <summary>
        ///     Defines the Target Output Projection Code
        /// </summary>
        private readonly Func<IProjectedCrs> outputProjected2DCrsSelector;
    }
}
