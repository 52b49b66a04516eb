using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Ais;
using ElleVo.Common.Cad;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Cad.Transform;
using ElleVo.NavViewCore.Visualizations;

namespace ElleVo.Ais.Models
{
    /// <summary>
    /// Description of AIS static data
    /// </summary>
    internal class AisStaticData : IEquatable<AisStaticData>
    {
        ////FIELDS

        private readonly AisMessageStatic staticData;
        /// <summary>
        /// Built on first use from the static dimensions; it never changes for this instance.
        /// </summary>
        private Lazy<IReadOnlyList<AutoCadEntity>> lazyCadEntities;
        private Lazy<IReadOnlyList<AutoCadEntity>> lazyTransformedCadEntities;
        private Lazy<SpatialEntities> lazySpatialEntities;
        private IReadOnlyList<AutoCadEntity> spatialSource;
        /// <summary>
        /// Remembers the last target CRS, so transformed and spatial entities are rebuilt only when
        /// the working CRS changes.
        /// </summary>
        private ICadCoordinateTransform transform;

        ////CONSTRUCTORS

        /// <summary>
        /// Constructor to create an instance from
        /// </summary>
        /// <param name="staticData"></param>
        public AisStaticData(AisMessageStatic staticData)
        {
            this.staticData = staticData;
            this.lazyCadEntities = new Lazy<IReadOnlyList<AutoCadEntity>>(this.GetAutoCadEntities);
        }

        ////PROPERTIES

        /// <summary>
        /// An identifier for the radio rransmitter and receiver (distinguished from a vessel name)
        /// </summary>
        public string CallSign
        {
            get { return this.staticData.CallSign; }
        }

        /// <summary>
        /// Generalized classification of ship type
        /// </summary>
        public ShipType ShipType
        {
            get { return this.staticData.ShipType; }
        }

        /// <summary>
        /// The name of the vessel, if known
        /// </summary>
        public string VesselName
        {
            get { return this.staticData.VesselName; }
        }

        /// <summary>
        /// The distance from the AIS reference point to the bow of the vessel
        /// </summary>
        public Length DimensionToBow
        {
            get { return this.staticData.DimensionToBow; }
        }

        /// <summary>
        /// The distance from the AIS reference point to the port side of the vessel
        /// </summary>
        public Length DimensionToPort
        {
            get { return this.staticData.DimensionToPort; }
        }

        /// <summary>
        /// The distance from the AIS reference point to the starboard side of the vessel
        /// </summary>
        public Length DimensionToStarboard
        {
            get { return this.staticData.DimensionToStbd; }
        }

        /// <summary>
        /// The distance from the AIS reference point to the stern of the vessel
        /// </summary>
        public Length DimensionToStern
        {
            get { return this.staticData.DimensionToStern; }
        }

        /// <summary>
        /// The positioning system source, if available
        /// </summary>
        public Epfd? FixType
        {
            get
            {
                IHaveFixType haveFixType = staticData;
                return haveFixType?.FixType;
            }
        }

        /// <summary>
        /// The time at which the static information was transmitted
        /// </summary>
        public DateTime Timestamp
        {
            get { return staticData.UtcTime; }
        }

        public DateTime? ETA
        {
            get
            {
                IHaveETA etaData = staticData;
                if (etaData != null)
                {
                    DateTime now = TimeController.UtcNow;
                    int year = now.Year;
                    // A zero month, day or hour counts as not available and gives no ETA, so an
                    // ETA at hour 0 cannot be shown.
                    if (etaData.EtaMonth == 0 || etaData.EtaDay == 0 || etaData.EtaHour == 0)
                        return null;
                    int day = (int)etaData.EtaDay;
                    int hour = (int)etaData.EtaHour;
                    // An hour of 24 or more moves to midnight of the next day, e.g. day 14 hour 24
                    // becomes day 15 hour 0.
                    if (hour >= 24)
                    {
                        //round to next day, it does not matter enough to round up further
                        hour = 0;
                        day++;
                    }

                    // The current UTC year is always used; a day past month end, such as 31 in
                    // April, throws and gives null.
                    try
                    {
                        return new DateTime(year, (int)etaData.EtaMonth, day, hour, 0, 0, DateTimeKind.Utc);
                    }
                    catch
                    {
                        return null;
                    }
                }
                return null;
            }
        }

