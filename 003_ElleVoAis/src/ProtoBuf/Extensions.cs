/*
 * Converts between the DTO message classes and the application's AIS models, one FromDto and one
 * ToDto for each pair: Class A position report, dynamic, static, and message types 5, 18, 19 and
 * 24. Each method copies fields one by one into a new object and leaves its input unchanged. Enums
 * are cast by numeric value, and time travels as Unix seconds on the DTO side and as UtcTime on
 * the model side. A null argument throws NullReferenceException when its first member is read.
 */
using ElleVo.Ais.Models;
using ElleVo.Common;
using ElleVo.Common.Ais;
using ElleVo.Common.Time;

namespace ElleVo.Ais.ProtoBuf
{
    internal static class Extensions
    {
        /// <summary>
        /// The navigation status and maneuver enums are cast by number, so both enum pairs must
        /// keep matching values; a number missing from the target enum passes through without a
        /// name. PosixTime becomes UtcTime through FromUnixTime.
        /// </summary>
        public static AisPositionReportClassA FromDto(this PositionReportClassA value)
        {
            var m = new AisPositionReportClassA
            {
                MessageType = value.MessageType,
                RepeatIndicator = value.RepeatIndicator,
                Mmsi = value.Mmsi,
                NavigationStatus = (Common.Ais.AisNavigationStatus)value.NavigationStatus,
                Rot = value.Rot,
                Sog = value.Sog,
                Accuracy = value.Accuracy,
                Longitude = value.Longitude,
                Latitude = value.Latitude,
                Cog = value.Cog,
                Hdg = value.Hdg,
                TimeStamp = value.TimeStamp,
                ManeuverIndicator = (Common.Ais.ManeuverIndicator)value.ManeuverIndicator,
                Raim = value.Raim,
                RadioStatus = value.RadioStatus,
                UtcTime = value.PosixTime.FromUnixTime()
            };

            return m;
        }

        /// <summary>
        /// Mirror of FromDto for the Class A report, so a round trip keeps every field. The
        /// maneuver value maps to the DTO's nested Maneuver enum. UtcTime is written as epoch
        /// seconds through ToUnixTime().TotalSeconds.
        /// </summary>
        public static PositionReportClassA ToDto(this AisPositionReportClassA value)
        {
            var m = new PositionReportClassA
            {
                MessageType = value.MessageType,
                RepeatIndicator = value.RepeatIndicator,
                Mmsi = value.Mmsi,
                NavigationStatus = (NavigationStatus)value.NavigationStatus,
                Rot = value.Rot,
                Sog = value.Sog,
                Accuracy = value.Accuracy,
                Longitude = value.Longitude,
                Latitude = value.Latitude,
                Cog = value.Cog,
                Hdg = value.Hdg,
                TimeStamp = value.TimeStamp,
                ManeuverIndicator = (PositionReportClassA.Types.Maneuver)value.ManeuverIndicator,
                Raim = value.Raim,
                RadioStatus = value.RadioStatus,
                PosixTime = value.UtcTime.ToUnixTime().TotalSeconds
            };

            return m;
        }


        /// <summary>
        /// Field names differ between the two sides: Lon and Lat become Longitude and Latitude,
        /// Heading becomes Hdg, and UtcTimeStamp becomes UtcTime. The uint StaticHash is cast to
        /// int, so in the default unchecked context 4294967295 becomes -1.
        /// </summary>
        public static AisMessageDynamic FromDto(this AisDynamic value)
        {
            var m = new AisMessageDynamic
            {
                Mmsi = value.Mmsi,
                Rot = value.Rot,
                Sog = value.Sog,
                Accuracy = value.Accuracy,
                Longitude = value.Lon,
                Latitude = value.Lat,
                Cog = value.Cog,
                Hdg = value.Heading,
                UtcTime = value.UtcTimeStamp.FromUnixTime(),
                StaticHash = (int) value.StaticHash
            };

            return m;
        }

