/*
 * Maps each of seven transponder types to its Ranger display string. Some strings insert a space
 * before the digit, so Compatt6 becomes "Compatt 6".
 */
using System;

namespace ElleVo.Acoustics.Interfaces
{
    public static class RangerTransponderTypeExtensions
    {
        public static string ToRangerTypeString(this RangerTransponderType type)
        {
            switch (type)
            {
                case RangerTransponderType.WSM:
                    return "WSM";
                case RangerTransponderType.SST:
                    return "SST";
                case RangerTransponderType.OBC:
                    return "OBC";
                case RangerTransponderType.Compatt6:
                    return "Compatt 6";
                case RangerTransponderType.SST6:
                    return "SST 6";
                case RangerTransponderType.DPTi6:
                    return "DPTi 6";
                case RangerTransponderType.Marker6:
                    return "Marker 6";
                // Any value without a case, such as an integer cast to the enum, throws
                // ArgumentOutOfRangeException carrying that value, rather than returning a string.
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }
    }
}
