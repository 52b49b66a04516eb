using System;

namespace ElleVo.Ais.Models
{
    /// <summary>
    /// The position fields that Class A (types 1-3) and Class B (type 18) reports share, in the
    /// units the decoders give: degrees, knots, NaN where the report says not available.
    /// </summary>
    internal interface ICommonDynamic : IAisMessage
    {
        double Latitude { get; }

        double Longitude { get; }

        /// <summary>
        /// Speed over ground in knots.
        /// </summary>
        double Sog { get; }

        /// <summary>
        /// Course over ground in degrees.
        /// </summary>
        double Cog { get; }

        /// <summary>
        /// True heading in degrees.
        /// </summary>
        double Hdg { get; }

        bool Accuracy { get; }

        /// <summary>
        /// Hash of the static data the sender holds for this vessel, so a receiver can tell when
        /// its own static data is out of date.
        /// </summary>
        int StaticHash { get; }
    }
}
