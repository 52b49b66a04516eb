/*
 * Serves as the shared base for NMEA strategies that yield a 2D position. It holds latency,
 * timing, error and input-CRS settings and serialises them to XML. It publishes each position
 * twice: once in the input CRS, then converted to the working CRS. The constructor builds the
 * strategy's data source and adds the working and input child sources before derived constructors
 * add their own. While a CRS is assigned as input, the strategy subscribes to its Removing event
 * and vetoes that removal; Dispose drops the subscription.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using Area = ElleVo.Common.Units.Area;

namespace ElleVo.IO.NmeaInput.Models
{
    public abstract class NmeaPositionStrategy : NmeaStrategy
    {
        private const string WorkingGeographicUniqueName = "Geographic2D";
        private const string InputGeographicUniqueName = "Input Geo2d";

        private double expectedUpdateFrequency;

        private IGeographic2DCrs geographic2DCrs;

        /// <summary>
        /// Defaults are set before the data sources are built. The input source's CRS delegate
        /// reads InputGeographic2DCrs each time it runs, and the working source's delegate reads
        /// Geodesy's current Working CRS the same way.
        /// </summary>
        protected NmeaPositionStrategy(IUniqueName parent, string category, Type dataSentenceType) : base(parent, category, dataSentenceType)
        {
            Latency = TimeSpan.FromMilliseconds(0.0);
            StaleDataMonitor = new StaleMonitor();
            ExpectedUpdateFrequency = 1.0;
            InputGeographic2DCrs = Geodesy.Instance.WGS84;

            DataSource = DataSourceFactory.CreateForDataSentence(UniqueName.CreateForNamespace(parent.Id, category), dataSentenceType, this);
            WorkingSource = Geographic2DDataSource.Create(DataSource.Id, WorkingGeographicUniqueName, () => Geodesy.Instance.Working);
            DataSource.AddChild(WorkingSource);
            InputSource = Geographic2DDataSource.Create(DataSource.Id, InputGeographicUniqueName, () => InputGeographic2DCrs, "(Input)");
            DataSource.AddChild(InputSource);
        }

        /// <summary>
        /// Starts a fresh element with a Version attribute that derived classes append to.
        /// UseCustomErrors is stored as an attribute rather than a child element, and FromXElement
        /// reads it the same way. The CRS id is omitted when no input CRS is set.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var element = new XElement(name, new XAttribute("Version", "1.0"));
            element.Add(new XElement("Latency", Latency));
            element.Add(new XElement("UseSentenceTime", UseSentenceTime));

            if (InputGeographic2DCrs != null)
                element.Add(new XElement("GeographicCrsId", InputGeographic2DCrs.CrsCode));

            element.Add(new XElement("ExpectedUpdateFrequency", ExpectedUpdateFrequency));
            element.Add(new XAttribute("UseCustomErrors", UseCustomErrors));
            element.Add(SigmaLatitude.ToXElement("SigmaLatitude"));
            element.Add(SigmaLongitude.ToXElement("SigmaLongitude"));

            return element;
        }

        public override void FromXElement(XElement element)
        {
            // A missing Latency element keeps the current value instead of resetting it.
            Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
            UseSentenceTime = (bool?)element.Element("UseSentenceTime") ?? false;

            var crsCode = (int?)element.Element("GeographicCrsId");

            // An absent id leaves the current CRS in place. An id that matches nothing in
            // Geographic2DSystems yields null, which the next check replaces with WGS84.
            if (crsCode.HasValue)
                InputGeographic2DCrs = Geodesy.Instance.Geographic2DSystems.FirstOrDefault(i => i.CrsCode == crsCode.Value);

            if (InputGeographic2DCrs == null)
                InputGeographic2DCrs = Geodesy.Instance.WGS84;

            ExpectedUpdateFrequency = element.GetElementValue<double>("ExpectedUpdateFrequency", 1.0);
            UseCustomErrors = element.GetAttributeValue<bool>("UseCustomErrors", false);
            SigmaLatitude = element.Element("SigmaLatitude") != null ? new Length(element.Element("SigmaLatitude")) : Length.FromDistance(0.0);
            SigmaLongitude = element.Element("SigmaLongitude") != null ? new Length(element.Element("SigmaLongitude")) : Length.FromDistance(0.0);
        }

        public Geographic2DDataSource InputSource { get; private set; }
        public Geographic2DDataSource WorkingSource { get; private set; }
        public bool UseSentenceTime { get; set; }

        /// <summary>
        /// The setter moves the Removing subscription from the old CRS to the new one, so only the
        /// CRS currently in use can block its own removal.
        /// </summary>
        public IGeographic2DCrs InputGeographic2DCrs
        {
            get => geographic2DCrs;
            set
            {
                if (geographic2DCrs != null)
                    geographic2DCrs.Removing -= OnGeodesyRemoving;

                geographic2DCrs = value;

                if (geographic2DCrs != null)
                    geographic2DCrs.Removing += OnGeodesyRemoving;
            }
        }

        public bool UseCustomErrors { get; set; }
        public Length SigmaLatitude { get; set; }
        public Length SigmaLongitude { get; set; }

        /// <summary>
        /// Invalid input positions are dropped before anything is published. Otherwise, a copy
        /// stamped with the input CRS code is published, then converted to the working CRS. If that
        /// conversion gives an invalid result, the input observation stays published but the
        /// working one is skipped. The area sigma is always zero.
        /// </summary>
        protected void PublishPosition(TimeSpan systemTime, Geographic2D inputGeo, Length sigmaLatitude, Length sigmaLongitude)
        {
            if (!inputGeo.IsValid)
                return;

            Area sigmaPosition = Area.Zero;

            var geographic2D = new Geographic2D(inputGeo) { CrsCode = InputGeographic2DCrs.CrsCode };

            var inputObs = new Geographic2DObservation(systemTime, geographic2D, sigmaLatitude, sigmaLongitude, sigmaPosition);

            InputSource.Publish(inputObs);

            var workingGeo = InputGeographic2DCrs.ToWorking(geographic2D);

            if (!workingGeo.IsValid)
                return;

            var workingObs = new Geographic2DObservation(systemTime, workingGeo, sigmaLatitude, sigmaLongitude, sigmaPosition);

            WorkingSource.Publish(workingObs);
        }

        /// <summary>
        /// Maps fix quality to a nominal accuracy: DGPS gives 2 m, RTK 0.2 m, FloatRTK 0.5 m and
        /// PPS an invalid length. Every other value, SPS included, gives 10 m.
        /// </summary>
        protected Length ErrorFromFixFixQuality(FixQuality fixQuality)
        {
            var accuracyEstimate = Length.Invalid;

            switch (fixQuality)
            {
                case FixQuality.DGPS:
                    accuracyEstimate = new Length(2, LengthUnit.Metre);
                    break;

                case FixQuality.RTK:
                    accuracyEstimate = new Length(0.2, LengthUnit.Metre);
                    break;

                case FixQuality.FloatRTK:
                    accuracyEstimate = new Length(0.5, LengthUnit.Metre);
                    break;

                case FixQuality.PPS:
                    break;

                default:
                    accuracyEstimate = new Length(10, LengthUnit.Metre);
                    break;
            }

            return accuracyEstimate;
        }

        /// <summary>
        /// Cancels removal of the input CRS and writes a trace message naming the data source that
        /// uses it.
        /// </summary>
        private void OnGeodesyRemoving(object sender, CancelEventArgs<TraceData> e)
        {
            e.Value.Message = $"{geographic2DCrs.CrsDescription} is used by {DataSource.FullName}.";
            e.Cancel = true;
        }

        /// <summary>
        /// Unsubscribes from the input CRS so that it no longer vetoes removal once this strategy
        /// is disposed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (InputGeographic2DCrs != null)
                InputGeographic2DCrs.Removing -= OnGeodesyRemoving;
        }
    }
}
