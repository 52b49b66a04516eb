/*
 * Parses one PD5 binary record entirely in its constructor, verifies its checksum, and exposes the
 * raw fields alongside scaled units and ready-made observations. Values are little-endian at fixed
 * positions. Two-byte fields become shorts or ushorts, and the eight dMG values are four-byte
 * integers stored as floats. Unlike the PD3 sentence, most scaled properties here check no
 * presence bits, and observations are offered as separate properties rather than through a list.
 */
namespace ElleVo.IO.Trdi.Models
{
    using System;
    using ElleVo.Common.Units;
    using ElleVo.Common.Extensions;
    using ElleVo.NavViewCore.Observations;
    using ElleVo.NavViewCore.Observations.ViewModels;
    using IO.Trdi.ViewModels;
    using System.IO;
    using System.Collections.Generic;
    using System.Linq;

    public class TrdiPd5 : DataSentence
    {
        public static TrdiPd5 Create(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            return new TrdiPd5(systemTime, buffer, offset, count);
        }

        public TrdiPd5(TimeSpan systemTime, byte[] buffer, int offset, int count) : base(systemTime, buffer, offset, count)
        {
            // Position n below is buffer[original offset + n - 1]; the record is read as positions
            // 1 to 88, with the checksum in the last two.
            offset--;               // Offset so it maps into BMM

            DvlId = buffer[offset + 1];
            DatStr = buffer[offset + 2];
            // Same little-endian rule as elsewhere: bytes 0x58 and 0x00 at positions 3 and 4 give
            // NumByte 88.
            NumByte = (ushort)((buffer[offset + 4] << 8) | buffer[offset + 3]);
            SysConfig = buffer[offset + 5];

            // Reads written without inner parentheses still parse as (high << 8) | low, since <<
            // binds tighter than |.
            XVelBtm = (short)(buffer[offset + 7] << 8 | buffer[offset + 6]);
            YVelBtm = (short)((buffer[offset + 9] << 8) | buffer[offset + 8]);
            ZVelBtm = (short)(buffer[offset + 11] << 8 | buffer[offset + 10]);
            EVelBtm = (short)(buffer[offset + 13] << 8 | buffer[offset + 12]);

            Bm1 = (ushort)(buffer[offset + 15] << 8 | buffer[offset + 14]);
            Bm2 = (ushort)(buffer[offset + 17] << 8 | buffer[offset + 16]);
            Bm3 = (ushort)(buffer[offset + 19] << 8 | buffer[offset + 18]);
            Bm4 = (ushort)(buffer[offset + 21] << 8 | buffer[offset + 20]);
            // BotStat, RefStat and Salinity are single bytes kept raw, with no derived property.
            BotStat = buffer[offset + 22];

            XVelRef = (short)(buffer[offset + 24] << 8 | buffer[offset + 23]);
            YVelRef = (short)(buffer[offset + 26] << 8 | buffer[offset + 25]);
            ZVelRef = (short)(buffer[offset + 28] << 8 | buffer[offset + 27]);
            EVelRef = (short)(buffer[offset + 30] << 8 | buffer[offset + 29]);

            RefStart = (short)(buffer[offset + 32] << 8 | buffer[offset + 31]);
            RefEnd = (short)(buffer[offset + 34] << 8 | buffer[offset + 33]);
            RefStat = buffer[offset + 35];

            // Ping time bytes are stored raw; no TimeSpan is built from them here.
            PingTimeHr = buffer[offset + 36];
            PingTimeMin = buffer[offset + 37];
            PingTimeSec = buffer[offset + 38];
            PingTimeMs = buffer[offset + 39];

            Bit = (ushort)(buffer[offset + 41] << 8 | buffer[offset + 40]);
            SpdSnd = (ushort)(buffer[offset + 43] << 8 | buffer[offset + 42]);
            Temp = (short)(buffer[offset + 45] << 8 | buffer[offset + 44]);
            Salinity = buffer[offset + 46];

            depth = (ushort)(buffer[offset + 48] << 8 | buffer[offset + 47]);
            pitch = (short)(buffer[offset + 50] << 8 | buffer[offset + 49]);
            roll = (short)(buffer[offset + 52] << 8 | buffer[offset + 51]);
            heading = (ushort)(buffer[offset + 54] << 8 | buffer[offset + 53]);

            // Four bytes assemble lowest-first into an int, then convert to float: bytes 0x10,
            // 0x27, 0x00, 0x00 give 10000, which DMG_Btm_East scales to 1000 m. A high byte of
            // 0x80 or more yields a negative int.
            dMG_Btm_East = (buffer[offset + 58] << 24) | (buffer[offset + 57] << 16) | (buffer[offset + 56] << 8) | buffer[offset + 55];
            dMG_Btm_North = (buffer[offset + 62] << 24) | (buffer[offset + 61] << 16) | (buffer[offset + 60] << 8) | buffer[offset + 59];
            dMG_Btm_Up = (buffer[offset + 66] << 24) | (buffer[offset + 65] << 16) | (buffer[offset + 64] << 8) | buffer[offset + 63];
            dMG_Btm_Error = (buffer[offset + 70] << 24) | (buffer[offset + 69] << 16) | (buffer[offset + 68] << 8) | buffer[offset + 67];

            dMG_Ref_East = (buffer[offset + 74] << 24) | (buffer[offset + 73] << 16) | (buffer[offset + 72] << 8) | buffer[offset + 71];
            dMG_Ref_North = (buffer[offset + 78] << 24) | (buffer[offset + 77] << 16) | (buffer[offset + 76] << 8) | buffer[offset + 75];
            dMG_Ref_Up = (buffer[offset + 82] << 24) | (buffer[offset + 81] << 16) | (buffer[offset + 80] << 8) | buffer[offset + 79];
            dMG_Ref_Error = (buffer[offset + 86] << 24) | (buffer[offset + 85] << 16) | (buffer[offset + 84] << 8) | buffer[offset + 83];

            CheckSum = (ushort)(buffer[offset + 88] << 8 | buffer[offset + 87]);

            // Checksum
            ushort cs = 0;
            // The sum covers count - 2 bytes from position 1; for count 88 that is positions 1 to
            // 86, every byte except the stored checksum. The ushort addition wraps past 65535, so
            // the total is kept modulo 65536.
            for (int i = 0; i < count - 2; i++)
                cs += buffer[offset + 1 + i];

            // A mismatch throws InvalidDataException from the constructor, so no TrdiPd5 is
            // created for that record.
            if (CheckSum != cs % 65536)
                throw new InvalidDataException("Invalid checksum");
        }

