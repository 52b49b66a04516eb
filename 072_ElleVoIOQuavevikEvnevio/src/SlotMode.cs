using System.Globalization;

namespace ElleVo.IO.QuavevikEvnevio
{
    /// <summary>
    /// Slot config mode
    ///
    ///		4.2.4.	PLD_REQ_CONTROL_BLOCK
    ///				This message must have a block size of 8 characters. So far, all messages must be of length 10 bytes inclusive header and footer.
    ///				1 BYTE	Mode 1
    ///				1 BYTE	Auto send flag
    ///				1 BYTE	Send cursor position flag.
    ///				1 BYTE	Reply Mode
    ///				1 BYTE	Mode 2
    ///				1 BYTE	Reply data slot.
    /// </summary>     
    internal class SlotMode
    {
        /// <summary>
        /// Six single-character fields, so the input must hold at least six characters or Substring
        /// throws.
        /// </summary>
        public const int HexLength = 6;

        /// <summary>
        /// Each field is a single character; the two flags are true only for the exact character
        /// '1', so any other character, including 'A', reads as false.
        /// </summary>
        public static SlotMode Parse(string hexBytes)
        {
            return new SlotMode
            {
                ProfilerDataReplyMode1 = (EvnevioFormat)int.Parse(hexBytes.Substring(0, 1), NumberStyles.HexNumber),
                ContinuouslySendData = hexBytes[1] == '1',
                ReportCursorPosition = hexBytes[2] == '1',
                ReplyMode = (DataReplyMode)int.Parse(hexBytes.Substring(3, 1), NumberStyles.HexNumber),
                ProfilerDataReplyMode2 = (EvnevioFormat)int.Parse(hexBytes.Substring(4, 1), NumberStyles.HexNumber),
                ReplyDataChannel = int.Parse(hexBytes.Substring(5, 1), NumberStyles.HexNumber),
            };
        }

        public EvnevioFormat ProfilerDataReplyMode1 { get; private set; }       // 1 BYTE	Profiler data reply mode     0: _PTX_DATA_FOR_PLD   A: Manual Reply for input requests
        public bool ContinuouslySendData { get; private set; }                // 1 BYTE   Continuously send data  0:_ONLY_REQUEST  1:AUTO_SEND_MODE
        public bool ReportCursorPosition { get; private set; }                // 1 BYTE   Report cursor position  0:_OFF  1: ON        
        public DataReplyMode ReplyMode { get; private set; }                  // 1 BYTE   Reply_To: Source_Type_Name 0:PTX_DATA_FOR_PLD  1: PLD_COMBINATION mode  A: Manual Reply for input requests
        public EvnevioFormat ProfilerDataReplyMode2 { get; private set; }      // 1 BYTE   Profiler data reply mode     0: _PTX_DATA_FOR_PLD   A: Manual Reply for input requests        
        public int ReplyDataChannel { get; private set; }                     // 1 BYTE	Reply ch	             0: TVG  1: BASE  2: AD INPUT
    }
}
