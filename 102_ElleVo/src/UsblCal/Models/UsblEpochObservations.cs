/*
 * Groups one epoch's USBL, geographic position, heading, pitch-roll and elevation observations in
 * a read-only holder that only the constructor sets.
 */
using ElleVo.DataArchive.DataModels;

namespace ElleVo.UsblCal.Models
{
    public class UsblEpochObservations
    {
        public UsblObs Usbl { get; }
        public Geographic2DObs Geo { get; }
        public HeadingObs Hdg { get; }
        public PitchRollObs Pr { get; }
        public ElevationObs Elev { get; }

        /// <summary>
        /// Stores each argument as given, without null checks or validation.
        /// </summary>
        public UsblEpochObservations(UsblObs usbl, Geographic2DObs geo, HeadingObs hdg, PitchRollObs pr, ElevationObs elev)
        {
            Usbl = usbl;
            Geo = geo;
            Hdg = hdg;
            Pr = pr;
            Elev = elev;
        }
    }
}
