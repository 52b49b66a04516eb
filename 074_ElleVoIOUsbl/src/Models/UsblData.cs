/*
 * Holds one raw USBL record as three numbers plus a unit, a coordinate-system tag and an
 * orientation tag, and derives typed values from them on demand. The meaning of UsblDataX and
 * UsblDataY depends on the tags: range and bearing for Polar, latitude and longitude for the
 * geographic systems, grid or frame coordinates otherwise, with X and Y swapped for North and
 * TrueNorth orientations. NaN marks an absent number, and each derived position value comes back
 * as its Invalid value when an input is NaN or the coordinate system does not fit. Vessel attitude
 * and heave are carried alongside but no getter here uses them.
 */
#region Using Directives

using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

using ElleVo.NavViewCore.Observations;

#endregion

namespace ElleVo.IO.Usbl.Models
{
    /// <summary>
    /// Represents one set of USBL data, a position, and any error estimate if there.
    /// Ae provides support for various lengths and coordinate systems
    /// </summary>
    public class UsblData
    {
        /// <summary>
        /// Every number starts as NaN and every angle or length as Invalid, so a fresh instance
        /// yields only invalid positions, ranges and accuracies until it is filled.
        /// </summary>
        public UsblData()
        {
            LengthUnit = default(LengthUnit);
            UsblCoordinateSystem = UsblCoordinateSystems.Cartesian;
            UsblbOrientation = UsblbOrientations.Bow;
            UsblDataType = UsblDataTypes.Raw;
            UsblDataX = double.NaN;
            UsblDataY = double.NaN;
            UsblDataZ = double.NaN;
            UsblDataAccuracy = double.NaN;
            VesselHeading = Angle.Invalid;
            VesselPitch = Angle.Invalid;
            VesselRoll = Angle.Invalid;
            VesselHeave = Length.Invalid;
        }

        #region properties

        public enum UsblCoordinateSystems
        {
            Unknown,
            Cartesian,
            Polar,
            UTM,
            GeographicRadians,
            GeographicDegrees
        }

        /// <summary>
        /// Only some values change behaviour below: North and TrueNorth swap X and Y, and East,
        /// North, TrueNorth, TrueEast and PsonTrueNorth decide UsblReference.
        /// </summary>
        public enum UsblbOrientations
        {
            Unknown,
            Bow,
            North,
            East,
            TrueNorth,
            TrueEast,
            PsonTrueNorth,
            Port,
            Starboard
        }

        public enum UsblDataTypes
        {
            Unknown,
            Raw,
            Filtered,
            Predicted
        }

        ///<inheritdoc cref="IUsblData"/>
        public LengthUnit LengthUnit { get; set; }

        ///<inheritdoc cref="IUsblData.UsblCoordinateSystem"/>
        public UsblCoordinateSystems UsblCoordinateSystem { get; set; }

        ///<inheritdoc cref="IUsblData.UsblbOrientation"/>
        public UsblbOrientations UsblbOrientation { get; set; }

        ///<inheritdoc cref="IUsblData.UsblDataType"/>
        public UsblDataTypes UsblDataType { get; set; }

        ///<inheritdoc cref="IUsblData.UsblDataX"/>
        public double UsblDataX { get; set; }

        ///<inheritdoc cref="IUsblData.UsblDataY"/>
        public double UsblDataY { get; set; }

        ///<inheritdoc cref="IUsblData.UsblDataZ"/>
        public double UsblDataZ { get; set; }

        ///<inheritdoc cref="IUsblData.UsblDataAccuracy"/>
        public double UsblDataAccuracy { get; set; }

        ///<inheritdoc cref="IUsblData.VesselHeading"/>
        public Angle VesselHeading { get; set; }

        ///<inheritdoc cref="IUsblData.VesselPitch"/>
        public Angle VesselPitch { get; set; }

        ///<inheritdoc cref="IUsblData.VesselRoll"/>
        public Angle VesselRoll { get; set; }

        ///<inheritdoc cref="IUsblData.VesselHeave"/>
        public Length VesselHeave { get; set; }

        ///<inheritdoc cref="IUsblData.X"/>
        public Length X
        {
            // Checks run in a fixed order: geographic systems first, then Polar, then the
            // orientation swap, then the plain value.
            get
            {
                // Geographic data holds latitude and longitude, not lengths.
                if(UsblCoordinateSystem == UsblCoordinateSystems.GeographicRadians ||
                   UsblCoordinateSystem == UsblCoordinateSystems.GeographicDegrees)
                    return Length.Invalid;

                if (UsblCoordinateSystem == UsblCoordinateSystems.Polar)
                {
                    if (!Range.IsValid || !Bearing.IsValid)
                    {
                        return Length.Invalid;
                    }

                    // Bearing is measured from the Y axis, so X is the sine component: range 100 m
                    // at bearing π/6 gives X = 50 m and Y ≈ 86.6 m.
                    return Range * Math.Sin(Bearing.Radians);
                }

                // For North and TrueNorth, X is read from UsblDataY; East and TrueEast are not
                // swapped.
                if (UsblbOrientation == UsblbOrientations.North ||
                    UsblbOrientation == UsblbOrientations.TrueNorth)
                {
                    if (double.IsNaN(UsblDataY))
                    {
                        return Length.Invalid;
                    }

                    return new Length(UsblDataY, LengthUnit);
                }

                if (double.IsNaN(UsblDataX))
                {
                    return Length.Invalid;
                }

                return new Length(UsblDataX, LengthUnit);
            }
        }

