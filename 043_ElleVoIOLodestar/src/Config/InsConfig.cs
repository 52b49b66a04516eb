/*
 * Defines the INS configuration model used by Ins. It holds the fixed set of aiding-source names
 * and a Kalman reject filter mapping those names to integer levels. InsConfig groups the source
 * list, manual sound velocity and salinity, the reject filter and the horizontal position boost.
 * Filter entries are checked against AidingSources when written through AddOrUpdate, copy
 * constructors give independent collections, and equality compares contents so a desired config
 * can be checked against the cached one.
 */
namespace ElleVo.IO.Lodestar.Config
{
    using ElleVo.Common.ViewModel;
    using ElleVo.Common.Units;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The nine source names handled here. IsSourceValid is the check both Ins and
    /// KalmanRejectFilter apply before a name is sent or stored.
    /// </summary>
    internal static class AidingSources
    {
        public static readonly string GPS = "GPS";
        public static readonly string USBL = "USBL";
        public static readonly string LBL = "LBL";
        public static readonly string DVL = "DVL";
        public static readonly string ZMD = "ZMD";
        public static readonly string PRESS = "PRESS";
        public static readonly string SUSBL = "SUSBL";
        public static readonly string XPOS = "XPOS";
        public static readonly string ZUPT = "ZUPT";

        /// <summary>
        /// Uses exact, case-sensitive string equality against the nine names, so "gps" or a null
        /// value returns false.
        /// </summary>
        public static bool IsSourceValid(string value)
        {
            return value == GPS ||
                   value == USBL ||
                   value == LBL || 
                   value == DVL ||
                   value == ZMD ||
                   value == PRESS ||
                   value == SUSBL ||
                   value == XPOS ||
                   value == ZUPT;
        }
    }

    /// <summary>
    /// Per-sensor reject levels keyed by aiding-source name. The constructor is private, so
    /// instances come only from CreateFromArgs or the copy constructor.
    /// </summary>
    internal class KalmanRejectFilter : BindableObject, IEquatable<KalmanRejectFilter>
    {
        private readonly Dictionary<string, int> rejectFilter;

        public static KalmanRejectFilter CreateFromArgs(string[] args)
        {
            var rejectFilter = new KalmanRejectFilter();

            // Reads sensor/value pairs from the third token on, skipping the section and subtype:
            // INS KFREJFILT DVL 3 PRESS 2 yields DVL 3 and PRESS 2. A repeated sensor keeps its
            // last value, and an unknown name throws ArgumentException. A leftover odd token makes
            // args[i + 1] fall outside the array.
            for (int i = 2; i < args.Length; i += 2)
            {
                rejectFilter.AddOrUpdate(args[i], int.Parse(args[i + 1]));
            }

            return rejectFilter;
        }

        private KalmanRejectFilter()
        {
            this.rejectFilter = new Dictionary<string, int>();
        }

        public KalmanRejectFilter(KalmanRejectFilter other)
        {
            // Copies the entries into a new dictionary, so later changes to either filter do not
            // show in the other.
            this.rejectFilter = new Dictionary<string, int>(other.rejectFilter);
        }

        /// <summary>
        /// Exposes the live dictionary, so callers see later updates. ApplyConfigAsync snapshots it
        /// with ToArray before iterating.
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> RejectItems => rejectFilter;

        /// <summary>
        /// Inserts or overwrites the entry. Because the dictionary is otherwise filled only by
        /// copying from other filters, every key is one of the AidingSources names.
        /// </summary>
        public void AddOrUpdate(string sensor, int value)
        {
            if (!AidingSources.IsSourceValid(sensor))
                throw new ArgumentException($"{sensor} is not a valid aiding source.");

            rejectFilter[sensor] = value; 
        }

        private int FindSensorValueOrDefault(string sensor, int defaultValue)
        {
            if (!rejectFilter.TryGetValue(sensor, out int value))
                return defaultValue;

            return value;
        }

        /// <summary>
        /// Unlike the named properties, this tells a missing sensor apart from one set to 0.
        /// </summary>
        public bool TryGetSensorValue(string sensor, out int value)
        {
            return rejectFilter.TryGetValue(sensor, out value);
        }

        /// <summary>
        /// Each named property reads 0 when the sensor has no entry and writes through AddOrUpdate.
        /// </summary>
        public int GPS
        {
            get { return FindSensorValueOrDefault(AidingSources.GPS, 0); }
            set { AddOrUpdate(AidingSources.GPS, value); }
        }

        public int USBL
        {
            get { return FindSensorValueOrDefault(AidingSources.USBL, 0); }
            set { AddOrUpdate(AidingSources.USBL, value); }
        }

        public int LBL
        {
            get { return FindSensorValueOrDefault(AidingSources.LBL, 0); }
            set { AddOrUpdate(AidingSources.LBL, value); }
        }

        public int DVL
        {
            get { return FindSensorValueOrDefault(AidingSources.DVL, 0); }
            set { AddOrUpdate(AidingSources.DVL, value); }
        }

