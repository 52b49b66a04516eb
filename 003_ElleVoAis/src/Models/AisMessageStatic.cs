using System;
using ElleVo.Common.Ais;
using ElleVo.Common.Units;

namespace ElleVo.Ais.Models
{
    /// <summary>
    /// The static and voyage part of an AIS vessel (types 5, 19 and 24), the form in which it is
    /// kept, published to the repository cache and read back. Dimensions are whole metres from the
    /// reference point, as transmitted.
    /// </summary>
    internal class AisMessageStatic : IAisMessage, ICommonStatic, IHaveETA, IHaveFixType
    {
        public static AisMessageStatic Create(AisMessageType5 message)
        {
            return new AisMessageStatic
            {
                Mmsi = message.Mmsi,
                ImoNumber = message.ImoNumber,
                CallSign = message.CallSign,
                VesselName = message.VesselName,
                ShipType = message.ShipType,
                DimensionToBowInt = message.DimensionToBowInt,
                DimensionToSternInt = message.DimensionToSternInt,
                DimensionToPortInt = message.DimensionToPortInt,
                DimensionToStbdInt = message.DimensionToStbdInt,
                FixType = message.FixType,
                EtaMonth = message.EtaMonth,
                EtaDay = message.EtaDay,
                EtaHour = message.EtaHour,
                EtaMinute = message.EtaMinute,
                Draught = message.Draught,
                Destination = message.Destination,
                Dte = message.Dte,
                UtcTime = message.UtcTime
            };
        }

        /// <summary>
        /// Type 19 carries no call sign, IMO number, voyage or ETA.
        /// </summary>
        public static AisMessageStatic Create(AisMessageType19 message)
        {
            return new AisMessageStatic
            {
                Mmsi = message.Mmsi,
                CallSign = string.Empty,
                VesselName = message.VesselName,
                ShipType = message.ShipType,
                DimensionToBowInt = message.DimensionToBowInt,
                DimensionToSternInt = message.DimensionToSternInt,
                DimensionToPortInt = message.DimensionToPortInt,
                DimensionToStbdInt = message.DimensionToStbdInt,
                FixType = message.FixType,
                Destination = string.Empty,
                Dte = message.Dte,
                UtcTime = message.UtcTime
            };
        }

        /// <summary>
        /// Each part of a type 24 carries its own fields (part A the name, part B the type, call
        /// sign and dimensions); the fields of the other part are left empty.
        /// </summary>
        public static AisMessageStatic Create(AisMessageType24 message)
        {
            return new AisMessageStatic
            {
                Mmsi = message.Mmsi,
                CallSign = message.CallSign,
                VesselName = message.VesselName,
                ShipType = message.ShipType,
                DimensionToBowInt = message.DimensionToBowInt,
                DimensionToSternInt = message.DimensionToSternInt,
                DimensionToPortInt = message.DimensionToPortInt,
                DimensionToStbdInt = message.DimensionToStbdInt,
                Destination = string.Empty,
                UtcTime = message.UtcTime
            };
        }

        public uint Mmsi { get; set; }

        public uint ImoNumber { get; set; }

        public string CallSign { get; set; } = string.Empty;

        public string VesselName { get; set; } = string.Empty;

        public ShipType ShipType { get; set; }

        public uint DimensionToBowInt { get; set; }

        public uint DimensionToSternInt { get; set; }

        public uint DimensionToPortInt { get; set; }

        public uint DimensionToStbdInt { get; set; }

        public Length DimensionToBow => Length.FromMetres(DimensionToBowInt);

        public Length DimensionToStern => Length.FromMetres(DimensionToSternInt);

        public Length DimensionToPort => Length.FromMetres(DimensionToPortInt);

        public Length DimensionToStbd => Length.FromMetres(DimensionToStbdInt);

        public Epfd FixType { get; set; }

        public uint EtaMonth { get; set; }

        public uint EtaDay { get; set; }

        public uint EtaHour { get; set; }

        public uint EtaMinute { get; set; }

        /// <summary>
        /// Draught in metres.
        /// </summary>
        public double Draught { get; set; }

        public string Destination { get; set; } = string.Empty;

        /// <summary>
        /// Data terminal equipment: false when ready.
        /// </summary>
        public bool Dte { get; set; }

        public DateTime UtcTime { get; set; }

        /// <summary>
        /// The hash covers the content that travels through the repository cache, not the time,
        /// and is the same in every process (string hashes of the framework are not), because it
        /// is sent with the positions and compared by the receivers to tell whether their static
        /// data is current.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hash = (int)2166136261;
                hash = Combine(hash, (int)Mmsi);
                hash = Combine(hash, (int)ImoNumber);
                hash = Combine(hash, CallSign);
                hash = Combine(hash, VesselName);
                hash = Combine(hash, (int)ShipType);
                hash = Combine(hash, (int)DimensionToBowInt);
                hash = Combine(hash, (int)DimensionToSternInt);
                hash = Combine(hash, (int)DimensionToPortInt);
                hash = Combine(hash, (int)DimensionToStbdInt);
                hash = Combine(hash, (int)FixType);
                hash = Combine(hash, (int)EtaMonth);
                hash = Combine(hash, (int)EtaDay);
                hash = Combine(hash, (int)EtaHour);
                hash = Combine(hash, (int)EtaMinute);
                hash = Combine(hash, (int)Math.Round(Draught * 10));
                hash = Combine(hash, Destination);
                hash = Combine(hash, Dte ? 1 : 0);
                return hash;
            }
        }

        private static int Combine(int hash, int value)
        {
            unchecked
            {
                return (hash ^ value) * 16777619;
            }
        }

        private static int Combine(int hash, string value)
        {
            unchecked
            {
                foreach (var c in value ?? string.Empty)
                {
                    hash = Combine(hash, c);
                }

                return Combine(hash, 0);
            }
        }
    }
}
