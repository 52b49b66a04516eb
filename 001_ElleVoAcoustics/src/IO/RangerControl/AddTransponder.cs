/*
 * Builds the command that registers a transponder with the device. The six constructor values are
 * kept in fields and formatted into one comma-separated Application,Add line, whose reply
 * AddTransponderResponse parses.
 */
using System;
using System.Globalization;

using ElleVo.Common;
using ElleVo.Common.Time;

namespace ElleVo.Acoustics.IO.RangerControl
{
    using Interfaces;

    public class AddTransponder : RangerRequest
    {
        public AddTransponder(RangerTransponderType type, string address, string interrogateChannel, string replyChannel, TimeSpan update, TimeSpan tat)
        {
            this.type = type;
            this.address = address;
            this.intChannel = interrogateChannel;
            this.repChannel = replyChannel;
            this.update = update;
            this.tat = tat;
        }

        public override string Description
        {
            get { return "AddTransponder"; }
        }
                
        public override string GetRequestString()
        {
            // Invariant culture keeps '.' as the decimal separator. Update is sent in seconds and
            // TAT in milliseconds, both to one decimal place, so update 2 s and tat 0.5 s give
            // "Update=2.0,TAT=500.0". DropLat and DropLon are always 0.0.
            return string.Format(CultureInfo.InvariantCulture, "Application,Add,Type={0},Address={1},DropLat=0.0,DropLon=0.0,IntChannel={2},RepChannel={3},Update={4:0.0},TAT={5:0.0}",
                                    this.type,
                                    this.address,
                                    this.intChannel,
                                    this.repChannel,
                                    this.update.TotalSeconds,
                                    this.tat.TotalMilliseconds);
        }

        private RangerTransponderType type;
        private string address;
        private string intChannel;
        private string repChannel;
        private TimeSpan update;
        private TimeSpan tat;        
    }    
}
