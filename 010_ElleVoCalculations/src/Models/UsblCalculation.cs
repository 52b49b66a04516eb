/*
 * Turns each USBL fix into a geographic position and elevation for the beacon named in the fix. An
 * observer on a USBL data source calls OnUsblObservation. That method finds the sensor by beacon
 * code, takes the vehicle's position, heading and elevation at the fix time from the body-state
 * provider, and moves that state through the configured lever arm to the hydrophone. It then
 * applies the fix's X/Y/Z either on the projected grid or as a range and bearing. When IsUsed is
 * set, hydrophone results go to this calculation's transceiver data sources, beacon results are
 * published on the sensor, and NewUsblCalculation is raised.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Media;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Acoustics;
using ElleVo.Acoustics.Interfaces;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using Area = ElleVo.Common.Units.Area;
using CoordinateExtensions = ElleVo.Geodetics.Extensions.CoordinateExtensions;

namespace ElleVo.Calculations.Models
{
    /// <summary>
    /// Carries one calculation's inputs and results: the sensor, the raw fix, and the beacon and
    /// hydrophone observations that were published for it.
    /// </summary>
    public class UsblCalcuationEventArgs : EventArgs
    {
        public IUsblSensor UsblSensor { get; set; }
        public UsblObservation UsblObservation { get; set; }

        public Geographic2DObservation BeaconGeographic2DObservation { get; set; }
        public ElevationObservation BeaconElevationObservation { get; set; }

        public Geographic2DObservation HydrophoneGeographic2DObservation { get; set; }
        public ElevationObservation HydrophoneElevationObservation { get; set; }
    }

    public static class UsblCalculationFactory
    {
        /// <summary>
        /// Create and return a USBL Calculation
        /// </summary>
        public static UsblCalculation CreateFromXElement(XElement element, IBodyStateObservationProvider bodyStateObservationprovider, ICalculation parent)
        {
            // The Id attribute is required, because the non-nullable Guid cast throws when the
            // attribute is missing.
            UsblCalculation usblCalc = new UsblCalculation((Guid)element.Attribute("Id"), bodyStateObservationprovider, parent);
            usblCalc.FromXElement(element);
            return usblCalc;
        }
    }

    public class UsblCalculation : ICalculation, IUniqueName, ILoadable
    {
        private const string DefaultName = "USBL";
        private DataSource dataSource;
        private Geographic2DDataSource tranceiverGeo2DDataSource;
        private DataSource<ElevationObservation> tranceiverElevationDataSource;
        private IBeaconService beaconService;
        private IBodyStateObservationProvider bodyStateObservationProvider;
        private ObservationObserver<UsblObservation> usblObservationObserver;

        /// <summary>
        /// IsUsed starts true and Color is taken from the parent, so parent must be non-null. The
        /// beacon service is resolved from the Caliburn.Micro IoC container here, so the container
        /// must be configured before construction.
        /// </summary>
        public UsblCalculation(Guid id, IBodyStateObservationProvider bodyStateObservationProvider, ICalculation parent)
        {
            this.bodyStateObservationProvider = bodyStateObservationProvider;

            Id = id;
            IsUsed = true; 
            dataSource = DataSourceFactory.Create(this);

            // A delegate is passed instead of the current working geodesy, so the data source
            // reads Geodesy.Instance.Working itself.
            tranceiverGeo2DDataSource = Geographic2DDataSource.Create(dataSource.Id, typeof(Geographic2DObservation).Name, () => { return Geodesy.Instance.Working; }, "Transceiver");
            dataSource.AddChild(tranceiverGeo2DDataSource);
            tranceiverElevationDataSource = dataSource.AddChild<ElevationObservation>(typeof(ElevationObservation).Name, "Transceiver Elevation");

            Offset = new Engineering3D();
            SigmaOffset = new Engineering3D();
            Color = parent.Color;
            beaconService = IoC.Get<IBeaconService>(null);
        }

        /// <summary>
        /// Assigns the source through the UsblDataSource setter, which builds the observer after
        /// the main constructor has set up the data sources.
        /// </summary>
        public UsblCalculation(Guid id, IBodyStateObservationProvider bodyStateObservationProvider, ICalculation parent, DataSource<UsblObservation> usblDataSource)
            : this(id, bodyStateObservationProvider, parent)
        {
            UsblDataSource = usblDataSource;
        }

        public XElement ToXElement(XName name)
        {
            XElement element = new XElement(name,
                new XAttribute("Version", 1.0),
                new XAttribute("Type", DefaultName),
                new XAttribute("Id", Id),
                new XAttribute("Name", Name),
                new XAttribute("IsUsed", IsUsed));
            // The UsblDataSource element is written only when an observer exists; FromXElement
            // recreates the observer from it.
            if (usblObservationObserver != null)
                element.Add(usblObservationObserver.ToXElement("UsblDataSource"));
            element.Add(Offset.ToXElement("Offsets"));
            element.Add(SigmaOffset.ToXElement("SigmaOffsets"));
            return element;
        }

        /// <summary>
        /// A null element changes nothing. Without a UsblDataSource child, the current observer is
        /// kept; with one, the old observer is disposed before a new one is created for
        /// OnUsblObservation. A missing IsUsed attribute defaults to true.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null) 
                return;

            XElement dataSourceElement = element.Element("UsblDataSource");

            if (dataSourceElement != null)
            {
                usblObservationObserver?.Dispose();
                usblObservationObserver = ObservationObserver<UsblObservation>.Create(dataSourceElement, OnUsblObservation);
            }
            IsUsed = (bool?)element.Attribute("IsUsed") ?? true;
            Offset = new Engineering3D(element.Element("Offsets"));
            SigmaOffset = new Engineering3D(element.Element("SigmaOffsets"));
        }

        /// <summary>
        /// Reuses FromXElement; ConfigChanged is not raised here.
        /// </summary>
        public void ApplyConfig(XElement element)
        {
            FromXElement(element);
        }

        public string Name
        {
            get
            {
                // Follows the observed data source's FullName, and falls back to DefaultName when
                // no source is set.
                return UsblDataSource?.FullName ?? DefaultName;
            }
        }

        public Guid Id { get; private set; }

        public string Description
        {
            get
            {
                return Name;
            }
        }

        public DataSource DataSource => dataSource;

        public TextItem TextItem { get; private set; }

        public ICalculationViewModelFactory ViewModelFactory { get; set; }

        public Color Color { get; set; }

        /// <summary>
        /// Round-trips Color through its string form with the Color type converter.
        /// </summary>
        protected string TheColor
        {
            get
            {
                return TypeDescriptor.GetConverter(typeof(Color)).ConvertToString(Color);
            }
            set
            {
                Color = (Color)TypeDescriptor.GetConverter(typeof(Color)).ConvertFrom(value);
            }
        }

        public bool IsUsed { get; set; }

        public DataSource<UsblObservation> UsblDataSource
        {
            get
            {
                return usblObservationObserver?.DataSource;
            }
            set
            {
                // The setter passes the field by reference to ObservationObserver.Update with
                // OnUsblObservation as the handler. The getter reads the data source back from the
                // observer, so it returns null while no observer exists.
                ObservationObserver.Update(ref usblObservationObserver, value, OnUsblObservation);
            }
        }

        /// <summary>
        /// Lever arm from the vehicle reference to the hydrophone; it is applied to the vehicle
        /// state in OnUsblObservation. SigmaOffset is its uncertainty.
        /// </summary>
        public Engineering3D Offset { get; set; }

        public Engineering3D SigmaOffset { get; set; }

        /// <summary>
        /// Each failure path writes a trace line and returns without publishing. Any exception is
        /// caught and traced, so a failing fix does not reach the caller.
        /// </summary>
        protected void OnUsblObservation(object sender, UsblObservation observation)
        {
            try
            {
                IUsblSensor usbl = beaconService.FindUsblSensor(observation.Code);
                if (usbl == null)
                {
                    Trace.WriteLine(string.Format("USBL Calculation failed, beacon {0} does not exist in beacon database", observation.Code));
                    return;
                }
                // Every body-state lookup uses the fix's SystemTime. Any substituted heading,
                // elevation or attitude observation carries the position's time instead.
                Geographic2DObservation positionObservation = bodyStateObservationProvider.Geographic2DDataProvider.GetObservation(observation.SystemTime);
                if (positionObservation == null || positionObservation.Geographic2D.IsInvalid)
                {
                    Trace.WriteLine("USBL Calculation failed, reference position is invalid");
                    return;
                }
                HeadingObservation headingObservation = bodyStateObservationProvider.HeadingDataProvider.GetObservation(observation.SystemTime);
                // Without a valid heading the calculation can continue only when there is no
                // horizontal offset and the fix is not vehicle-referenced, since rotating a zero
                // X/Y offset does not depend on heading; a zero heading is then assumed.
                if (headingObservation == null || headingObservation.Heading.IsInvalid)
                {
                    if (!Offset.X.IsEmpty || !Offset.Y.IsEmpty || observation.UsblReference == UsblReference.Vessel)
                    {
                        Trace.WriteLine("USBL Calculation failed, reference vehicle heading is invalid");
                        return;
                    }
                    headingObservation = new HeadingObservation(positionObservation.SystemTime, Angle.FromDegrees(0.0), Angle.FromDegrees(0.0));
                }
                // A missing or invalid elevation falls back to zero metres instead of stopping the
                // calculation.
                ElevationObservation elevationObservation = bodyStateObservationProvider.ElevationDataProvider.GetObservation(observation.SystemTime);
                if (elevationObservation == null || elevationObservation.Elevation.IsInvalid)
                    elevationObservation = new ElevationObservation(positionObservation.SystemTime, Length.FromMetres(0.0), Length.FromMetres(0.0));
                // Pitch and roll are always zero, so the lever arm is computed without vehicle
                // attitude.
                PitchRollObservation pitchRollObservation = new PitchRollObservation(positionObservation.SystemTime, Angle.FromDegrees(0.0), Angle.FromDegrees(0.0), Angle.FromDegrees(0.0), Angle.FromDegrees(0.0));
                BodyState vehicleState = new BodyState();
                vehicleState.SetGeographic2DObservation(positionObservation);
                vehicleState.SetHeadingObservation(headingObservation);
                vehicleState.SetElevationObservation(elevationObservation);
                vehicleState.SetPitchRollObservation(pitchRollObservation);
                LeverArm hydrophoneLeverArm = new LeverArm { Offset = Offset, SigmaOffset = SigmaOffset };
                BodyState hydrophoneState = LeverArmCalc.CalculateLeverArm(vehicleState, hydrophoneLeverArm, true);
                // When the hydrophone state fails, nothing is published and the event is not
                // raised.
                if (hydrophoneState == null || hydrophoneState.Geographic2D.IsInvalid)
                {
                    Trace.WriteLine(string.Format("USBL {0} calculation translation to hydrophone failed", Name));
                }
                else
                {
                    // These start invalid. The grid-north branch leaves beaconCovarianceXY
                    // Invalid; only the range/bearing branch sets it.
                    Geographic2D beaconPosition = Geographic2D.Invalid;
                    Length beaconElevation = Length.Invalid;
                    Engineering3D beaconSigma = new Engineering3D();
                    Area beaconCovarianceXY = Area.Invalid;
                    // Grid-north-referenced fixes add X to easting and Y to northing on the projected
                    // grid, and subtract Z from the hydrophone elevation, so a positive Z places
                    // the beacon deeper.
                    if (observation.UsblReference == UsblReference.GridNorth)
                    {
                        Projected2D projected2D = hydrophoneState.Projected2D;
                        projected2D.Northing = projected2D.Northing.Add(observation.YValue);
                        projected2D.Easting = projected2D.Easting.Add(observation.XValue);
                        beaconPosition = CoordinateExtensions.ToGeographic2D(projected2D);
                        beaconElevation = hydrophoneState.Elevation.Subtract(observation.ZValue);
                        // Each axis sigma is a root-sum-square of the hydrophone sigma and the fix
                        // accuracy; for example, 0.3 m and 0.4 m give √(0.09+0.16) = 0.5 m.
                        beaconSigma.X = hydrophoneState.Position3DSigma.X.Squared().Add(observation.AccuracyX.Squared()).SquareRoot();
                        beaconSigma.Y = hydrophoneState.Position3DSigma.Y.Squared().Add(observation.AccuracyY.Squared()).SquareRoot();
                        beaconSigma.Z = hydrophoneState.Position3DSigma.Z.Squared().Add(observation.AccuracyZ.Squared()).SquareRoot();
                    }
                    else
                    {
                        // Range is the horizontal length of the X/Y offset; for example, X = 3 m
                        // and Y = 4 m give 5 m.
                        Length range = observation.XValue.Squared().Add(observation.YValue.Squared()).SquareRoot();
                        Angle angle = Angle.Bearing(observation.XValue, observation.YValue);
                        // Vessel-referenced offsets are rotated into true bearing by adding the
                        // heading, normalized to a positive angle.
                        if (observation.UsblReference == UsblReference.Vessel)
                        {
                            // For example, a 350° offset bearing with a 20° heading sums to 370°
                            // before normalization.
                            Angle bearing = angle.Add(headingObservation.Heading);
                            angle = bearing.NormalizePositive();
                        }
                        // Solves the direct geodesic problem on the working geodesy: it starts at
                        // the hydrophone and moves by the range along the angle.
                        beaconPosition = Geodesy.Instance.Working.Direct(hydrophoneState.Geographic2D, range, angle);
                        beaconElevation = hydrophoneState.Elevation.Subtract(observation.ZValue);
                        LeverArm beaconLeverArm = new LeverArm();
                        // This lever arm only supplies beaconSigma and beaconCovarianceXY. The
                        // beacon's position and elevation come from the lines above, and Z is
                        // inverted here.
                        beaconLeverArm.Offset = new Engineering3D(observation.XValue, observation.YValue, observation.ZValue.Inverse());
                        beaconLeverArm.SigmaOffset = new Engineering3D(observation.AccuracyX, observation.AccuracyY, observation.AccuracyZ);
                        BodyState beaconState = LeverArmCalc.CalculateLeverArm(hydrophoneState, beaconLeverArm, true);
                        beaconSigma = beaconState.Position3DSigma;
                        beaconCovarianceXY = beaconState.CovarianceXY;
                    }
                    // With IsUsed false, the calculation still runs but publishes nothing and
                    // raises no event.
                    if (IsUsed)
                    {
                        Geographic2DObservation hydrophonePosition = new Geographic2DObservation(observation.SystemTime, hydrophoneState.Geographic2D, hydrophoneState.SigmaLatitude, hydrophoneState.SigmaLongitude, hydrophoneState.CovarianceXY);
                        ElevationObservation hydrophoneElevation = new ElevationObservation(observation.SystemTime, hydrophoneState.Elevation, hydrophoneState.SigmaElevation);
                        tranceiverGeo2DDataSource.Publish(hydrophonePosition);
                        tranceiverElevationDataSource.Publish(hydrophoneElevation);
                        // The Y sigma goes in the slot where the hydrophone observation takes
                        // SigmaLatitude, and the X sigma in the SigmaLongitude slot.
                        Geographic2DObservation beaconPositionObservation = new Geographic2DObservation(observation.SystemTime, new Geographic2D(beaconPosition.Lat, beaconPosition.Lon, beaconPosition.CrsCode), beaconSigma.Y, beaconSigma.X, beaconCovarianceXY);
                        ElevationObservation beaconElevationObservation = new ElevationObservation(observation.SystemTime, beaconElevation, beaconSigma.Z);
                        usbl.Publish(beaconElevationObservation);
                        usbl.Publish(beaconPositionObservation);
                        NewUsblCalculation?.Invoke(this, new UsblCalcuationEventArgs() { UsblSensor = usbl, UsblObservation = observation, BeaconGeographic2DObservation = beaconPositionObservation, BeaconElevationObservation = beaconElevationObservation, HydrophoneGeographic2DObservation = hydrophonePosition, HydrophoneElevationObservation = hydrophoneElevation });
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Raised only after all four observations have been published, so handlers see results
        /// that are already published.
        /// </summary>
        public event EventHandler<UsblCalcuationEventArgs> NewUsblCalculation;

        public event EventHandler ConfigChanged;

        public void NotifyConfigChanged()
        {
            // With no subscribers, nothing happens.
            if (ConfigChanged != null)
                ConfigChanged(this, EventArgs.Empty);
        }

        public void Load()
        {
        }

        /// <summary>
        /// The observer is started in OnLoaded and stopped in Unload; Load and OnUnloaded do
        /// nothing.
        /// </summary>
        public void OnLoaded()
        {
            usblObservationObserver?.Load();
        }

        public void Unload()
        {
            usblObservationObserver?.Unload();
        }

        public void OnUnloaded()
        {
        }
    }
}
