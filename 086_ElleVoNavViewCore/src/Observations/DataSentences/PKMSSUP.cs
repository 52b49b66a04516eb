/*
 * Represents a vehicle status sentence carrying time, id, a status letter, trigger settings,
 * voltage and remaining battery life. Instances come from Create with received fields, which calls
 * ExtractFields, or from Create with values, which derives the system time from the POSIX time.
 * Only PosixTime must parse; the other numeric fields fall back to zero. Status, voltage and
 * battery life become string, double and TimeSpan observations stamped with ActualSystemTime.
 */
using System;
using System.Globalization;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public class PKMSSUP : NmeaSentence, IMessageUtc
    {
        #region Factory Methods

        /// <summary>
        /// The field count is not checked here, so CheckLength must pass first or ExtractFields
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static PKMSSUP Create(TimeSpan systemTime, string[] fields)
        {
            var system = new PKMSSUP(systemTime);
            system.ExtractFields(fields);
            return system;
        }

        public static PKMSSUP Create(int id, double posixTime, string auvStatus, string masterTriggerMode,
            double masterTriggerRate, double secondaryPayloadTriggerRate, double systemVoltage,
            TimeSpan remainingBatteryLife)
        {
            // The base system time is computed from the POSIX time through TimeController rather
            // than supplied by the caller.
            var system = TimeController.SystemFromUtc(posixTime.FromUnixTime());
            return new PKMSSUP(system)
            {
                PosixTime = posixTime,
                Class = "H",
                Id = id,
                AuvStatus = auvStatus,
                MasterTriggerMode = masterTriggerMode,
                MasterTriggerRate = masterTriggerRate,
                SecondaryPayloadTriggerRate = secondaryPayloadTriggerRate,
                SystemVoltage = systemVoltage,
                RemainingBatteryLife = remainingBatteryLife
            };
        }

        #endregion

        #region Constructor

        private PKMSSUP(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        #endregion

        #region Private Methods

        private void ExtractFields(string[] fields)
        {
            // Only PosixTime throws on bad text; Id, the rates, the voltage and the battery life
            // use the lenient parsers below.
            PosixTime = double.Parse(fields[(int)MessageFields.PosixTime], CultureInfo.InvariantCulture);
            Class = fields[(int)MessageFields.Class];
            Id = ParseInt(fields[(int)MessageFields.Id]);
            AuvStatus = fields[(int)MessageFields.AuvStatus];
            MasterTriggerMode = fields[(int)MessageFields.MasterTriggerMode];
            MasterTriggerRate = ParseDouble(fields[(int)MessageFields.MasterTriggerRate]);
            SecondaryPayloadTriggerRate = ParseDouble(fields[(int)MessageFields.SecondaryPayloadTriggerRate]);
            SystemVoltage = ParseDouble(fields[(int)MessageFields.SystemVoltage]);
            RemainingBatteryLife = ParseSeconds(fields[(int)MessageFields.RemainingBatteryLife]);
        }

        /// <summary>
        /// Empty or unparseable text returns defaultValue, which is 0.0 unless given, so a missing
        /// voltage reads as 0 instead of failing.
        /// </summary>
        private static double ParseDouble(string value, double defaultValue = 0.0)
        {
            double result;
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        private static int ParseInt(string value, int defaultValue = 0)
        {
            int result;
            // This parses with the current culture's integer rules; empty or bad text returns
            // defaultValue.
            return value.Length > 0 && int.TryParse(value, out result) ? result : defaultValue;
        }

        /// <summary>
        /// The field holds seconds, so "5400" becomes 1 h 30 min; empty or bad text gives
        /// TimeSpan.Zero.
        /// </summary>
        private static TimeSpan ParseSeconds(string value)
        {
            double result;
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result)
                ? TimeSpan.FromSeconds(result)
                : TimeSpan.Zero;
        }

        #endregion

        #region Properties

        public double PosixTime { get; private set; }

        public DateTime MessageUtc
        {
            get { return PosixTime.FromUnixTime(); }
        }

        public string Class { get; private set; }

        public int Id { get; private set; }

        public string AuvStatus { get; private set; }

        /// <summary>
        /// The status checks compare the raw text exactly: "D" is on deck, "S" at surface and "U"
        /// submerged. Any other value makes all three false.
        /// </summary>
        public bool IsOnDeck
        {
            get { return AuvStatus == "D"; }
        }

        public bool IsAtSurface
        {
            get { return AuvStatus == "S"; }
        }

        public bool IsSubmerged
        {
            get { return AuvStatus == "U"; }
        }

        public string MasterTriggerMode { get; private set; }

        public double MasterTriggerRate { get; private set; }

        public double SecondaryPayloadTriggerRate { get; private set; }

        public double SystemVoltage { get; private set; }

        public TimeSpan RemainingBatteryLife { get; private set; }

        public override DataSentenceViewModel ViewModel
        {
            get { return new PKMSSUPViewModel(this); }
        }

        #endregion

        #region Public Methods

        public StringObservation ToAuvStatusObservation()
        {
            // The raw status text is reported rather than one of the Is* flags, and it is null if
            // the value-based Create was given null.
            return new StringObservation(ActualSystemTime, AuvStatus);
        }

        public DoubleObservation ToSystemVoltageObservation()
        {
            return new DoubleObservation(ActualSystemTime, SystemVoltage);
        }

        public TimeSpanObservation ToRemainingBatteryLifeObservation()
        {
            return new TimeSpanObservation(ActualSystemTime, RemainingBatteryLife);
        }

        #endregion

        #region Message Length

        public static bool CheckLength(string[] fields)
        {
            // MessageLength equals 10, so the fields must reach index 9, which holds
            // RemainingBatteryLife.
            return fields.Length >= (int)MessageFields.MessageLength;
        }

        /// <summary>
        /// Member order is the field index, with Header at 0; changing it shifts every parse and
        /// changes the CheckLength minimum.
        /// </summary>
        private enum MessageFields
        {
            Header,
            PosixTime,
            Class,
            Id,
            AuvStatus,
            MasterTriggerMode,
            MasterTriggerRate,
            SecondaryPayloadTriggerRate,
            SystemVoltage,
            RemainingBatteryLife,
            MessageLength
        }

        #endregion
    }
}
