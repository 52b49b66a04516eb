/*
 * Decodes a comma-separated observation record for one beacon into a time, travel time, two sound
 * speeds, signal-to-noise, signal level, cross-correlation and a status flag, then writes the
 * values to trace output. It follows the same steps as the beacon record. The system time is
 * stored, text from the first '*' on is dropped, at least ten fields are required, and parse
 * errors are swallowed, leaving properties partly updated.
 */
using System;
using System.Globalization;
using System.Diagnostics;
using System.Text;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [DataSentenceDescriptor("OBS")]
    public class PSonLobs : DataSentence
    {
        public PSonLobs()
        {
            // Zero until a record decodes.
            InsTime = new TimeSpan();
        }

        #region IPSonLobs

        public TimeSpan InsTime { get; set; }
        public int BeaconAddress { get; set; }
        public double TravelTime { get; set; }
        public double SoundSpeedAtBeacon { get; set; }
        public double SoundSpeedForRange { get; set; }
        public double SignalToNoise { get; set; }
        public double SignalLevel { get; set; }
        public int CrossCorrelation { get; set; }
        public StatusFlags StatusFlag { get; set; }

        #endregion

        /// <summary>
        /// Only the literal field value "A" yields Accept.
        /// </summary>
        public enum StatusFlags
        {
            Accept,
            Invalid
        }

        #region IDataSentenceDecoder

        public void DecodeMessage(byte[] buffer, TimeSpan sysTime)
        {
            SystemTime = sysTime;
            string dataString = Encoding.UTF8.GetString(buffer);
            try
            {
                var pskgaTemp = dataString.Split(new[] {'*'});
                if (pskgaTemp.Length != 0)
                {
                    string[] split = pskgaTemp[0].Split(new[] {','});
                    // Index 9 must exist. For example, "X,100.0,5,0.42,1500,1490,20.5,-30,87,A"
                    // gives ten fields: InsTime 100 s, beacon 5, CrossCorrelation 87 and
                    // StatusFlag Accept.
                    if (split.Length > 9)
                    {
                        //"b_PSON","A",OBS, InsTimeSec, BcnIndex, TTimeMs, SoundSpeedAtBcn,SoundSpdForRange,SigToNoise,SigLvl, XCorr,FixOk

                        InsTime = TimeSpan.FromSeconds(double.Parse(split[1], CultureInfo.InvariantCulture));
                        BeaconAddress = int.Parse(split[2]);
                        // Numbers are parsed with the invariant culture, so the decimal
                        // separator is always a point.
                        TravelTime = double.Parse(split[3], CultureInfo.InvariantCulture);
                        SoundSpeedAtBeacon = double.Parse(split[4], CultureInfo.InvariantCulture);
                        SoundSpeedForRange = double.Parse(split[5], CultureInfo.InvariantCulture);
                        SignalToNoise = double.Parse(split[6], CultureInfo.InvariantCulture);
                        SignalLevel = double.Parse(split[7], CultureInfo.InvariantCulture);
                        // An empty cross-correlation field becomes 0 so that the status flag is
                        // still read; a non-numeric value throws, and the flag keeps its old
                        // value.
                        if (split[8].Length > 0)
                            CrossCorrelation = int.Parse(split[8]);
                        else
                            CrossCorrelation = 0;
                        // Any other value, including "a" or an empty field, gives Invalid.
                        if (split[9] == "A")
                            StatusFlag = StatusFlags.Accept;
                        else
                            StatusFlag = StatusFlags.Invalid;
                        // Reached only when every field parsed.
                        Trace.WriteLine(
                            $"LOBS: {InsTime} {BeaconAddress} {TravelTime} {SoundSpeedAtBeacon} {SoundSpeedForRange} {SignalToNoise} {SignalLevel} {CrossCorrelation} {StatusFlag}");
                    }
                }
            }
            catch (Exception)
            {
                // Ignore these exception for occasional errors in the NMEA data that is not formed as expected.
            }
        }
        #endregion
    }
}
