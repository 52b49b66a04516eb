/*
 * Holds nine water-track settings and emits them as commands made of a two-letter prefix and the
 * value, in fixed order. The settings cannot be read back from command lines, because
 * UpdateFromCommands throws NotSupportedException.
 */
using System.Collections.Generic;
using ElleVo.IO.TrdiPD4.Models;

namespace ElleVo.IO.TrdiPD4
{
    internal class WaterTrackState : ICommandSet
    {
        public byte WA { get; set; }

        public byte WC { get; set; }

        public string WD { get; set; }

        public int WE { get; set; }

        public int WF { get; set; }

        public int WN { get; set; }

        public int WP { get; set; }

        public int WS { get; set; }

        public int WV { get; set; }

        public IEnumerable<string> Commands
        {
            get
            {
                yield return $@"WA{WA}";
                yield return $@"WC{WC}";
                // WD is a string and goes in verbatim; a null WD yields just "WD".
                yield return $@"WD{WD}";
                yield return $@"WE{WE}";
                yield return $@"WF{WF}";
                yield return $@"WN{WN}";
                yield return $@"WP{WP}";
                yield return $@"WS{WS}";
                yield return $@"WV{WV}";
            }
        }

        public void UpdateFromCommands(IEnumerable<string> data)
        {
            throw new System.NotSupportedException();
        }

    }
}
