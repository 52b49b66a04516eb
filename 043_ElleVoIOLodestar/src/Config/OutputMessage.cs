/*
 * Describes one message the device sends out: its type name, rate, data source and remote point.
 * Create builds one from the tokens of a split command line. Types is a fixed list of type names;
 * Create does not check against it.
 */
using System.Globalization;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.Lodestar.Config
{
    internal class OutputMessage
    {
        /// <summary>
        /// args[index] is the type and args[index + 1] is the rate. Key/value pairs follow. For
        /// example, index 2 on ["OP","1","TSS1","10","SRC","2"] gives type TSS1, rate 10, source
        /// (MessageSource)2 and remote point 0. Source stays AHRS and the remote point stays 0
        /// unless their keys appear.
        /// </summary>
        public static OutputMessage Create(string[] args, int index)
        {
            string type = args[index];
            // InvariantCulture makes "0.5" read as one half whatever the machine's locale is.
            double rate = double.Parse(args[index + 1], CultureInfo.InvariantCulture);
            MessageSource source = MessageSource.AHRS;
            int remotePoint = 0;

            // Steps two at a time because each key is followed by one value. An unknown key is
            // skipped along with its value.
            for (int i = index + 2; i < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "SRC":
                        // The number is cast straight to the enum, so an integer with no named
                        // member still gives a MessageSource value.
                        source = (MessageSource)int.Parse(args[i + 1]);
                        break;
                    case "RP":
                        remotePoint = int.Parse(args[i + 1]);
                        break;
                }
            }
            return new OutputMessage(type, rate, source, remotePoint);
        }

        public OutputMessage(string id, double rate = 1, MessageSource source = MessageSource.AHRS, int remotePoint = 0)
        {
            Id = id;
            Rate = rate;
            Source = source;
            RemotePoint = remotePoint;
        }

        public string Id { get; set; }

        public double Rate { get; set; }

        public int RemotePoint { get; set; }

        public MessageSource Source { get; set; }

        /// <summary>
        /// Type names grouped by the comments below; the array's order is the only order it keeps.
        /// </summary>
        public static readonly string[] Types = new[]
        {
            // RDI
            "PRDID",
            // TSS
            "TSS1",
            "TSS2",
            "TSS3",
            // Reson
            "EM1000",
            "EM3000",
            // Seapath
            "PSONFGV",
            "PHTRO",
            "INGGA",
            "HDT",
            "THS",
            // Valeport
            "MDL",
            // Output SV
            "PSONTMS",
            "TEMP",
            "NAV",
            // Octans
            "SON1",
            "SON2",
            // MRU5/PosMV
            "POSMV111",
            "POSMV113",
            // Sig
            "PSONH",
            // Sound Metrics
            "IFVICTOR",
            // Applanix
            "OINSPOS",
            "OGYRO",
            // Kongsberg
            "ZEUS",
            // Oil and Gas DPT
            "PRDDPT",
            // Super Sonat
            "PSONNAV",
            //Data2nav
            "LNAV",
            "LNAVUTC",
            "LNAVSENS"
        };
    }
}
