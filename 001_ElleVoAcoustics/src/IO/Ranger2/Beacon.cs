/*
 * Holds one beacon's settings and fills them from XML. A Beacon element is checked for its Type,
 * its shared attributes go to the JobObject base, and its Properties child is merged into
 * BeaconProperties. Merging means each attribute that is present overwrites its property and each
 * absent one keeps the current value, so a partial element updates only what it names. Copies get
 * their own BeaconProperties, Equals compares every setting, and the static option lists pair
 * values with display text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ElleVo.Acoustics.IO.Ranger2
{
    public class BeaconProperties : IEquatable<BeaconProperties>
    {
        public BeaconProperties Create(XElement element)
        {
            var beacon = new BeaconProperties();
            beacon.FromXElement(element);
            return beacon;
        }

        public BeaconProperties()
        {
        }

        /// <summary>
        /// Assigns each of the sixteen properties from other, so the new instance starts as a
        /// field-by-field match; passing null throws NullReferenceException.
        /// </summary>
        public BeaconProperties(BeaconProperties other)
        {
            this.DeviceType = other.DeviceType;
            this.Address = other.Address;
            this.Interrogate = other.Interrogate;
            this.Reply = other.Reply;
            this.TAT = other.TAT;
            this.State = other.State;
            this.UpdateRate = other.UpdateRate;
            this.TelegramIndex = other.TelegramIndex;
            this.BeaconNamePrefix = other.BeaconNamePrefix;
            this.PPD = other.PPD;
            this.TransceiverPower = other.TransceiverPower;
            this.TransceiverGain = other.TransceiverGain;
            this.ManualDepthEnabled = other.ManualDepthEnabled;
            this.ManualDepth = other.ManualDepth;
            this.TelemetryTracking = other.TelemetryTracking;
            this.SmsSpareDigits = other.SmsSpareDigits;
        }

        /// <summary>
        /// Merges attribute values into this instance. A null element, such as a Beacon element
        /// with no Properties child, leaves every value unchanged.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if(element == null)
            {
                return;
            }
            // A string cast gives null for a missing attribute, so ?? keeps the current value. For
            // example, an element carrying only Address="7" changes Address and nothing else.
            this.DeviceType = (string)element.Attribute("DeviceType") ?? this.DeviceType;
            this.Address = (string)element.Attribute("Address") ?? this.Address;
            this.Interrogate = (string)element.Attribute("Interrogate") ?? this.Interrogate;
            this.Reply = (string)element.Attribute("Reply") ?? this.Reply;
            // Numeric and bool attributes use nullable casts, so absence gives null and falls
            // back. A present attribute whose text cannot be parsed throws FormatException instead
            // of keeping the old value.
            this.TAT = (int?)element.Attribute("TAT") ?? this.TAT;
            // The text is converted only when the attribute exists; a missing State attribute
            // leaves State as it was.
            this.State = ((string)element.Attribute("State"))?.ToTrackingState() ?? this.State;
            this.UpdateRate = (double?)element.Attribute("UpdateRate") ?? this.UpdateRate;
            this.TelegramIndex = (int?)element.Attribute("TelegramIndex") ?? this.TelegramIndex;
            this.BeaconNamePrefix = (string)element.Attribute("BeaconNamePrefix") ?? this.BeaconNamePrefix;
            this.PPD = (bool?)element.Attribute("PPD") ?? this.PPD;
            this.TransceiverPower = ((string)element.Attribute("TransceiverPower"))?.ToTransceiverPower() ?? this.TransceiverPower;
            this.TransceiverGain = ((string)element.Attribute("TransceiverGain"))?.ToTransceiverGain() ?? this.TransceiverGain;
            this.ManualDepthEnabled = (bool?)element.Attribute("ManualDepthEnabled") ?? this.ManualDepthEnabled;
            this.ManualDepth = (double?)element.Attribute("ManualDepth") ?? this.ManualDepth;
            this.TelemetryTracking = (bool?)element.Attribute("TelemetryTracking") ?? this.TelemetryTracking;
            this.SmsSpareDigits = (string)element.Attribute("SmsSpareDigits") ?? this.SmsSpareDigits;
        }
        
        public string DeviceType { get; set; }
        public string Address { get; set; }
        public string Interrogate { get; set; }
        public string Reply { get; set; }
        public int TAT { get; set; }
        public TrackingState State { get; set; }
        public double UpdateRate { get; set; }
        public int TelegramIndex { get; set; }
        public string BeaconNamePrefix { get; set; }
        public bool PPD { get; set; }
        public TransceiverPower TransceiverPower { get; set; }
        public TransceiverGain TransceiverGain { get; set; }
        public bool ManualDepthEnabled { get; set; }
        public double ManualDepth { get; set; }
        public bool TelemetryTracking { get; set; }
        public string SmsSpareDigits { get; set; }

        public bool Equals(BeaconProperties other)
        {
            if(other == null)
            {
                return false;
            }
            if(object.ReferenceEquals(this,other))
            {
                return true;
            }
            // Strings compare by content with ==. UpdateRate uses == while ManualDepth uses
            // Equals, so two NaN UpdateRate values compare unequal whereas two NaN ManualDepth
            // values compare equal. A null argument is unequal, and the same reference is equal
            // without any field check.
            return this.DeviceType == other.DeviceType &&
                this.Address == other.Address &&
                this.Interrogate == other.Interrogate &&
                this.Reply == other.Reply &&
                this.TAT == other.TAT &&
                this.State == other.State &&
                this.UpdateRate == other.UpdateRate &&
                this.TelegramIndex == other.TelegramIndex &&
                this.BeaconNamePrefix == other.BeaconNamePrefix &&
                this.PPD == other.PPD &&
                this.TransceiverPower == other.TransceiverPower &&
                this.TransceiverGain == other.TransceiverGain &&
                this.ManualDepthEnabled == other.ManualDepthEnabled &&
                this.ManualDepth.Equals(other.ManualDepth) &&
                this.TelemetryTracking == other.TelemetryTracking &&
                this.SmsSpareDigits == other.SmsSpareDigits;
        }

        /// <summary>
        /// The iterator runs again on every enumeration, so the two states and their display text
        /// are recomputed each time, always in this order.
        /// </summary>
        public static IEnumerable<Tuple<TrackingState, string>> TrackingStateOptions
        {
            get
            {
                yield return Tuple.Create(TrackingState.NotTracked, TrackingState.NotTracked.ToDisplayString());
                yield return Tuple.Create(TrackingState.Tracked, TrackingState.Tracked.ToDisplayString());
            }
        }

        /// <summary>
        /// Yields the five power levels from UltraLow to Maximum in this fixed order, each paired
        /// with its display text.
        /// </summary>
        public static IEnumerable<Tuple<TransceiverPower, string>> TransceiverPowerOptions
        {
            get
            {
                yield return Tuple.Create(TransceiverPower.UltraLow, TransceiverPower.UltraLow.ToDisplayString());
                yield return Tuple.Create(TransceiverPower.Low, TransceiverPower.Low.ToDisplayString());
                yield return Tuple.Create(TransceiverPower.Medium, TransceiverPower.Medium.ToDisplayString());
                yield return Tuple.Create(TransceiverPower.High, TransceiverPower.High.ToDisplayString());
                yield return Tuple.Create(TransceiverPower.Maximum, TransceiverPower.Maximum.ToDisplayString());
            }
        }

        /// <summary>
        /// Yields Auto first, then the eight numbered gain steps from _0 to _70, each with its
        /// display text.
        /// </summary>
        public static IEnumerable<Tuple<TransceiverGain, string>> TransceiverGainOptions
        {
            get
            {
                yield return Tuple.Create(TransceiverGain.Auto, TransceiverGain.Auto.ToDisplayString());
                yield return Tuple.Create(TransceiverGain._0, TransceiverGain._0.ToDisplayString());
                yield return Tuple.Create(TransceiverGain._10, TransceiverGain._10.ToDisplayString());
                yield return Tuple.Create(TransceiverGain._20, TransceiverGain._20.ToDisplayString());
                yield return Tuple.Create(TransceiverGain._30, TransceiverGain._30.ToDisplayString());
                yield return Tuple.Create(TransceiverGain._40, TransceiverGain._40.ToDisplayString());
                yield return Tuple.Create(TransceiverGain._50, TransceiverGain._50.ToDisplayString());
                yield return Tuple.Create(TransceiverGain._60, TransceiverGain._60.ToDisplayString());
                yield return Tuple.Create(TransceiverGain._70, TransceiverGain._70.ToDisplayString());
            }
        }
    }

    public class Beacon : JobObject, IEquatable<Beacon>
    {
        public static Beacon CreateBeacon(XElement element)
        {
            var beacon = new Beacon();
            beacon.FromXElement(element);
            return beacon;
        }

        /// <summary>
        /// Properties must exist before FromXElement runs, because parsing merges into it rather
        /// than assigning a new instance.
        /// </summary>
        protected Beacon()
        {
            Properties = new BeaconProperties();
        }

        /// <summary>
        /// Copies the base part, then gives the copy its own BeaconProperties, so editing one
        /// beacon's settings does not change the other's.
        /// </summary>
        public Beacon(Beacon other) : base(other)
        {
            this.Properties = new BeaconProperties(other.Properties);
        }

        public BeaconProperties Properties { get; set; }

        public override void FromXElement(XElement element)
        {
            // The Type check runs before any field is written, so a rejected element leaves the
            // object untouched.
            if((string)element.Attribute("Type") != "Beacon")
            {
                throw new InvalidResponseException(element);
            }
            base.FromXElement(element);
            // A missing Properties child passes null, which turns the merge into a no-op and keeps
            // the previous settings.
            Properties.FromXElement(element.Element("Properties"));
        }

        /// <summary>
        /// Equal when UID, Name and every BeaconProperties value match.
        /// </summary>
        public bool Equals(Beacon other)
        {
            if (other == null)
            {
                return false;
            }
            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            return this.UID == other.UID && this.Name == other.Name && this.Properties.Equals(other.Properties);
        }
    }
}
