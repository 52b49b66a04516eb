using System;
using System.Linq;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    /// <summary>
    /// Provides params on a received acoustic signal
    /// </summary>
    public class ReceiveSignals
    {
        /// <summary>
        /// Ctor from G6 Transceiver response
        /// ?R5D?R4D?R3D?R2D?S2D?DBFF
        /// </summary>
        /// <param name="parameter"></param>
        public ReceiveSignals(Parameter parameter)
        {
            // Fields are separated by ';'. A field matching neither prefix is ignored, and a
            // property with no matching field keeps its default value.
            string[] fields = parameter.Field.Split(';');

            foreach(var field in fields)
            {
                // "IR" is checked before "R". An "IR" field does not start with "R", so it never
                // reaches the travel-time branch.
                if(field.StartsWith("IR"))
                {
                    // The address is kept as text, exactly as it follows the two-character prefix.
                    this.Address = field.Substring(2);
                }
                // The number after "R" is read as microseconds. One microsecond is 10 ticks, so
                // "R1500" gives 15000 ticks, which is 1.5 ms. A non-numeric value makes long.Parse
                // throw.
                if(field.StartsWith("R"))
                {
                    // Time spans are expressed as 1 tick = 100 ns
                    this.TravelTime = TimeSpan.FromTicks(long.Parse(field.Substring(1)) * 10);
                }
            }

            // The text must be longer than 4 characters to hold the braces plus at least one
            // entry. Anything shorter or null leaves every diagnostic at 0.
            if(parameter.Diagnostic!=null && parameter.Diagnostic.Length > 4)
            {
                // "{x.y,z.w}"
                string[] diagnostic = parameter.Diagnostic.Substring(1, parameter.Diagnostic.Length-2).Split(',');
                // Entries are separated by commas inside the braces. For example, "{XC80,SNR20}"
                // sets CrossCorrelation to 80 and SignalToNoise to 20.
                foreach(var diag in diagnostic)
                {
                    // Each entry is matched by its prefix, and the rest is parsed as an int. A
                    // non-integer value throws a FormatException from the constructor.
                    if (diag.StartsWith("XC"))
                    {
                        this.CrossCorrelation = int.Parse(diag.Substring(2));
                    }
                    if (diag.StartsWith("SNR"))
                    {
                        this.SignalToNoise = int.Parse(diag.Substring(3));
                    }
                    if (diag.StartsWith("DBV"))
                    {
                        this.Amplitude = int.Parse(diag.Substring(3));
                    }
                    if (diag.StartsWith("IFL"))
                    {
                        this.InterferenceLevel = int.Parse(diag.Substring(3));
                    }
                    if (diag.StartsWith("FEC"))
                    {
                        this.ForwardErrorCorrection = int.Parse(diag.Substring(3));
                    }
                }
            }
        }

        /// <summary>
        /// Address of the transponder that send the reply, in the range of "1".."128".
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// Time between at which the reply was confirmed to be received (e.g. confirmed by a checksum/CRC)
        /// and when a remote interrogation was initiated.
        /// </summary>
        public TimeSpan TravelTime { get; private set; }

        /// <summary>
        /// LBL cross correlation
        /// </summary>
        public int CrossCorrelation { get; private set; }

        /// <summary>
        /// Signal to noise ratio
        /// </summary>
        public int SignalToNoise { get; private set; }

        /// <summary>
        /// Input level before AC
        /// </summary>
        public int Amplitude { get; private set; }

        /// <summary>
        /// Interference level after FEC
        /// </summary>
        public int InterferenceLevel { get; private set; }

        /// <summary>
        /// Forward error correction
        /// </summary>
        public int ForwardErrorCorrection { get; private set; }

    }
}