        public int ZMD
        {
            get { return FindSensorValueOrDefault(AidingSources.ZMD, 0); }
            set { AddOrUpdate(AidingSources.ZMD, value); }
        }

        public int PRESS
        {
            get { return FindSensorValueOrDefault(AidingSources.PRESS, 0); }
            set { AddOrUpdate(AidingSources.PRESS, value); }
        }

        public int SUSBL
        {
            get { return FindSensorValueOrDefault(AidingSources.SUSBL, 0); }
            set { AddOrUpdate(AidingSources.SUSBL, value); }
        }

        public int XPOS
        {
            get { return FindSensorValueOrDefault(AidingSources.XPOS, 0); }
            set { AddOrUpdate(AidingSources.XPOS, value); }
        }

        public int ZUPT
        {
            get { return FindSensorValueOrDefault(AidingSources.ZUPT, 0); }
            set { AddOrUpdate(AidingSources.ZUPT, value); }
        }

        public bool Equals(KalmanRejectFilter other)
        {
            // Checks whether the compared object is null.
            if (ReferenceEquals(other, null))
                return false;

            // Checks whether the compared object references the same data.
            if (ReferenceEquals(this, other))
                return true;

            return Compare(this.rejectFilter, other.rejectFilter);
        }

        /// <summary>
        /// Checking equal counts and then finding every key of dict1 in dict2 with an equal value
        /// means the key sets match. Insertion order therefore does not matter, so {DVL 3, PRESS 2}
        /// equals {PRESS 2, DVL 3}.
        /// </summary>
        private bool Compare<TKey, TValue>(Dictionary<TKey, TValue> dict1, Dictionary<TKey, TValue> dict2)
        {
            if (ReferenceEquals(dict1, dict2)) return true;
            if (dict1 == null || dict2 == null) return false;
            if (dict1.Count != dict2.Count) return false;
            var valueComparer = EqualityComparer<TValue>.Default;
            foreach (var kvp in dict1)
            {
                TValue value2;
                if (!dict2.TryGetValue(kvp.Key, out value2)) return false;
                if (!valueComparer.Equals(kvp.Value, value2)) return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces the contents in place, keeping this instance and its dictionary, so anything
        /// holding this filter sees the new entries.
        /// </summary>
        public void UpdateFrom(KalmanRejectFilter local)
        {
            rejectFilter.Clear();
            foreach(var item in local.rejectFilter)
                rejectFilter.Add(item.Key, item.Value);
        }
    }

    /// <summary>
    /// Settings for the INS section, filled by Ins.ParseLine and the Ins setters or built by a
    /// caller for ApplyConfigAsync.
    /// </summary>
    internal class InsConfig : BindableObject, IEquatable<InsConfig>
    {
        /// <summary>
        /// Starts with an empty source list and the boost at Length.Empty. The reject filter stays
        /// null until a KFREJFILT line is parsed or a filter is assigned. Sound velocity and
        /// salinity keep their default values.
        /// </summary>
        public InsConfig()
        {
            AidingSources = new List<string>();
            HorPosUncertaintyBoosting = Length.Empty;
        }

        /// <summary>
        /// Copies the source list and the reject filter into new instances, so editing the copy's
        /// list or filter leaves the original unchanged.
        /// </summary>
        public InsConfig(InsConfig other)
        {
            AidingSources = other.AidingSources.ToList();
            ManualSoundVelocity = other.ManualSoundVelocity;
            ManualSalinity = other.ManualSalinity;
            KalmanRejectFilter = new KalmanRejectFilter(other.KalmanRejectFilter);
            HorPosUncertaintyBoosting = other.HorPosUncertaintyBoosting;
        }

        public List<string> AidingSources { get; set; }
        public Speed ManualSoundVelocity { get; set; }
        public double ManualSalinity { get; set; }
        public KalmanRejectFilter KalmanRejectFilter { get; set; }
        public Length HorPosUncertaintyBoosting { get; set; }

        /// <summary>
        /// Aiding sources are compared in order with SequenceEqual, so [GPS, DVL] and [DVL, GPS]
        /// are unequal here, even though ApplyConfigAsync sends nothing for that difference.
        /// </summary>
        public bool Equals(InsConfig other)
        {
            // Checks whether the compared object is null.
            if (ReferenceEquals(other, null))
                return false;

            // Checks whether the compared object references the same data.
            if (ReferenceEquals(this, other))
                return true;
            
            // The default equality comparer handles a null filter on either side.
            return ManualSoundVelocity.Equals(other.ManualSoundVelocity) &&
                   ManualSalinity .Equals(other.ManualSalinity) &&
                   EqualityComparer<KalmanRejectFilter>.Default.Equals(KalmanRejectFilter, other.KalmanRejectFilter) &&
                   HorPosUncertaintyBoosting.Equals(other.HorPosUncertaintyBoosting) &&
                   AidingSources.SequenceEqual(other.AidingSources);
        }
    }
}
