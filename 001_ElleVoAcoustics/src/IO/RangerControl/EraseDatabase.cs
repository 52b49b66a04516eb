/*
 * Builds the fixed "Application,EraseDatabase" command, which takes no arguments. The factory
 * wraps the device's reply in EraseDatabaseResponse.
 */
using ElleVo.Common;
using ElleVo.Common.Time;

namespace ElleVo.Acoustics.IO.RangerControl
{
    public class EraseDatabase : RangerRequest
    {
        public EraseDatabase()
        {
            ;
        }

        public override string Description
        {
            get { return "Erase Database"; }
        }

        private bool IsOn { get; set; }

        public override string GetRequestString()
        {
            return "Application,EraseDatabase";
        }
    }    
}
