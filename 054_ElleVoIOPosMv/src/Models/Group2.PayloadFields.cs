using System;

namespace ElleVo.IO.PosMv.Models
{
    public readonly ref partial struct Group2
    {
        /// <summary>
        /// Payload layout: twelve little-endian floats, position RMS north, east, down (metres) at
        /// 0, velocity RMS north, east, down (m/s) at 12, attitude RMS roll, pitch, heading
        /// (degrees) at 24, error ellipsoid semi-major, semi-minor (metres) and orientation
        /// (degrees) at 36.
        /// </summary>
        internal float NorthPositionRmsErrorMetres => _data.Slice(0).ReadFloatLittleEndian();
        internal float EastPositionRmsErrorMetres => _data.Slice(4).ReadFloatLittleEndian();
        internal float DownPositionRmsErrorMetres => _data.Slice(8).ReadFloatLittleEndian();

        internal float NorthVelocityRmsErrorMetresPerSecond => _data.Slice(12).ReadFloatLittleEndian();
        internal float EastVelocityRmsErrorMetresPerSecond => _data.Slice(16).ReadFloatLittleEndian();
        internal float DownVelocityRmsErrorMetresPerSecond => _data.Slice(20).ReadFloatLittleEndian();

        internal float RollRmsErrorDegrees => _data.Slice(24).ReadFloatLittleEndian();
        internal float PitchRmsErrorDegrees => _data.Slice(28).ReadFloatLittleEndian();
        internal float HeadingRmsErrorDegrees => _data.Slice(32).ReadFloatLittleEndian();

        internal float ErrorEllipseSemiMajorMetres => _data.Slice(36).ReadFloatLittleEndian();
        internal float ErrorEllipseSemiMinorMetres => _data.Slice(40).ReadFloatLittleEndian();
        internal float ErrorEllipseOrientationDegrees => _data.Slice(44).ReadFloatLittleEndian();
    }
}