        /// <summary>
        /// Takes the ICommonDynamic interface, so any model that implements it can be sent. The int
        /// StaticHash is cast back to uint, so -1 becomes 4294967295 and the FromDto cast restores
        /// the same -1. UtcTime becomes epoch seconds.
        /// </summary>
        public static AisDynamic ToDto(this ICommonDynamic value)
        {
            var m = new AisDynamic
            {
                Mmsi = value.Mmsi,
                Sog = value.Sog,
                Accuracy = value.Accuracy,
                Lon = value.Longitude,
                Lat = value.Latitude,
                Cog = value.Cog,
                Heading = value.Hdg,
                UtcTimeStamp = value.UtcTime.ToUnixTime().TotalSeconds,
                StaticHash = (uint) value.StaticHash
            };

            return m;
        }

        /// <summary>
        /// Static data carries no message type, repeat indicator or AIS version, unlike the type 5
        /// conversion. The four hull dimensions go into the *Int properties. The ship type and fix
        /// type enums are cast by numeric value.
        /// </summary>
        public static AisMessageStatic FromDto(this AisStatic dto)
        {
            var model = new AisMessageStatic
            {
                Mmsi = dto.Mmsi,
                ImoNumber = dto.ImoNumber,
                CallSign = dto.CallSign,
                VesselName = dto.VesselName,
                ShipType = (Common.Ais.ShipType)dto.ShipType,
                DimensionToBowInt = dto.DimensionToBow,
                DimensionToSternInt = dto.DimensionToStern,
                DimensionToPortInt = dto.DimensionToPort,
                DimensionToStbdInt = dto.DimensionToStbd,
                FixType = (Common.Ais.Epfd)dto.FixType,
                EtaMonth = dto.EtaMonth,
                EtaDay = dto.EtaDay,
                EtaHour = dto.EtaHour,
                EtaMinute = dto.EtaMinute,
                Draught = dto.Draught,
                Destination = dto.Destination,
                Dte = dto.Dte,
                UtcTime = dto.PosixTime.FromUnixTime()
            };

            return model;
        }


        /// <summary>
        /// Reverse of the static FromDto. The dimensions are read from the *Int properties, and
        /// UtcTime is written as epoch seconds.
        /// </summary>
        public static AisStatic ToDto(this AisMessageStatic model)
        {
            var dto = new AisStatic
            {
                Mmsi = model.Mmsi,
                ImoNumber = model.ImoNumber,
                CallSign = model.CallSign,
                VesselName = model.VesselName,
                ShipType = (ShipType)model.ShipType,
                DimensionToBow = model.DimensionToBowInt,
                DimensionToStern = model.DimensionToSternInt,
                DimensionToPort = model.DimensionToPortInt,
                DimensionToStbd = model.DimensionToStbdInt,
                FixType = (Epfd)model.FixType,
                EtaMonth = model.EtaMonth,
                EtaDay = model.EtaDay,
                EtaHour = model.EtaHour,
                EtaMinute = model.EtaMinute,
                Draught = model.Draught,
                Destination = model.Destination,
                Dte = model.Dte,
                PosixTime = model.UtcTime.ToUnixTime().TotalSeconds
            };

            return dto;
        }

        /// <summary>
        /// Same mapping as the static conversion, plus MessageType, RepeatIndicator and AisVersion.
        /// Enum casts follow the same numeric-match rule.
        /// </summary>
        public static AisMessageType5 FromDto(this MessageType5 dto)
        {
            var model = new AisMessageType5
            {
                MessageType = dto.MessageType,
                RepeatIndicator = dto.RepeatIndicator,
                Mmsi = dto.Mmsi,
                AisVersion = dto.AisVersion,
                ImoNumber = dto.ImoNumber,
                CallSign = dto.CallSign,
                VesselName = dto.VesselName,
                ShipType = (Common.Ais.ShipType)dto.ShipType,
                DimensionToBowInt = dto.DimensionToBow,
                DimensionToSternInt = dto.DimensionToStern,
                DimensionToPortInt = dto.DimensionToPort,
                DimensionToStbdInt = dto.DimensionToStbd,
                FixType = (Common.Ais.Epfd)dto.FixType,
                EtaMonth = dto.EtaMonth,
                EtaDay = dto.EtaDay,
                EtaHour = dto.EtaHour,
                EtaMinute = dto.EtaMinute,
                Draught = dto.Draught,
                Destination = dto.Destination,
                Dte = dto.Dte,
                UtcTime = dto.PosixTime.FromUnixTime()
            };

            return model;
        }

