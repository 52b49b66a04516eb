/*
 * Bundles one INS solution into an object whose values are fixed at construction. A reader
 * therefore never sees a half-updated state, and a single reference can be handed between threads,
 * as InsClinometerViewModel does with Interlocked.Exchange.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.IO.Lodestar.ViewModels
{
    /// <summary>
    /// One navigation solution of the INS as the status plots draw it: position, velocity,
    /// attitude and the position's error ellipse, at the solution's system time.
    /// </summary>
    public sealed class InsState
    {
        /// <summary>
        /// Each argument is stored unchanged, and no value is checked or converted, so units and
        /// ranges are whatever the caller put into the typed quantities.
        /// </summary>
        public InsState(Geographic2D geographic2D, Length elevation, Speed xVelocity, Speed yVelocity,
            Angle heading, Angle pitch, Angle roll,
            Angle errorEllipseAngle, Length errorEllipseSemiMajor, Length errorEllipseSemiMinor,
            TimeSpan systemTime)
        {
            Geographic2D = geographic2D;
            Elevation = elevation;
            XVelocity = xVelocity;
            YVelocity = yVelocity;
            Heading = heading;
            Pitch = pitch;
            Roll = roll;
            ErrorEllipseAngle = errorEllipseAngle;
            ErrorEllipseSemiMajor = errorEllipseSemiMajor;
            ErrorEllipseSemiMinor = errorEllipseSemiMinor;
            SystemTime = systemTime;
        }

        public Geographic2D Geographic2D { get; }
        public Length Elevation { get; }
        public Speed XVelocity { get; }
        public Speed YVelocity { get; }
        public Angle Heading { get; }
        public Angle Pitch { get; }
        public Angle Roll { get; }
        public Angle ErrorEllipseAngle { get; }
        public Length ErrorEllipseSemiMajor { get; }
        public Length ErrorEllipseSemiMinor { get; }
        /// <summary>
        /// A TimeSpan, so this is an offset rather than a calendar time.
        /// </summary>
        public TimeSpan SystemTime { get; }
    }
}
