namespace ElleVo.Common;

/// <summary>
/// The binary type of a value read from (or written to) device registers. Float and Double are
/// IEEE 754 single and double precision; Float32 and Float64 are other names for the same two
/// values, and the upper-case names are the register map's names for the same types (INT8, UINT8 and
/// CHAR_STRING exist only under those names).
/// </summary>
public enum ValueDataType
{
    Int16 = 0,
    UInt16 = 1,
    Int32 = 2,
    UInt32 = 3,
    Float = 4,
    Int64 = 5,
    UInt64 = 6,
    Double = 7,
    INT8 = 8,
    UINT8 = 9,
    CHAR_STRING = 10,

    Float32 = Float,
    Float64 = Double,

    INT16 = Int16,
    UINT16 = UInt16,
    INT32 = Int32,
    UINT32 = UInt32,
    FLOAT = Float
}
