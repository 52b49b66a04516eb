/*
 * Decodes a comma-separated beacon text record into a timestamp, beacon address, position, depth,
 * turnaround time and carrier frequency. DecodeMessage stores the system time, drops everything
 * from the first '*' on, and parses fields 1 to 7 only when there are at least eight fields. A
 * parse error is swallowed, so properties set before the failing field keep their new values and
 * the rest keep their old ones. HorizontalError and DepthError are never set here.
 */
using System;
using System.Globalization;
using System.Text;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [DataSentenceDescriptor("BCN")]
    public class PSonBcn : DataSentence
    {
        public PSonBcn()
        {
            // Zero until a record decodes.
            TimeStamp = new TimeSpan();
        }

        #region IDataSentenceDecoder

        public void DecodeMessage(byte[] buffer, TimeSpan sysTime)
        {
            SystemTime = sysTime;
            string dataString = Encoding.UTF8.GetString(buffer);
            try
            {
                // Element 0 holds the text before the first '*'; whatever follows it is ignored.
                var pskgaTemp = dataString.Split(new[] {'*'});
                if (pskgaTemp.Length != 0)
                {
                    string[] split = pskgaTemp[0].Split(new[] {','});
                    // Index 7 must exist. For example, "X,12.5,3,59.1,10.7,120.0,0.25,21.0*hh"
                    // gives eight fields: TimeStamp 12.5 s, beacon 3, latitude 59.1, longitude
                    // 10.7, depth 120.0, Tat 0.25 and frequency 21.0. A record with fewer fields
                    // leaves every property unchanged, with no error.
                    if (split.Length > 7)
                    {
                        //"b_PSON","A",   BCN,   SysTimeSec,        BcnTimeSec,         BcnIndex,        Lat,        Lon,        WdepthM,  TatMs,      FreqKHz

                        TimeStamp = TimeSpan.FromSeconds(double.Parse(split[1], CultureInfo.InvariantCulture));
                        // Numbers are parsed with the invariant culture, so the decimal
                        // separator is always a point.
                        BeaconAddress = int.Parse(split[2]);
                        Latitude = double.Parse(split[3], CultureInfo.InvariantCulture);
                        Longitude = double.Parse(split[4], CultureInfo.InvariantCulture);
                        Depth = double.Parse(split[5], CultureInfo.InvariantCulture);
                        Tat = double.Parse(split[6], CultureInfo.InvariantCulture);
                        CarrierFrequency = double.Parse(split[7], CultureInfo.InvariantCulture);
                    }
                }
            }
            catch (Exception)
            {
                // Ignore these exception for occasional errors in the NMEA data that is not formed as expected.
            }
        }

        #endregion

        #region IPSonBcn

        public TimeSpan TimeStamp { get; set; }
        /// <summary>
        /// Parsed with int.Parse and the current culture, unlike the double fields.
        /// </summary>
        public int BeaconAddress { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Depth { get; set; }
        public double Tat { get; set; }
        public double CarrierFrequency { get; set; }
        public double HorizontalError { get; set; }
        public double DepthError { get; set; }

        #endregion
    }
}