        public string Destination
        {
            get { return this.staticData.Destination; }
        }

        /// <summary>
        /// Get the default creation of AIS entities in Local CRS coordinates
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<AutoCadEntity> GetAutoCadEntities()
        {
            uint toBow = this.staticData.DimensionToBowInt;
            uint toStern = this.staticData.DimensionToSternInt;
            uint toPort = this.staticData.DimensionToPortInt;
            uint toStarboard = this.staticData.DimensionToStbdInt;

            // If no dimensions, use a default rectangle.
            if (toBow == 0 && toStern == 0 && toPort == 0 && toStarboard == 0)
            {
                toBow = toStern = 4;
                toPort = toStarboard = 1;
            }

            return CreateVesselShape(toBow, toStern, toPort, toStarboard);
        }

        /// <summary>
        /// Create an arrow pointer shaped vessel shape from 4 dimensions, where the vessel's reference point is
        /// the relative Zero position.
        /// </summary>
        /// <param name="toBow">Distance to Bow in Length units</param>
        /// <param name="toStern">Distance to Stern in Length units</param>
        /// <param name="toPort">Distance to Port side in Length units</param>
        /// <param name="toStbd">Distance to Starboard side in Length units</param>
        internal static AutoCadEntity[] CreateVesselShape(double toBow, double toStern, double toPort, double toStbd)
        {
            double length = toBow + toStern;
            double width = toPort + toStbd;

            // point order: Port Rear, Center Position, Bow, Starboard Rear and back to Port Rear.
            var portRear = new System.Windows.Point(-toPort, -toStern);
            var stbdRear = new System.Windows.Point(toStbd, -toStern);
            // The sides run straight for 80% of the length and then taper to the bow point; e.g.
            // bow 30, stern 10 puts the taper start at 22.
            var portMid = new System.Windows.Point(-toPort, length * .8 - toStern);
            var stbdMid = new System.Windows.Point(toStbd, length * .8 - toStern);
            // The bow point sits on the hull centreline, which is offset from the reference point
            // when port and starboard differ; e.g. port 2, starboard 6 gives x = 2.
            var center = new System.Windows.Point(width / 2 - toPort, toBow);

            // The last node repeats the first to close the outline.
            List<PolylineNode> nodes = new List<PolylineNode>
            {
                portRear,
                portMid,
                center,
                stbdMid,
                stbdRear,
                portRear
            };

            var entities = new AutoCadEntity[2];
            entities[0] = PolylineEntity.Create(new List<PolylineNode>(nodes));
            // A small circle marks the AIS reference point at the local origin.
            entities[1] = AutoCadEntityFactory.CreateCircle(0, 0, 0.25, 1); // ZeroP marker

            return entities;
        }

        private IReadOnlyList<AutoCadEntity> CreateTransformedCadEntities(IProjectedCrs crs)
        {
            //create a source EPSH CRS
            this.transform = EpsgProjectedCadTransform.Create(1, crs.CrsCode, 0, 0, 0, 0, 0, 1, 1);
            // Sets the transform as a side effect; GetTransformedEntities compares against its
            // TargetCrs.
            return lazyCadEntities.Value.Select(i => this.transform.Transform(i)).ToList();
        }

        public IReadOnlyList<AutoCadEntity> GetTransformedEntities(IProjectedCrs crs)
        {
            //Allow for a Material to be reused vor outher map views with the same working CRS, until it changes.
            if (this.transform?.TargetCrs != crs.CrsCode)
            {
                this.lazyTransformedCadEntities = new Lazy<IReadOnlyList<AutoCadEntity>>(() => CreateTransformedCadEntities(crs));
            }

            return this.lazyTransformedCadEntities.Value;
        }

        public SpatialEntities GetSpatialEntities(IProjectedCrs crs)
        {
            //Allow for a Material to be reused vor outher map views with the same working CRS, until it changes.
            IReadOnlyList<AutoCadEntity> transformed = this.GetTransformedEntities(crs);
            if (this.lazySpatialEntities == null || !ReferenceEquals(this.spatialSource, transformed))
            {
                this.spatialSource = transformed;
                this.lazySpatialEntities = new Lazy<SpatialEntities>(() => 
                    SpatialEntities.Create(transformed));
            }

            return this.lazySpatialEntities.Value;
        }