        /// <summary>
        /// WaterTemperature and Temperature both scale Temp by 0.01 and give the same value;
        /// SoundSpeed uses SpdSnd unscaled, as metres per second.
        /// </summary>
        public Temperature WaterTemperature => Temperature.FromCelcius(Temp / 100.0);
        public Speed SoundSpeed => Speed.FromMetersPerSecond(SpdSnd);

        /// <summary>
        /// -0x8000 (-32768) marks no data for each bottom velocity; other values are thousandths of
        /// a metre per second, scaled to m/s.
        /// </summary>
        public Speed XBottomVelocity
        {
            get
            {
                if (XVelBtm == -0x8000)
                    return Speed.Invalid;
                else
                    return Speed.FromMetersPerSecond(XVelBtm / 1000.0);
            }
        }

        public Speed YBottomVelocity
        {
            get
            {
                if (YVelBtm == -0x8000)
                    return Speed.Invalid;
                else
                    return Speed.FromMetersPerSecond(YVelBtm / 1000.0);
            }
        }

        public Speed ZBottomVelocity
        {
            get
            {
                if (ZVelBtm == -0x8000)
                    return Speed.Invalid;
                else
                    return Speed.FromMetersPerSecond(ZVelBtm / 1000.0);
            }
        }

        public Speed EBottomVelocity
        {
            get
            {
                if (EVelBtm == -0x8000)
                    return Speed.Invalid;
                else
                    return Speed.FromMetersPerSecond(EVelBtm / 1000.0);
            }
        }

        /// <summary>
        /// Beam ranges apply no flag or sentinel check: values are hundredths of a metre, so 1250
        /// gives 12.5 m.
        /// </summary>
        public Length Beam1Range => Length.FromMetres(Bm1 / 100.0);
        public Length Beam2Range => Length.FromMetres(Bm2 / 100.0);
        public Length Beam3Range => Length.FromMetres(Bm3 / 100.0);
        public Length Beam4Range => Length.FromMetres(Bm4 / 100.0);

        /// <summary>
        /// Averages only beams with a valid range above zero: raw 1200, 0, 1300 and 1400 give 12,
        /// 13 and 14 m, which average to 13 m. With all four at zero the list is empty and
        /// Length.Invalid is returned.
        /// </summary>
        public Length AverageRange
        {
            get
            {
                var rangeList = new List<double>();

                if (Beam1Range.IsValid && Beam1Range.Metres > 0)
                    rangeList.Add(Beam1Range.Metres);
                if (Beam2Range.IsValid && Beam2Range.Metres > 0)
                    rangeList.Add(Beam2Range.Metres);
                if (Beam3Range.IsValid && Beam3Range.Metres > 0)
                    rangeList.Add(Beam3Range.Metres);
                if (Beam4Range.IsValid && Beam4Range.Metres > 0)
                    rangeList.Add(Beam4Range.Metres);

                if (rangeList.Any())
                    return Length.FromMetres(rangeList.Average());
                return Length.Invalid;
            }
        }

        public Temperature Temperature => Temperature.FromCelcius(Temp * 0.01);
        /// <summary>
        /// Depth is in tenths of a metre; the elevation observation below is built from
        /// Depth.Inverse() rather than from Depth.
        /// </summary>
        public Length Depth => Length.FromMetres(depth * 0.1);
        public ElevationObservation ElevationObs => new ElevationObservation(ActualSystemTime, Depth.Inverse());
        /// <summary>
        /// Pitch, roll and heading are hundredths of a degree, with no presence check; heading is
        /// unsigned, so 35999 gives 359.99°.
        /// </summary>
        public Angle Pitch => Angle.FromDegrees(pitch * 0.01);
        public Angle Roll => Angle.FromDegrees(roll * 0.01);

