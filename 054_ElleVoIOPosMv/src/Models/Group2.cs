/*
 * Presents an error record as unit-typed values. Each property converts a raw metre,
 * metre-per-second or degree figure into Length, Speed or Angle on every access, so nothing is
 * cached. Group1DecodeStrategy reads these values to attach uncertainty to its vessel
 * observations.
 */
using System;
using System.Buffers;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;

namespace ElleVo.IO.PosMv.Models
{
    // See page 55 of "Position and Orientation Systems (PosMV)
    // Version 6.0, Technical Reference, 05/2005, Rev2.0"

    public readonly ref partial struct Group2
    {
        public Group2(Packet packet)
        {
            Packet = packet;
            _data = packet.Payload;
        }

        public Packet Packet { get; }

        public Length NorthError => Length.FromMetres(NorthPositionRmsErrorMetres);
        public Length EastError => Length.FromMetres(EastPositionRmsErrorMetres);
        public Length DownError => Length.FromMetres(DownPositionRmsErrorMetres);
        public Speed NorthVelocityError => Speed.FromMetersPerSecond(NorthVelocityRmsErrorMetresPerSecond);
        public Speed EastVelocityError => Speed.FromMetersPerSecond(EastVelocityRmsErrorMetresPerSecond);
        public Speed DownVelocityError => Speed.FromMetersPerSecond(DownVelocityRmsErrorMetresPerSecond);
        public Angle RollError => Angle.FromDegrees(RollRmsErrorDegrees);
        public Angle PitchError => Angle.FromDegrees(PitchRmsErrorDegrees);
        public Angle HeadingError => Angle.FromDegrees(HeadingRmsErrorDegrees);

        /// <summary>
        /// A new ellipse is built on each read from the semi-major axis, the semi-minor axis and
        /// the orientation. The orientation goes in as degrees, and callers can read it back in
        /// other units through Angle, as Group1DecodeStrategy does with radians.
        /// </summary>
        public ErrorEllipse ErrorEllipse
        {
            get
            {
               return new ErrorEllipse(
                   Length.FromMetres(ErrorEllipseSemiMajorMetres),
                   Length.FromMetres(ErrorEllipseSemiMinorMetres),
                   Angle.FromDegrees(ErrorEllipseOrientationDegrees));
            }
        }

        #region Private Members

        private readonly ReadOnlySpan<byte> _data;

        #endregion
    }
}
