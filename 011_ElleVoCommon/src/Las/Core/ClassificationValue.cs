/*
 * Point classification codes stored in one byte. Codes 0 to 9 are named, 10 and 11 have no member,
 * and OverlapPoints is 12 (0x0C), so a byte can be cast to this enum without matching any named
 * member.
 */
namespace ElleVo.Common.Las.Core
{
    public enum ClassificationValue : byte
    {
        NeverClassified = 0x00,
        Unclassified = 0x01,
        Ground = 0x02,
        LowVegetation = 0x03,
        MediumVegetation = 0x04,
        HighVegetation = 0x05,
        Building = 0x06,
        LowPoint = 0x07, // (noise)
        ModelKeyPoint = 0x08, //(mass point)
        Water = 0x09,
        // 10 = reserved
        // 11 = reserved
        OverlapPoints = 0x0C
        // 13 - 31 reserved
    }
}
