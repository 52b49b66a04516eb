/*
 * Gathers satellites-in-view data from one or more GSV sentences into one list. The split
 * constructor takes the talker ID from the header and adds the first message. Later messages of
 * the same group can be appended with AddMessage; each adds up to four satellites and overwrites
 * the in-view count. Constellation is not set here, and GetConstellation maps a talker ID for
 * callers.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    using System;
    using System.Globalization;
    using System.Collections.Generic;
    using ElleVo.Common;
    using ElleVo.Common.Units;
    using ElleVo.NavViewCore.Observations.ViewModels;

    public class NmeaGsv : NmeaSentence
    {
        public NmeaGsv(TimeSpan systemTime)
            : base(systemTime)
        {
            this.SatelliteInfo = new List<SatelliteInfo>();
        }

        public NmeaGsv(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            // Example: "$GLGSV" gives "GL". The header must be at least three characters long.
            this.TalkerId = split[0].Substring(1, 2);
            this.AddMessage(split);
        }

        #region Properties

        public int NumSatellitesInView
        {
            get;
            set;
        }

        public IList<SatelliteInfo> SatelliteInfo
        {
            get;
            set;
        }

        public override DataSentenceViewModel ViewModel => new NmeaGsvViewModel(this);

        public Constellation Constellation { get; set; }

        #endregion

        #region methods

        public static Constellation GetConstellation(string talkerId)
        {
            // "GL" maps to GLONASS and "BD" to BEIDOU. Any other ID, such as "GP" or "GN", falls
            // through to GPS.
            if (talkerId == "GL")
            {
                return Constellation.GLONASS;
            }
            else if (talkerId == "BD")
            {
                return Constellation.BEIDOU;
            }

            return Constellation.GPS;
        }

        private SatelliteInfo ParseSatelliteInfo(string prn, string elev, string azimuth, string snr)
        {
            try
            {
                // An empty PRN marks an unused slot. Both this and a parse failure in elevation or
                // azimuth return null, and the caller skips that satellite without error.
                if (string.IsNullOrEmpty(prn))
                {
                    return null;
                }

                // A missing SNR is stored as -1 so that an absent reading stays distinct from a
                // real value.
                return new SatelliteInfo()
                {
                    Prn = prn,
                    Elevation = Angle.FromDegrees(double.Parse(elev, CultureInfo.InvariantCulture)),
                    Azimuth = Angle.FromDegrees(double.Parse(azimuth, CultureInfo.InvariantCulture)),
                    Snr = !string.IsNullOrEmpty(snr) ? double.Parse(snr, CultureInfo.InvariantCulture) : -1,
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void AddMessage(string[] split)
        {
            // Field 3 is the total number of satellites in view, replaced by each message. Fields
            // 1 and 2 are not read.
            this.NumSatellitesInView = int.Parse(split[3]);
            // Each satellite is a block of PRN, elevation, azimuth and SNR, starting at fields 4,
            // 8, 12 and 16.
            if (split.Length >= 7)
            {
                var info = ParseSatelliteInfo(split[4], split[5], split[6], split[7]);
                if (info != null)
                {
                    this.SatelliteInfo.Add(info);
                }
            }

            if (split.Length >= 11)
            {
                var info = ParseSatelliteInfo(split[8], split[9], split[10], split[11]);
                if (info != null)
                {
                    this.SatelliteInfo.Add(info);
                }
            }

            if (split.Length >= 15)
            {
                var info = ParseSatelliteInfo(split[12], split[13], split[14], split[15]);
                if (info != null)
                {
                    this.SatelliteInfo.Add(info);
                }
            }

            if (split.Length >= 19)
            {
                var info = ParseSatelliteInfo(split[16], split[17], split[18], split[19]);
                if (info != null)
                {
                    this.SatelliteInfo.Add(info);
                }
            }
        }

        public static bool ThisIsMe(string header)
        {
            return header.EndsWith("GSV");
        }

        #endregion
    }
}
