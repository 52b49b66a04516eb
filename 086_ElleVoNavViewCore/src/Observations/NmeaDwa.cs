/*
 * Decodes a sentence, already split into fields, that reports port and starboard cable engine
 * values: cycling time, count, speed, tension and mode. The DwaHelpers extensions read a field at
 * the position held by a Fields value and parse numbers with invariant culture, so the decimal
 * mark is '.' whatever the machine's locale. The split constructor parses every field at once, so
 * one bad field throws and no object is made.
 */
using System;
using System.Globalization;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations
{
    static class DwaHelpers
    {
        public static string GetString(this string[] split, Fields field)
        {
            return split[(int)field];
        }
        public static double GetDouble(this string[] split, Fields field)
        {
            return double.Parse(split[(int)field], NumberStyles.Any, CultureInfo.InvariantCulture);
        }
        public static EngineMode GetEngineMode(this string[] split, Fields field)
        {
            var modeStr = GetString(split, field);
            switch (modeStr)
            {
                case "A": return EngineMode.Automatic;
                case "M": return EngineMode.Manual;
            }
            // Only the exact strings "A" and "M" are accepted; lowercase, empty or any other text
            // throws.
            throw new ArgumentException("Invalid Engine Mode");
        }
    }
    public class NmeaDwa : NmeaSentence
    {
        public NmeaDwa(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        public NmeaDwa(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            // Units are fixed by the field: cycling time in milliseconds ("250" becomes 250 ms),
            // count in centimetres, speed in cm/s and tension in kilonewtons; the starboard block
            // below reads the same way.
            PortCableEngineCyclingTime = TimeSpan.FromMilliseconds(split.GetDouble(Fields.PortCableEngineTime));
            PortCableEngineCount = new Length(split.GetDouble(Fields.PortCableEngineCountCm), LengthUnit.Centimetre);
            PortCableEngineSpeed = new Speed(split.GetDouble(Fields.PortCableEngineSpeedCMperSec), SpeedUnit.CmPerSec);
            PortCableEngineForce = Force.FromKiloNewton(split.GetDouble(Fields.PortCableEngineTensioninKn));
            PortCableEngineMode = split.GetEngineMode(Fields.PortCableEngineMode);

            StbdCableEngineCyclingTime = TimeSpan.FromMilliseconds(split.GetDouble(Fields.StbdCableEngineTime));
            StbdCableEngineCount = new Length(split.GetDouble(Fields.StbdCableEngineCountCm), LengthUnit.Centimetre);
            StbdCableEngineSpeed = new Speed(split.GetDouble(Fields.StbdCableEngineSpeedCMperSec), SpeedUnit.CmPerSec);
            StbdCableEngineForce = Force.FromKiloNewton(split.GetDouble(Fields.StbdCableEngineTensioninKn));
            StbdCableEngineMode = split.GetEngineMode(Fields.StbdCableEngineMode);
        }

        public override DataSentenceViewModel ViewModel
        {
            get
            {
                // A new view model is made on every read of this property.
                return new NmeaDwaViewModel(this);
            }
        }

        public TimeSpan PortCableEngineCyclingTime { get; }
        public Length PortCableEngineCount { get; }
        public Speed PortCableEngineSpeed { get; }
        public Force PortCableEngineForce  { get; }
        public EngineMode PortCableEngineMode { get; }

        public TimeSpan StbdCableEngineCyclingTime { get; }
        public Length StbdCableEngineCount { get; }
        public Speed StbdCableEngineSpeed { get; }
        public Force StbdCableEngineForce { get; }
        public EngineMode StbdCableEngineMode { get; }
    }
}
