/*
 * Holds the configuration of one remote point, keyed by an identifier fixed at construction: a
 * lever arm (X, Y, Z lengths), mounting angles (A, B, C) and remote heave settings. Values come in
 * through ParseMessage, which picks one of four parsers by the tag field of a split message line.
 * Each parser feeds the Update methods, which set the shared properties. Those properties are
 * written back out as "SYS LA", "SYS MA" and "SYS RPHV" command strings. Equality and hashing
 * cover the id and every value, so two instances holding the same settings compare equal.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using ElleVo.Common.Units;

namespace ElleVo.IO.Lodestar.Models
{
    class LodestarRemotePointConfig : IEquatable<LodestarRemotePointConfig>
    {
        #region Constructors

        /// <summary>
        /// Every length and angle starts as Empty, while RemoteHeaveType and RemoteHeaveFilter keep
        /// their type defaults until a message or update sets them.
        /// </summary>
        public LodestarRemotePointConfig(string id)
        {
            Id = id;
            X  = Length.Empty;
            Y  = Length.Empty;
            Z  = Length.Empty;
            A  = Angle.Empty;
            B  = Angle.Empty;
            C  = Angle.Empty;
        }

        /// <summary>
        /// Takes the id through the first constructor, then copies every other value with
        /// UpdateFrom, giving an independent instance with the same settings.
        /// </summary>
        public LodestarRemotePointConfig(LodestarRemotePointConfig other) : this(other.Id)
        {
            UpdateFrom(other);
        }

        #endregion

        /// <summary>
        /// Copies all settable properties but not Id, which is read-only, so the target keeps its
        /// own identifier even when the ids differ.
        /// </summary>
        public void UpdateFrom(LodestarRemotePointConfig other)
        {
            X                = other.X;
            Y                = other.Y;
            Z                = other.Z;
            A                = other.A;
            B                = other.B;
            C                = other.C;
            RemoteHeaveFilter = other.RemoteHeaveFilter;
            RemoteHeaveType    = other.RemoteHeaveType;
        }

        #region Properties

        public string           Id { get; }
        public Length X  { get; set; }
        public Length Y  { get; set; }
        public Length Z  { get; set; }
        public Angle  A  { get; set; }
        public Angle  B  { get; set; }
        public Angle  C  { get; set; }
        public RemoteHeaveType RemoteHeaveType { get; set; }
        public bool RemoteHeaveFilter { get; set; }

        #endregion

        #region Update Methods

        public void UpdateAngles(Angle a, Angle b, Angle c)
        {
            A = a;
            B = b;
            C = c;
        }

        public void UpdateLeverArms(Length x, Length y, Length z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public void UpdateFilters(RemoteHeaveType remoteHeaveType, bool filter)
        {
            RemoteHeaveType    = remoteHeaveType;
            RemoteHeaveFilter = filter;
        }

        #endregion

        #region Messages

        /// <summary>
        /// InvariantCulture keeps a point as the decimal separator in any locale, and F6 gives six
        /// places; for example, a lever arm of 1.5 m is written as 1.500000.
        /// </summary>
        public string GetLeverArmString() => string.Format(CultureInfo.InvariantCulture, "SYS LA {0} {1:F6} {2:F6} {3:F6}", Id, X.Metres, Y.Metres, Z.Metres);
        public string GetMountingAngleString() => string.Format(CultureInfo.InvariantCulture, "SYS MA {0} {1:F6} {2:F6} {3:F6}", Id, A.DecimalDegrees, B.DecimalDegrees, C.DecimalDegrees);
        /// <summary>
        /// The heave type is written by its enum member name, and the flag is written as FILTER or
        /// NOFILTER.
        /// </summary>
        public string GetFilterString()
        {
            var rhfilter = RemoteHeaveType.ToString();
            var rhstate = RemoteHeaveFilter ? "FILTER" : "NOFILTER";
            return $"SYS RPHV {Id} {rhfilter} {rhstate}";
        }

        #endregion

        #region Object Equality

        /// <summary>
        /// Compares the id by string equality and then each value, in the same field order that
        /// GetHashCode uses.
        /// </summary>
        public bool Equals(LodestarRemotePointConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return
                Id == other.Id &&
                X.Equals(other.X) &&
                Y.Equals(other.Y) &&
                Z.Equals(other.Z) &&
                A.Equals(other.A) &&
                B.Equals(other.B) &&
                C.Equals(other.C) &&
                RemoteHeaveType == other.RemoteHeaveType &&
                RemoteHeaveFilter == other.RemoteHeaveFilter;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check means an instance of a derived type never equals a base
            // instance, even when all the fields match.
            if (obj.GetType() != GetType()) return false;
            return Equals((LodestarRemotePointConfig)obj);
        }

        /// <summary>
        /// Starts from the id's hash, or 0 when it is null, then multiplies by 397 and XORs in each
        /// field; unchecked lets the products wrap on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (Id != null ? Id.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ X.GetHashCode();
                hashCode = (hashCode*397) ^ Y.GetHashCode();
                hashCode = (hashCode*397) ^ Z.GetHashCode();
                hashCode = (hashCode*397) ^ A.GetHashCode();
                hashCode = (hashCode*397) ^ B.GetHashCode();
                hashCode = (hashCode*397) ^ C.GetHashCode();
                hashCode = (hashCode*397) ^ (int)RemoteHeaveType;
                hashCode = (hashCode*397) ^ RemoteHeaveFilter.GetHashCode();
                return hashCode;
            }
        }

        #endregion

        #region Message Parsing

        /// <summary>
        /// The three angles are read from fields 3, 4 and 5 of the split line.
        /// </summary>
        void ParseMA(string[] args)
        {
            UpdateAngles(Helpers.GetMountingAngle(args, 3),
                         Helpers.GetMountingAngle(args, 4),
                         Helpers.GetMountingAngle(args, 5));
        }

        void ParseLA(string[] args)
        {
            UpdateLeverArms(Helpers.GetLeverArm(args, 3),
                            Helpers.GetLeverArm(args, 4),
                            Helpers.GetLeverArm(args, 5));
        }

        /// <summary>
        /// Needs at least five fields so that indexes 3 and 4 exist; on a shorter line the heave
        /// settings stay unchanged.
        /// </summary>
        void ParseRPHV(string[] args)
        {
            if (args.Length > 4)
                UpdateFilters(Helpers.GetRemoveHeaveType(args, 3),
                              Helpers.GetFilterState(args, 4));
        }

        /// <summary>
        /// Carries the whole configuration: the lever arm in fields 3-5 and the angles in 6-8, both
        /// read without a length check. The heave settings in 9-10 are applied only when at least
        /// 11 fields are present.
        /// </summary>
        void ParseRP(string[] args)
        {
            UpdateLeverArms(Helpers.GetLeverArm(args, 3),
                            Helpers.GetLeverArm(args, 4),
                            Helpers.GetLeverArm(args, 5));

            UpdateAngles(Helpers.GetMountingAngle(args, 6),
                         Helpers.GetMountingAngle(args, 7),
                         Helpers.GetMountingAngle(args, 8));

            if (args.Length > 10)
                UpdateFilters(Helpers.GetRemoveHeaveType(args, 9),
                              Helpers.GetFilterState(args, 10));
        }

        /// <summary>
        /// Tags are matched case-sensitively. An unknown tag is only traced and changes no state.
        /// </summary>
        public void ParseMessage(string[] args)
        {
            var tag = Helpers.GetField(args, SysFields.Tag);

            switch (tag)
            {
                case "RP":
                    ParseRP(args);
                    break;

                case "RPHV":
                    ParseRPHV(args);
                    break;

                case "LA":
                    ParseLA(args);
                    break;

                case "MA":
                    ParseMA(args);
                    break;

                default:
                    Trace.WriteLine($"Attempt to parse invalid remote point line: {string.Join(" ", args)} ");
                    break;
            }
        }

        #endregion
    }
}
