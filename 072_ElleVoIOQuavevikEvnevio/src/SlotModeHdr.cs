using System;
using System.Globalization;
using System.Linq;

namespace ElleVo.IO.QuavevikEvnevio
{
    /// <summary>
    /// Slot config mode header
    ///
    ///		4.2.4.	PLD_REQ_CONTROL_BLOCK
    ///				This message must have a block size of 8 characters. So far, all messages must be of length 10 bytes inclusive header and footer.
    ///				1 BYTE	Slot number where the request shall be sent from.
    ///				2 BYTE	Source Type	Like above. PTx sends 04. PLD 02.
    ///				1 BYTE	TFF. Set to 0 for test frequency 600 kHz unfiltered.
    ///				1 BYTE	Reserve.
    /// </summary>
    internal class SlotModeHdr
    {
        public const int HexLength = 8;
        /// <summary>
        /// Reads slot, source type and node number as two-digit hex fields at offsets 0, 2 and 6;
        /// characters 4 and 5 are skipped, and the input needs at least HexLength characters.
        /// </summary>
        public static SlotModeHdr Parse(string hexBytes)
        {
            return new SlotModeHdr
            {
                SlotNumber = int.Parse(hexBytes.Substring(0, 2), NumberStyles.HexNumber),
                SourceType = (SourceType)int.Parse(hexBytes.Substring(2, 2), NumberStyles.HexNumber),
                NodeNumber = int.Parse(hexBytes.Substring(6, 2), NumberStyles.HexNumber)
            };
        }
        public int SlotNumber { get; private set; }
        public SourceType SourceType { get; private set; }
        public int NodeNumber { get; private set; }
    }
}
