/*
 * Defines the status codes and field layout of the MHI navigation record. Most enums encode a
 * status as a single letter, and FieldOffsets gives the zero-based character position of every
 * field across the concatenated query replies. Each status member's value is its letter's
 * character code, so a char read at a FieldOffsets position casts directly to the matching status
 * enum.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using ElleVo.Geodetics;
using ElleVo.IO.Gnss.MHI.ViewModels;

namespace ElleVo.IO.Gnss.MHI
{
    /// <summary>
    /// Values are character codes: 'N' is 78 and 'T' is 84, so (Mode)'N' yields Normal, while any
    /// other letter yields an unnamed value.
    /// </summary>
    internal enum Mode
    {
        Normal = 'N',
        Test = 'T',
    }
    internal enum TimeStatus
    {
        PreciseClock = 'P',
        CpuClock = 'L',
    }
    internal enum TimeCoordinationStatus
    {
        Adjustment = 'U',
        Unexecution = 'C',
    }
    internal enum TimeSettingStatus
    {
        GpsBase = 'G',
        CpuBase = 'C',
        Manual = 'M',
    }
    /// <summary>
    /// Letters are unique within each enum but reused across enums, e.g. 'I' for Invalid appears in
    /// several. The enum to cast to therefore depends on the field offset, not on the letter.
    /// </summary>
    internal enum PositionDataStatus
    {
        GPS = 'G',
        Estimated = 'E',
        Invalid = 'I',
        Gyro = 'S',
        DeadReckoning = 'R',
    }
    internal enum VelocityDataStatus
    {
        GPS = 'G',
        Manual = 'M',
        Invalid = 'I',
        Gyro = 'S',
    }
    internal enum SetAndDriftDataStatus
    {
        GPS = 'G',
        Manual = 'M',
        Invalid = 'I',
        Gyro = 'S',
    }
    internal enum WaterDepthDataStatus
    {
        Continuous = 'C',
        Single = 'S',
        Invalid = 'I',
    }
    internal enum DataStatus
    {
        Valid = 'V',
        Invalid = 'I',
    }
    internal enum WindDataStatus
    {
        Right = 'R',
        Left = 'L',
        Dummy = 'D',
        Invalid = 'I',
    }
    internal enum SpeedDivisionStatus
    {
        Valid = 'V',
        Invalid = 'I',
    }
    internal enum UpdateStatus
    {
        Update = 'U',
        Hold = 'H',
    }
    internal enum OwnshipSpeedDataStatus
    {
        Bottom = 'B',
        Manual = 'M',
        Dummy = 'D',
        Invalid = 'I',
    }
    /// <summary>
    /// Unlike the neighbouring enums this one uses plain 0 and 1, not character codes, so a '0' or
    /// '1' character (48 or 49) cast directly matches no member.
    /// </summary>
    internal enum OwnshipSpeedDirection
    {
        Ahead = 0,
        Backwards = 1,
    }

    internal enum RudderType
    {
        Rudder = 'R',
        Pod = 'P',
        /// <summary>
        /// Unknown is numeric 0, not a letter, so it is the default value of a RudderType field and
        /// matches no printable character.
        /// </summary>
        Unknown = 0,
    }

    internal enum CompassValueSelected
    {
        Compass = 'C',
        Manual = 'M',
        Invalid = 'I',
    }
    internal enum GyroSelected
    {
        Gyro1 = '1',
        Gyro2 = '2',
        /// <summary>
        /// Invalid is the character '0' (48), not numeric 0, so default(GyroSelected) is not
        /// Invalid.
        /// </summary>
        Invalid = '0',
    }

    /// <summary>
    /// Within a block, subtracting the block's first offset gives the position inside that query's
    /// reply, e.g. LocalTimeStamp 17 - 8 = 9.
    /// </summary>
    internal enum FieldOffsets
    {
                                //   byte / char offset (from 0)
        Mode                    =  4 /*From QReadIOStatus*/,
        
        TimeStatus              =  5,
        TimeCoordinationStatus  =  6,
        TimeSettingStatus       =  7,
        
        UtcTimeStamp            =  8 /*From QReadTimeData   byte offset 0*/,
        LocalTimeStamp          = 17 /*From QReadTimeData   byte offset 9*/,

        /// <summary>
        /// The gaps bound each field's width: TimeOfPositionData spans 26 to 29, the status is one
        /// char at 30, and Latitude (31) and Longitude (36) have 5 chars each.
        /// </summary>
        TimeOfPositionData      = 26 /*From QReadPositionData   byte offset 0*/,
        PositionDataStatus      = 30,
        Latitude                = 31,
        Longitude               = 36,

        VelocityDataStatus      = 41 /*From QReadVelocityData   byte offset 0  */,  
        NorthVelocity           = 42,
        EastVelocity            = 45,
        VerticalVelocity        = 48 ,


        SetAndDriftStatus       = 50 /*From QReadSetAndDrift   byte offset 0 */,
        Drift                   = 51,
        Set                     = 53,

        /// <summary>
        /// NumberOfGyro sits at 60, between the compass time and the status. The six attitude
        /// values that follow are 3 chars apart, from Heading at 62 to RollRate at 77, ending
        /// before 80.
        /// </summary>
        TimeOfCompassData       = 56 /*From QReadCompassData      byte offset 0 */,
        NumberOfGyro            = 60,
        CompassDataStatus       = 61,
        Heading                 = 62,
        Pitch                   = 65,
        Roll                    = 68,
        YawRate                 = 71,
        PitchRate               = 74,
        RollRate                = 77,

        OwnShipSpeedDataStatus  =  80 /*From QReadOwnShipSpeedData   byte offset 0 */,
        OwnShipSpeedUpdateStatus=  81,
        ShipSpeed               =  82,
        Distance                =  84,

        WaterDepthDataStatus    =  87 /*From QReadWaterDepthData      byte offset 0 */,    
        WaterDepthUpdateStatus  =  88,
        WaterDepth              =  89,


        /// <summary>
        /// Four 1-char wind status fields (91-94) precede sixteen 2-char values running from 95 to
        /// 125.
        /// </summary>
        TrueWindDataStatus           = 91  /*From QReadWindData byte offset 0 */,  
        TrueWindUpdateStatus         = 92 ,
        RelativeWindDataStatus       = 93 ,
        RelativeWindUpdateStatus     = 94 ,
        TrueWindDirection            = 95 ,
        TrueWindSpeed                = 97 ,
        RelativeWindDirection        = 99 ,
        RelativeWindSpeed            = 101 ,
        Avg2MinWindTrueDir           = 103 ,
        Avg2MinWindTrueDir_CW_Peak   = 105 ,
        Avg2MinWindTrueDir_CCW_Peak  = 107 ,
        Avg2MinWindTrueSpeed         = 109 ,
        Avg2MinWindTrueSpeedMax      = 111 ,
        Avg2MinWindTrueSpeedMin      = 113 ,
        Avg2MinWindRelativeDir       = 115 ,
        Avg2MinWindRelativeDir_CW_Peak = 117 ,
        Avg2MinWindRelativeDir_CCW_Peak= 119 ,
        Avg2MinWindRelativeSpeed       = 121 ,
        Avg2MinWindRelativeSpeedMax    = 123 ,
        Avg2MinWindRelativeSpeedMin    = 125 ,

        SpeedDivisionStatus     =  127 /*From QReadSpeedDivision byte offset 0 */,  
        UpdateStatus            =  128 ,
        RightSpeedDivision      =  129 ,
        LeftSpeedDivision       =  130 ,

        RudderType              =  131 /*From QReadRudderDirection byte offset 0 */,

        RightRudderAngleDataStatus   = 132 /*From QReadRudderAngle   byte offset 0 */,  
        RightRudderAngleUpdateStatus = 133 ,
        LeftRudderAngleDataStatus    = 134 ,
        LeftRudderAngleUpdateStatus  = 135 ,
        /// <summary>
        /// The rudder angles take 2 chars each. RoundData at 142 is the last offset, so no
        /// following field bounds its width.
        /// </summary>
        RightRudderAngle             = 136 ,
        LeftRudderAngle              = 138 ,

        RoundDataStatus         = 140 /*From QReadRolling byte offset 0 */, 
        RoundUpdateStatus       = 141 ,
        RoundData               = 142 ,
    }
}
