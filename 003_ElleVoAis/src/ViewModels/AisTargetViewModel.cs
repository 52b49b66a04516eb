/*
 * Wraps an AIS target for list display, exposing its static and dynamic data as formatted strings.
 * Two wrappers count as equal when their MMSI matches. AddRemoveTarget pairs a target with a flag
 * saying whether it is being added or removed.
 */
using Caliburn.Micro;
using ElleVo.Ais.Models;
using ElleVo.Common.Ais;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using System;
using System.Collections.Generic;

namespace ElleVo.Ais.ViewModels
{
    /// <summary>
    /// Equality and hash both use MMSI only, so hash-based collections keep one view model per
    /// vessel.
    /// </summary>
    internal class AisComparer : IEqualityComparer<AisTargetViewModel>
    {
        public bool Equals(AisTargetViewModel x, AisTargetViewModel y)
        {
            return x.MMSI == y.MMSI;
        }

        public int GetHashCode(AisTargetViewModel obj)
        {
            return obj.MMSI.GetHashCode();
        }
    }

    internal class AisTargetViewModel : PropertyChangedBase, IEquatable<AisTargetViewModel>
    {
        private readonly IAisTarget aisTarget;

        public AisTargetViewModel(IAisTarget target)
        {
            aisTarget = target;
        }

        public IAisTarget AisTarget => aisTarget;

        public string Name => aisTarget.Name;

        public uint MMSI => aisTarget.Mmsi;

        /// <summary>
        /// Gets the optional AIS Target tag if set from a Graphics Config.
        /// </summary>
        public string Tag => aisTarget.AisStaticConfig?.Config.DisplayName ?? "--";

        public string CallSign => aisTarget.StaticData?.CallSign;

        public string ShipType => aisTarget.StaticData?.ShipType.ToString();

        public string VesselName => aisTarget.StaticData?.VesselName;

        public string Destination => aisTarget.StaticData?.Destination;

        /// <summary>
        /// Shows "--" when either the static data or its ETA is missing.
        /// </summary>
        public string ETA => aisTarget.StaticData != null ? aisTarget.StaticData.ETA?.ToDateTimeUserString() ?? "--" : "--";

        public string Latitude => aisTarget.DynamicData.Latitude.ToString();

        public string Longitude => aisTarget.DynamicData.Longitude.ToString();

        public string Heading => aisTarget.DynamicData.Heading.ToDisplayAngleString();

        public string Altitude => aisTarget.DynamicData.Altitude.ToDisplayElevationString();

        public string Course => aisTarget.DynamicData.Course.ToDisplayAngleString();

        public string Speed => aisTarget.DynamicData.Speed.ToSpeedDisplayString();

        public string UtcPositionLastUpdated => aisTarget.DynamicData.UtcPositionLastUpdated.ToDateTimeUserString();

        /// <summary>
        /// Rate of turn in degrees per minute. The rate of turn is determined from the gyro. It shall be expressed in deg/min with 1 decimal place. R.O.T. +: ship's bow is turning towards starboard.
        /// -: ship's bow turns to port.
        /// </summary>
        public string RateOfTurn => aisTarget.DynamicData.RateOfTurn.ToString();

        public AisNavigationStatus NavigationStatus => aisTarget.DynamicData.NavigationStatus;

        public string AgeString => Age.ToAgeSecondsString();

        /// <summary>
        /// Time since the last position update, measured against TimeController.UtcNow rather than
        /// the system clock; AgeString formats this value.
        /// </summary>
        public TimeSpan Age => TimeController.UtcNow - aisTarget.DynamicData.UtcPositionLastUpdated;

        /// <summary>
        /// Caliburn.Micro's Refresh raises a change notification for all properties, so bound views
        /// re-read every computed value from the target's current data.
        /// </summary>
        public void Update() => Refresh();

        /// <summary>
        /// Matches AisComparer: the same MMSI means equal, even for different target instances.
        /// </summary>
        public bool Equals(AisTargetViewModel other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return other.MMSI == MMSI;
        }
    }

    internal class AddRemoveTarget
    {
        public AddRemoveTarget(IAisTarget target, bool isAdd)
        {
            Target = target;
            IsAdd = isAdd;
        }

        public IAisTarget Target { get; }
        public bool IsAdd { get; }
    }
}
