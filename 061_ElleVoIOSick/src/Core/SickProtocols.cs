namespace ElleVo.IO.Sick.Core
{
    /// <summary>
    /// Framing bytes of the binary telegram: it starts with four STX bytes.
    /// </summary>
    static class BinaryProtocol
    {
        public const byte Stx = 0x02;
    }

    /// <summary>
    /// Framing bytes of the ASCII telegram: STX, the text, ETX.
    /// </summary>
    static class AsciiProtocol
    {
        public const byte Stx = 0x02;
        public const byte Etx = 0x03;
    }
}
