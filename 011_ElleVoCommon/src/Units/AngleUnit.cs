using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    public enum AngleUnit
    {
        /// <summary>
        /// Degree amount where 360 degree = 2*PI Radians.
        /// </summary>
        DEG,

        /// <summary>
        /// Radians amount where 2*PI Radians = 360 degrees.
        /// </summary>
        RAD,

        /// <summary>
        /// Minutes amount where 60 minutes = 1 degree = PI/180 Radians.
        /// </summary>
        MIN,

        /// <summary>
        /// Seconds amount where 60 seconds = 1 minute = 1/60 degree = PI/10800 Radians.
        /// </summary>
        SEC,

        /// <summary>
        /// Gradians amount where 400 gradians = 360 degree = 2*PI Radians.
        /// </summary>
        GRAD,

        /// <summary>
        /// Amount in Milliseconds where 1,000 Milliseconds = 1 second.
        /// </summary>
        MSEC,

        /// <summary>
        /// Amount in Microradians where 1,000,000 Microradians = 1 Radian.
        /// </summary>
        URAD,

        /// <summary>
        /// Amount in Centesimal where 100 Centesimal = 1 Radian.
        /// </summary>
        C,

        /// <summary>
        /// Amount in Centesimal Minute where 10,000 / (2 * pi) Centesimal Minutes = 1 Radian. Definition as for minutes in sexagesimal arc.
        /// </summary>
        CC,

        /// <summary>
        /// Amount in Mil6400 where 6,400 / (2 * pi) Mil6400 = 1 Radian.
        /// </summary>
        MIL,

        // Longer names for the same units, used by callers written against them. Each one has
        // the value of the short name, so it indexes the same row of AngleUnits.Units.
        Degree = DEG,
        Degrees = DEG,
        Radian = RAD,
        Radians = RAD,
        Arcminute = MIN,
        Minutes = MIN,
        Arcsecond = SEC,
        Seconds = SEC,
        Grad = GRAD,
        MilliArcSecond = MSEC,
        MicroRadian = URAD,
        CentesimalMinute = C,
        CentesimalSecond = CC,
        Mil6400 = MIL
    }

    /// <summary>
    /// Numeric unit-of-measure codes; the 9xxx values follow the EPSG angle unit codes.
    /// </summary>
    public enum AngleUoMCode
    {
        MilliArcSecond = 1031,
        MilliArcSecondsPerYear = 1032,
        ArcSecondsPerYear = 1043,

        RadiansPerSecond = 1035,

        Radian = 9101,
        Degree = 9102,
        ArcMinute = 9103,
        ArcSecond = 9104,
        Grad = 9105,
        Gon = 9106,
        MicroRadian = 9109,
        SexagesimalDMS = 9110,
        SexagesimalDM = 9111,
        CentesimalMinute = 9112,
        CentesimalSecond = 9113,
        Mil6400 = 9114,
        SexagesimalDMSs = 9121,
        Degree1 = 9122,

        // Other names for the same EPSG codes, used by callers written against them.
        EpsgDegree = Degree,
        DegreesDecimal = Degree,
        DegreesDMS = SexagesimalDMS
    }
}