        public PitchRollObservation PitchRollObs => new PitchRollObservation(ActualSystemTime, Pitch, Roll);

        public Angle Heading => Angle.FromDegrees(heading * 0.01);

        public HeadingObservation HeadingObs => new HeadingObservation(ActualSystemTime, Heading);

        /// <summary>
        /// Each dMG value is in tenths of a metre; each distance observation pairs a bottom axis
        /// with DMG_Btm_Error and a reference axis with DMG_Ref_Error.
        /// </summary>
        public Length DMG_Btm_East => Length.FromMetres(dMG_Btm_East * 0.1);

        public DistanceObservation DmgBtmEastObs => new DistanceObservation(ActualSystemTime, DMG_Btm_East, DMG_Btm_Error);

        public Length DMG_Btm_North => Length.FromMetres(dMG_Btm_North * 0.1);

        public DistanceObservation DmgBtmNorthObs => new DistanceObservation(ActualSystemTime, DMG_Btm_North, DMG_Btm_Error);

        public Length DMG_Btm_Up => Length.FromMetres(dMG_Btm_Up * 0.1);

        public DistanceObservation DmgBtmUpObs => new DistanceObservation(ActualSystemTime, DMG_Btm_Up, DMG_Btm_Error);

        public Length DMG_Btm_Error => Length.FromMetres(dMG_Btm_Error * 0.1);

        public Length DMG_Ref_East => Length.FromMetres(dMG_Ref_East * 0.1);

        public DistanceObservation DmgRefEastObs => new DistanceObservation(ActualSystemTime, DMG_Ref_East, DMG_Ref_Error);

        public Length DMG_Ref_North => Length.FromMetres(dMG_Ref_North * 0.1);

        public DistanceObservation DmgRefNorthObs => new DistanceObservation(ActualSystemTime, DMG_Ref_North, DMG_Ref_Error);

        public Length DMG_Ref_Up => Length.FromMetres(dMG_Ref_Up * 0.1);

        public DistanceObservation DmgRefUpObs => new DistanceObservation(ActualSystemTime, DMG_Ref_Up, DMG_Ref_Error);

        public Length DMG_Ref_Error => Length.FromMetres(dMG_Ref_Error * 0.1);

        /// <summary>
        /// This property and each observation property build a new object on every access.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new TRdiPd5ViewModel(this);
        /// <summary>
        /// Raw values as read by the constructor; they are getter-only, so they cannot change after
        /// construction.
        /// </summary>
        public byte DvlId { get; }
        public byte DatStr { get; }
        public ushort NumByte { get; }
        public byte SysConfig { get; }
        public short XVelBtm { get; }
        public short YVelBtm { get; }
        public short ZVelBtm { get; }
        public short EVelBtm { get; }
        public ushort Bm1 { get; }
        public ushort Bm2 { get; }
        public ushort Bm3 { get; }
        public ushort Bm4 { get; }
        public byte BotStat { get; }
        public short XVelRef { get; }
        public short YVelRef { get; }
        public short ZVelRef { get; }
        public short EVelRef { get; }
        public short RefStart { get; }
        public short RefEnd { get; }
        public byte RefStat { get; }
        public byte PingTimeHr { get; }
        public byte PingTimeMin { get; }
        public byte PingTimeSec { get; }
        public byte PingTimeMs { get; }
        public ushort Bit { get; }
        public ushort SpdSnd { get; }
        public short Temp { get; }
        public byte Salinity { get; }
        public ushort depth { get; }
        public short pitch { get; }
        public short roll { get; }
        public ushort heading { get; }
        public float dMG_Btm_East { get; }
        public float dMG_Btm_North { get; }
        public float dMG_Btm_Up { get; }
        public float dMG_Btm_Error { get; }
        public float dMG_Ref_East { get; }
        public float dMG_Ref_North { get; }
        public float dMG_Ref_Up { get; }
        public float dMG_Ref_Error { get; }
        public ushort CheckSum { get; }
        public TemperatureObservation WaterTemperatureObservation => new TemperatureObservation(ActualSystemTime, WaterTemperature);
        public SpeedObservation SoundVelocityObservation => new SpeedObservation(ActualSystemTime, SoundSpeed);
        /// <summary>
        /// Horizontal velocity is tagged with the World frame by a fixed argument and uses
        /// bottom-track values only.
        /// </summary>
        public VelocityHorizontalObservation VelocityHorizontalObservation => new VelocityHorizontalObservation(ActualSystemTime, ReferenceFrame.World, XBottomVelocity, YBottomVelocity, EBottomVelocity, EBottomVelocity);      // From bottom tracking

        public VelocityVerticalObservation VelocityVerticalObservation => new VelocityVerticalObservation(ActualSystemTime, ZBottomVelocity);

    }
}
