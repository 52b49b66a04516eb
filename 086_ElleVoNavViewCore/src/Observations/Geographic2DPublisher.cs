using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using Area = ElleVo.Common.Units.Area;
using ElleVo.Geodetics;
using System;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// The class that handles the geographic 2D data source and publishing.
    /// </summary>
    public class Geographic2DPublisher : IObservationPublisher, IDisposable
    {
        /// <summary>
        /// These unique names are passed to Geographic2DDataSource.Create for the two child
        /// sources, so changing them changes how those sources are named.
        /// </summary>
        private const string WorkingGeographicUniqueName = "Geographic2D";
        private const string InputGeographicUniqueName = "Geographic2DPublisher";

        private readonly Geographic2DDataSource inputDataSource;
        private readonly Geographic2DDataSource workingDataSource;

        /// <summary>
        /// Set only through the Geographic2DCrs property, so the Removing subscription always
        /// follows the current system.
        /// </summary>
        private IGeographic2DCrs geographic2DCrs = null;

        /// <summary>
        /// Creates a Geographic 2D publisher that uses the geographic 2D system and service.
        /// </summary>
        /// <param name="parentDataSource">The data source that serves as the parent to the positional data sources.</param>
        public Geographic2DPublisher(DataSource parentDataSource)
        {
            Config = new Geographic2DPublisherConfig();

            // The working position data source.
            workingDataSource = Geographic2DDataSource.Create(parentDataSource.Id, WorkingGeographicUniqueName,
                                                              () => Geodesy.Instance.Working);
            // The working source's selector reads Geodesy.Instance.Working on each call, so it
            // follows changes to the working system.
            parentDataSource.AddChild(workingDataSource);

            // The input data source.
            inputDataSource = Geographic2DDataSource.Create(parentDataSource.Id, InputGeographicUniqueName, () => Geographic2DCrs, "(Input)");
            parentDataSource.AddChild(inputDataSource);

            // The default config already contains 4326, so this subscribes to a Removing event
            // right from construction.
            UpdateConfig(Config);
        }

        /// <summary>
        /// Trasforms the publisher to an XML element
        /// </summary>
        /// <param name="name">The XML element name.</param>
        /// <returns>The XML element.</returns>
        public XElement ToXElement(XName name) => Config.ToXElement(name);
        /// <summary>
        /// Populates the publisher from an XML element.
        /// </summary>
        /// <param name="element">The XML element containing the publisher data.</param>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            // This updates the config values only. The CRS in use is not looked up again until
            // UpdateConfig is called.
            Config.FromXElement(element);
        }

        /// <summary>
        /// The configuration of this publisher.
        /// </summary>
        public Geographic2DPublisherConfig Config { get; private set; }

        /// <summary>
        /// The Geographic2DSystem that this publisher uses.
        /// </summary>
        public IGeographic2DCrs Geographic2DCrs
        {
            get => geographic2DCrs;
            private set
            {
                // Unhooking the old system before switching makes sure that only the current
                // system can veto its own removal.
                if (geographic2DCrs != null)
                {
                    geographic2DCrs.Removing -= OnGeodesyRemoving;
                }
                geographic2DCrs = value;
                if (geographic2DCrs != null)
                {
                    geographic2DCrs.Removing += OnGeodesyRemoving;
                }
            }
        }

        private void OnGeodesyRemoving(object sender, CancelEventArgs<TraceData> e)
        {
            // This cancels every removal attempt on the system in use and leaves a message that
            // names the data source depending on it.
            e.Value.Message = $"{ geographic2DCrs.CrsDescription} is used by {inputDataSource.FullName}.";
            e.Cancel = true;
        }

        internal void UpdateConfig(Geographic2DPublisherConfig config)
        {
            // An unknown code falls back to WGS84, so right after this call the property is never
            // null.
            Geographic2DCrs = Geodesy.Instance.Geographic2DSystems.FirstOrDefault(i => i.CrsCode == config.Geographic2DCrsCode) ?? Geodesy.Instance.WGS84;
            Config = config;
        }

        private void EnsureGeographic2DCrsIsValid(Geographic2D inputGeo2D)
        {
            // If there is nothing to change, then don't.
            if (Geographic2DCrs != null && Geographic2DCrs.CrsCode == inputGeo2D.CrsCode)
            {
                return;
            }
            // Find the Geographic 2D system indicated by the coordinate.
            Geographic2DCrs = Geodesy.Instance.Geographic2DSystems.FirstOrDefault(i => i.CrsCode == inputGeo2D.CrsCode);
            //  Update the input data source to use the Geographic 2D system.
            inputDataSource.UpdateSelector(() => Geographic2DCrs);
        }

        private Length GetSigmaLatitude(Length value) => Config.UseCustomErrors ? Config.SigmaLatitude : value;
        private Length GetSigmaLongitude(Length value) => Config.UseCustomErrors ? Config.SigmaLongitude : value;

        /// <summary>
        /// Publish the input observation.
        /// </summary>
        /// <param name="systemTime">The input observation time.</param>
        /// <param name="inputGeo2D">The input observation geographic 2D.</param>
        /// <param name="sigmaLatitude">The input observation geographic 2D latitude error.</param>
        /// <param name="sigmaLongitude">The input observation geographic 2D longitude error.</param>
        /// <param name="covariance">The input observation geographic 2D lat-lon covariance.</param>
        public void Publish(TimeSpan systemTime, Geographic2D inputGeo2D, Length sigmaLatitude, Length sigmaLongitude, Area covariance)
        {
            if (!inputGeo2D.IsValid)
            {
                return;
            }
            EnsureGeographic2DCrsIsValid(inputGeo2D);

            var inputObs = new Geographic2DObservation(systemTime, inputGeo2D, sigmaLatitude, sigmaLongitude, covariance);
            // The input observation is published before conversion, so it appears even when no
            // system is found or the working conversion fails.
            inputDataSource.Publish(inputObs);

            // The CRS can be null here when the input code matches no known system. In that case
            // only the input side gets published.
            if (Geographic2DCrs == null)
            {
                return;
            }
            var workingGeo2D = Geographic2DCrs.ToWorking(inputGeo2D);
            if (!workingGeo2D.IsValid)
            {
                return;
            }
            var workingObs = new Geographic2DObservation(systemTime, workingGeo2D, sigmaLatitude, sigmaLongitude, covariance);
            workingDataSource.Publish(workingObs);
        }
        /// <summary>
        /// Publish the input observation.
        /// </summary>
        /// <param name="inputGeographic2DObservation">The observation to publish.</param>
        public void Publish(Geographic2DObservation inputGeographic2DObservation)
        {
            var inputGeo2D = inputGeographic2DObservation.Geographic2D;
            if (!inputGeo2D.IsValid)
            {
                return;
            }

            // Use the publisher's CrsCode.
            if (Geographic2DCrs != null)
            {
                inputGeo2D.CrsCode = Geographic2DCrs.CrsCode;
            }

            inputDataSource.Publish(inputGeographic2DObservation);

            if (Geographic2DCrs == null)
            {
                return;
            }

            var workingGeo2D = Geographic2DCrs.ToWorking(inputGeo2D);
            if (!workingGeo2D.IsValid)
            {
                return;
            }
            var workingObs = new Geographic2DObservation(inputGeographic2DObservation.SystemTime,
                                                         workingGeo2D,
                                                         inputGeographic2DObservation.SigmaLatitude,
                                                         inputGeographic2DObservation.SigmaLongitude,
                                                         inputGeographic2DObservation.CovarianceLatLon);
            workingDataSource.Publish(workingObs);
        }
        /// <summary>
        /// Publish the observation using specified error set.
        /// </summary>
        /// <param name="systemTime">The time of the observation.</param>
        /// <param name="inputGeo">The input geographic 2D coordinate.</param>
        public void Publish(TimeSpan systemTime, Geographic2D inputGeo)
        {
            if (!inputGeo.IsValid)
            {
                return;
            }
            // With custom errors off the sigmas are Length.Empty, and the covariance is always
            // zero on this path.
            Publish(systemTime, inputGeo, GetSigmaLatitude(Length.Empty), GetSigmaLongitude(Length.Empty), Area.Zero);
        }

        /// <summary>
        /// Dispose of the object.
        /// </summary>
        public void Dispose()
        {
            // Unhooking the handler lets the geodesy system be removed after this publisher is
            // disposed.
            if (geographic2DCrs != null)
            {
                geographic2DCrs.Removing -= OnGeodesyRemoving;
            }
        }
    }
}