        public SpatialEntities SpatialEntities
        {
            get { return GetSpatialEntities(Geodesy.Instance.Working); }
        }


        /// <summary>
        /// Colours depend on ship type only; any type not listed gets pink.
        /// </summary>
        public System.Windows.Media.SolidColorBrush GetBrush()
        {
            switch (this.ShipType)
            {
                case ShipType.Fishing:
                    return System.Windows.Media.Brushes.Salmon;
                case ShipType.DredgingUnderwaterOps:
                    return System.Windows.Media.Brushes.Aqua;
                case ShipType.DivingOps:
                    return System.Windows.Media.Brushes.Red;
                case ShipType.MilitaryOps:
                    return System.Windows.Media.Brushes.DarkOliveGreen;
                case ShipType.Sailing:
                case ShipType.PleasureCraft:
                    return System.Windows.Media.Brushes.Azure;
                case ShipType.Pilot:
                    return System.Windows.Media.Brushes.LightBlue;
                case ShipType.SearchAndRescue:
                    return System.Windows.Media.Brushes.Orange;
                case ShipType.Tug:
                    return System.Windows.Media.Brushes.LightBlue;
                case ShipType.PortTender:
                    return System.Windows.Media.Brushes.LightBlue;
                case ShipType.AntiPollutionEquipment:
                    return System.Windows.Media.Brushes.White;
                case ShipType.LawEnforcement:
                    return System.Windows.Media.Brushes.Blue;
                case ShipType.MedicalTransport:
                    return System.Windows.Media.Brushes.Red;
                case ShipType.Passenger:
                case ShipType.PassengerHazardousA:
                case ShipType.PassengerHazardousB:
                case ShipType.PassengerHazardousC:
                case ShipType.PassengerHazardousD:
                case ShipType.PassengerReserved1:
                case ShipType.PassengerReserved2:
                case ShipType.PassengerReserved3:
                case ShipType.PassengerReserved4:
                case ShipType.PassengerNoAdditionalInfo:
                    return System.Windows.Media.Brushes.DarkBlue;
                case ShipType.Cargo:
                case ShipType.CargoHazardousA:
                case ShipType.CargoHazardousB:
                case ShipType.CargoHazardousC:
                case ShipType.CargoHazardousD:
                case ShipType.CargoReserved1:
                case ShipType.CargoReserved2:
                case ShipType.CargoReserved3:
                case ShipType.CargoReserved4:
                case ShipType.CargoNoAdditionalInfo:
                    return System.Windows.Media.Brushes.LightGreen;
                case ShipType.Tanker:
                case ShipType.TankerHazardousA:
                case ShipType.TankerHazardousB:
                case ShipType.TankerHazardousC:
                case ShipType.TankerHazardousD:
                case ShipType.TankerReserved1:
                case ShipType.TankerReserved2:
                case ShipType.TankerReserved3:
                case ShipType.TankerReserved4:
                case ShipType.TankerNoAdditionalInfo:
                    return System.Windows.Media.Brushes.Red;
                default:
                    return System.Windows.Media.Brushes.Pink;
            }
        }

        #region IEquatable

        /// <summary>
        /// Equality is by transmit time only, so two reports with the same timestamp compare equal
        /// whatever their contents.
        /// </summary>
        public bool Equals(AisStaticData other)
        {
            if (other == null) return false;

            return this.staticData.UtcTime == other.Timestamp;
        }

        /// <summary>
        /// Compares the raw integer dimensions, which decide whether the outline needs rebuilding.
        /// </summary>
        public bool DimensionsEquals(AisStaticData other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other))
                return true;

            return this.staticData.DimensionToBowInt == other.staticData.DimensionToBowInt
                && this.staticData.DimensionToSternInt == other.staticData.DimensionToSternInt
                && this.staticData.DimensionToPortInt == other.staticData.DimensionToPortInt
                && this.staticData.DimensionToStbdInt == other.staticData.DimensionToStbdInt;
        }

        #endregion //IEquatable

    } //end of class AisStaticData

} //end of namespace ElleVo.Ais.Models
