namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using ElleVo.NavViewCore.Observations;


    /// <summary>
    /// Shared parsing and message building for settings that carry a single port number in field 3.
    /// </summary>
    public abstract class PortInterfaceSentence : ConfigSentence
    {
        public enum MessageFields
        {
            /// <summary>
            /// The field index of the unique identifier for the sentence
            /// </summary>
            Header = 0,


            /// <summary>
            /// The field index of the config sentences subcategory
            /// </summary>
            SubType = 1,


            /// <summary>
            /// The field index of the config sentences type identifier
            /// </summary>
            ConfigType = 2,


            /// <summary>
            /// The field index of the port interface
            /// </summary>
            Interface = 3,


            /// <summary>
            /// The maximum field index
            /// </summary>
            MaxLength = 4
        }


        protected PortInterfaceSentence(TimeSpan systemTime, string[] split)
            : base(systemTime)
        {
            if (split == null)
            {
                throw new ArgumentNullException("Interface");
            }

            if (split.Length < (int)MessageFields.MaxLength)
            {
                throw new ArgumentOutOfRangeException();
            }


            // int.Parse throws FormatException on an empty or non-numeric field.
            int port = int.Parse(split[(int)MessageFields.Interface]);
            // Values 0 to 5 are accepted, the range covered by the UTC and DVL port lists; the SVP
            // lists document only 0 to 4, but 5 is still accepted for them here.
            if (port < 0 || port > 5)
            {
                throw new ArgumentOutOfRangeException("Invalid Port");
            }
            this.Port = (Port)port;
        }


        public Port Port { get; set; }


        protected static string GetMessage(string classHeader, Port port)
        {
            // For port 2 and the header LOGINT this yields "$PIXSE,CONFIG,LOGINT,2" with its
            // checksum, followed by CR LF.
            return NmeaSentence.AppendChecksum($"$PIXSE,CONFIG,{classHeader},{(int)port}") + "\r\n";
        }
    }
}