        /// <summary>
        /// Reverse of the type 5 FromDto, field for field, with UtcTime turned into epoch seconds
        /// through ToUnixTime().TotalSeconds.
        /// </summary>
        public static MessageType5 ToDto(this AisMessageType5 model)
        {
            var dto = new MessageType5
            {
                MessageType = model.MessageType,
                RepeatIndicator = model.RepeatIndicator,
                Mmsi = model.Mmsi,
                AisVersion = model.AisVersion,
                ImoNumber = model.ImoNumber,
                CallSign = model.CallSign,
                VesselName = model.VesselName,
                ShipType = (ShipType)model.ShipType,
                DimensionToBow = model.DimensionToBowInt,
                DimensionToStern = model.DimensionToSternInt,
                DimensionToPort = model.DimensionToPortInt,
                DimensionToStbd = model.DimensionToStbdInt,
                FixType = (Epfd)model.FixType,
                EtaMonth = model.EtaMonth,
                EtaDay = model.EtaDay,
                EtaHour = model.EtaHour,
                EtaMinute = model.EtaMinute,
                Draught = model.Draught,
                Destination = model.Destination,
                Dte = model.Dte,
                PosixTime = model.UtcTime.ToUnixTime().TotalSeconds
            };

            return dto;
        }

        /// <summary>
        /// Copies the position fields and the CsUnit, Display, Dsc, Band, Msg22 and Assigned values
        /// as they are. The DTO's Raim feeds the model property spelled RAIM.
        /// </summary>
        public static AisMessageType18 FromDto(this MessageType18 dto)
        {
            var model = new AisMessageType18
            {
                MessageType = dto.MessageType,
                RepeatIndicator = dto.RepeatIndicator,
                Mmsi = dto.Mmsi,
                Sog = dto.Sog,
                Accuracy = dto.Accuracy,
                Longitude = dto.Longitude,
                Latitude = dto.Latitude,
                Cog = dto.Cog,
                Hdg = dto.Hdg,
                TimeStamp = dto.TimeStamp,
                CsUnit = dto.CsUnit,
                Display = dto.Display,
                Dsc = dto.Dsc,
                Band = dto.Band,
                Msg22 = dto.Msg22,
                Assigned = dto.Assigned,
                RAIM = dto.Raim,
                RadioStatus = dto.RadioStatus,
                UtcTime = dto.PosixTime.FromUnixTime()
            };

            return model;
        }

        /// <summary>
        /// Reverse of the type 18 FromDto: the model's RAIM is written to the DTO's Raim, and
        /// UtcTime becomes epoch seconds.
        /// </summary>
        public static MessageType18 ToDto(this AisMessageType18 model)
        {
            var dto = new MessageType18
            {
                MessageType = model.MessageType,
                RepeatIndicator = model.RepeatIndicator,
                Mmsi = model.Mmsi,
                Sog = model.Sog,
                Accuracy = model.Accuracy,
                Longitude = model.Longitude,
                Latitude = model.Latitude,
                Cog = model.Cog,
                Hdg = model.Hdg,
                TimeStamp = model.TimeStamp,
                CsUnit = model.CsUnit,
                Display = model.Display,
                Dsc = model.Dsc,
                Band = model.Band,
                Msg22 = model.Msg22,
                Assigned = model.Assigned,
                Raim = model.RAIM,
                RadioStatus = model.RadioStatus,
                PosixTime = model.UtcTime.ToUnixTime().TotalSeconds
            };

            return dto;
        }