        ///<inheritdoc cref="IUsblData.Y"/>
        public Length Y
        {
            get
            {
                if (UsblCoordinateSystem == UsblCoordinateSystems.GeographicRadians ||
                    UsblCoordinateSystem == UsblCoordinateSystems.GeographicDegrees)
                    return Length.Invalid;

                if (UsblCoordinateSystem == UsblCoordinateSystems.Polar)
                {
                    if (!Range.IsValid || !Bearing.IsValid)
                    {
                        return Length.Invalid;
                    }

                    return Range * Math.Cos(Bearing.Radians);
                }
                // Mirror of the swap in X: for North and TrueNorth, Y is read from UsblDataX.
                if (UsblbOrientation == UsblbOrientations.North ||
                     UsblbOrientation == UsblbOrientations.TrueNorth)
                {
                    if (double.IsNaN(UsblDataX))
                    {
                        return Length.Invalid;
                    }

                    return new Length(UsblDataX, LengthUnit);
                }
                if (double.IsNaN(UsblDataY))
                {
                    return Length.Invalid;
                }

                return new Length(UsblDataY, LengthUnit);
            }
        }

        ///<inheritdoc cref="IUsblData.Z"/>
        public Length Z
        {
            get
            {
                // Z ignores the coordinate system and orientation, so it is available for polar
                // and geographic records too.
                if (double.IsNaN(UsblDataZ))
                {
                    return Length.Invalid;
                }

                return new Length(UsblDataZ, LengthUnit);
            }
        }

        ///<inheritdoc cref="IUsblData.Depth"/>
        public Length Depth => Z;

        ///<inheritdoc cref="IUsblData.Elevation"/>
        public Length Elevation
        {
            get
            {
                // Elevation is Z with the sign reversed: a depth of 30 gives an elevation of -30
                // in the same unit.
                if (!Z.IsValid)
                {
                    return Length.Invalid;
                }

                return Z.Inverse();
            }
        }

        ///<inheritdoc cref="IUsblData.Range"/>
        public Length Range
        {
            get
            {
                // Both numbers must be present even though only UsblDataX is read, so Range and
                // Bearing are always valid or invalid together.
                if (UsblCoordinateSystem != UsblCoordinateSystems.Polar || double.IsNaN(UsblDataX) || double.IsNaN(UsblDataY))
                {
                    return Length.Invalid;
                }

                return new Length(UsblDataX, LengthUnit);
            }
        }

        ///<inheritdoc cref="IUsblData.Bearing"/>
        public Angle Bearing
        {
            get
            {
                if (UsblCoordinateSystem != UsblCoordinateSystems.Polar || double.IsNaN(UsblDataX) || double.IsNaN(UsblDataY))
                {
                    return Angle.Invalid;
                }

                // The bearing is always read as radians; LengthUnit does not apply to it.
                return new Angle(UsblDataY, AngleUnit.Radians);
            }
        }

        ///<inheritdoc cref="IUsblData.Projected2D"/>
        public Projected2D Projected2D
        {
            get
            {
                if (UsblCoordinateSystem != UsblCoordinateSystems.UTM || double.IsNaN(UsblDataX) || double.IsNaN(UsblDataY))
                {
                    return Projected2D.Invalid;
                }

                // Built through X and Y, so the North and TrueNorth swap applies to grid
                // coordinates as well.
                return new Projected2D(X, Y);
            }
        }

        ///<inheritdoc cref="IUsblData.Geographic2D"/>
        public Geographic2D Geographic2D
        {
            get
            {
                if ((UsblCoordinateSystem != UsblCoordinateSystems.GeographicRadians && UsblCoordinateSystem != UsblCoordinateSystems.GeographicDegrees) ||
                    (double.IsNaN(UsblDataX) || double.IsNaN(UsblDataY)))
                {
                    return Geographic2D.Invalid;
                }

                // UsblDataX is latitude and UsblDataY longitude, with the coordinate-system tag
                // choosing radians or degrees; no orientation swap applies here.
                return UsblCoordinateSystem == UsblCoordinateSystems.GeographicRadians
                    ? new Geographic2D(Latitude.FromRadians(UsblDataX), Longitude.FromRadians(UsblDataY))
                    : new Geographic2D(Latitude.FromDegrees(UsblDataX), Longitude.FromDegrees(UsblDataY));
            }
        }

        ///<inheritdoc cref="IUsblData.ExpectedAccuracy"/>
        public Length ExpectedAccuracy
        {
            get
            {
                if (double.IsNaN(UsblDataAccuracy))
                {
                    return Length.Invalid;
                }

                // Accuracy is expressed in the same LengthUnit as the position values.
                return new Length(UsblDataAccuracy, LengthUnit);
            }
        }

        public UsblReference UsblReference
        {
            get
            {
                // North and East map to Platform and the true-referenced values to True; Bow,
                // Port, Starboard and Unknown all fall through to Unknown.
                if (UsblbOrientation == UsblbOrientations.East ||
                    UsblbOrientation == UsblbOrientations.North)
                {
                    return UsblReference.Platform;
                }

                if (UsblbOrientation == UsblbOrientations.TrueNorth ||
                    UsblbOrientation == UsblbOrientations.TrueEast ||
                    UsblbOrientation == UsblbOrientations.PsonTrueNorth)
                {
                    return UsblReference.True;
                }

                return UsblReference.Unknown;
            }
        }
        #endregion
    }
}
