/*
 * Maps a LineEndingOption to the byte sequence that ends a record, as an extension method on the
 * option.
 */
using ElleVo.Common.Extensions;
using System;

namespace ElleVo.IO.ConfigurableInput
{
    public static class LineEndingHelper
    {
        public static byte[] GetLineEndingBytes(this LineEndingOption le, string customEnd)
        {
            switch (le)
            {
                case LineEndingOption.LF:
                    return new byte[] { 0x0A };
                case LineEndingOption.CR:
                    return new byte[] { 0x0D };
                case LineEndingOption.CRLF:
                    return new byte[] { 0x0D, 0x0A };
                case LineEndingOption.LFCR:
                    return new byte[] { 0x0A, 0x0D };
                case LineEndingOption.ETX:
                    return new byte[] { 0x03 };
                case LineEndingOption.EOT:
                    return new byte[] { 0x04 };
                case LineEndingOption.Custom:
                    // Custom converts the caller's text with ToAsciiBytes. Null or empty text
                    // falls back to a single LF byte, so the result is never empty.
                    if (string.IsNullOrEmpty(customEnd))
                    {
                        return new byte[] { 0x0A };
                    }
                    else
                    {
                        return customEnd.ToAsciiBytes();
                    }
                default:
                    // Any LineEndingOption value without a case here throws
                    // NotImplementedException.
                    throw new NotImplementedException();
            }
        }
    }
}