        /// <summary>
        /// Type 19 puts position and static data in one message, so both kinds of field are copied
        /// together. ShipType and FixType are cast by number, and dimensions go to the *Int
        /// properties.
        /// </summary>
        public static AisMessageType19 FromDto(this MessageType19 dto)
        {
            var model = new AisMessageType19
            {
                MessageType = dto.MessageType,
                RepeatIndicator = dto.RepeatIndicator,
                Mmsi = dto.Mmsi,
                Sog = dto.Sog,
                Accuracy = dto.Accuracy,
                Longitude = dto.Longitude,
                Latitude = dto.Latitude,
                Cog = dto.Cog,
                Hdg = dto.Hdg,
                TimeStamp = dto.TimeStamp,
                VesselName = dto.VesselName,
                ShipType = (Common.Ais.ShipType)dto.ShipType,
                DimensionToBowInt = dto.DimensionToBow,
                DimensionToSternInt = dto.DimensionToStern,
                DimensionToPortInt = dto.DimensionToPort,
                DimensionToStbdInt = dto.DimensionToStbd,
                FixType = (Common.Ais.Epfd)dto.FixType,
                Raim = dto.Raim,
                Dte = dto.Dte,
                Assigned = dto.Assigned,
                UtcTime = dto.PosixTime.FromUnixTime()
            };

            return model;
        }

        /// <summary>
        /// Reverse of the type 19 FromDto, reading the *Int dimensions and writing epoch seconds.
        /// </summary>
        public static MessageType19 ToDto(this AisMessageType19 model)
        {
            var dto = new MessageType19
            {
                MessageType = model.MessageType,
                RepeatIndicator = model.RepeatIndicator,
                Mmsi = model.Mmsi,
                Sog = model.Sog,
                Accuracy = model.Accuracy,
                Longitude = model.Longitude,
                Latitude = model.Latitude,
                Cog = model.Cog,
                Hdg = model.Hdg,
                TimeStamp = model.TimeStamp,
                VesselName = model.VesselName,
                ShipType = (ShipType)model.ShipType,
                DimensionToBow = model.DimensionToBowInt,
                DimensionToStern = model.DimensionToSternInt,
                DimensionToPort = model.DimensionToPortInt,
                DimensionToStbd = model.DimensionToStbdInt,
                FixType = (Epfd)model.FixType,
                Raim = model.Raim,
                Dte = model.Dte,
                Assigned = model.Assigned,
                PosixTime = model.UtcTime.ToUnixTime().TotalSeconds
            };

            return dto;
        }

        /// <summary>
        /// Copies every field whatever PartNumber holds, so name, vendor, call sign and dimension
        /// fields all cross over in either part. MothershipMmsi is copied as it is.
        /// </summary>
        public static AisMessageType24 FromDto(this MessageType24 dto)
        {
            var model = new AisMessageType24
            {
                MessageType = dto.MessageType,
                RepeatIndicator = dto.RepeatIndicator,
                Mmsi = dto.Mmsi,
                PartNumber = dto.PartNumber,
                VesselName = dto.VesselName,
                ShipType = (Common.Ais.ShipType)dto.ShipType,
                VendorId = dto.VendorId,
                Model = dto.Model,
                Serial = dto.Serial,
                CallSign = dto.CallSign,
                DimensionToBowInt = dto.DimensionToBow,
                DimensionToSternInt = dto.DimensionToStern,
                DimensionToPortInt = dto.DimensionToPort,
                DimensionToStbdInt = dto.DimensionToStbd,
                MothershipMmsi = dto.MothershipMmsi,
                UtcTime = dto.PosixTime.FromUnixTime()
            };

            return model;
        }

        /// <summary>
        /// Reverse of the type 24 FromDto. PartNumber is kept so the receiver can tell which part
        /// it is, and UtcTime becomes epoch seconds.
        /// </summary>
        public static MessageType24 ToDto(this AisMessageType24 model)
        {
            var dto = new MessageType24
            {
                MessageType = model.MessageType,
                RepeatIndicator = model.RepeatIndicator,
                Mmsi = model.Mmsi,
                PartNumber = model.PartNumber,
                VesselName = model.VesselName,
                ShipType = (ShipType)model.ShipType,
                VendorId = model.VendorId,
                Model = model.Model,
                Serial = model.Serial,
                CallSign = model.CallSign,
                DimensionToBow = model.DimensionToBowInt,
                DimensionToStern = model.DimensionToSternInt,
                DimensionToPort = model.DimensionToPortInt,
                DimensionToStbd = model.DimensionToStbdInt,
                MothershipMmsi = model.MothershipMmsi,
                PosixTime = model.UtcTime.ToUnixTime().TotalSeconds
            };

            return dto;
        }
    }
}
