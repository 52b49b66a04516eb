/*
 * Handles the general status and fault-detection group. Group10DecodeStrategy recognises the group
 * by its identifier, and its Decode builds a Group10 from the packet. Group10 copies every status
 * word out of the payload once, in its constructor. Each status property is an enum cast straight
 * from a fixed-offset little-endian integer. The name and description constants label each status
 * block, and GetNumberOfBadIMUFrames derives a count from the level 1 IMU failure word.
 */
using System;
using System.Buffers.Binary;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using Microsoft.Extensions.Logging;

namespace ElleVo.IO.PosMv.Models;


internal class Group10DecodeStrategy : DataSentenceStrategy
{
    public const ushort GroupCode = 10;

    private readonly IHaveConfig _parent;
    /// <summary>
    /// Registers under the parent's Id, uses the same string as both name and display name, and
    /// declares TimeDataSentence as its sentence type.
    /// </summary>
    public Group10DecodeStrategy(IHaveConfig parent, ILogger logger) : base(parent.Id, "10-General-Status-And-FDIR", "10-General-Status-And-FDIR", typeof(TimeDataSentence))
    {
        _parent = parent;
    }

    /// <summary>
    /// Serialises to an empty element, and FromXElement reads nothing, so this strategy keeps no
    /// settings of its own in XML.
    /// </summary>
    public override XElement ToXElement(XName name)
    {
        return new XElement(name);
    }

    public override void FromXElement(XElement xElement)
    {
    }

    /// <summary>
    /// Reads the group identifier from bytes 4 and 5 of the raw frame, little-endian, before any
    /// Packet is built; data shorter than 6 bytes throws.
    /// </summary>
    public bool ThisIsMe(ReadOnlySpan<byte> data) => BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(4)) == GroupCode;

    public bool Decode(TimeSpan systemTime, Packet packet)
    {
        // A packet from any other group is declined with false before any payload field is read.
        if (packet.GroupID != GroupCode)
            return false;
        var systemFromPackedTime = TimeController.SystemFromUtc(packet.MessageUtcTime);
        // With UseMessageTime set, the packet's UTC stamp converted to the system clock is chosen;
        // otherwise the caller's arrival time is used.
        var TimeToUse = _parent.Config.UseMessageTime ? systemFromPackedTime : systemTime;

        var posMvGroup10 = new Group10(packet);

        return true;
    }
}

public class Group10
{
    internal static readonly int GroupId = 10;

    /// <summary>
    /// Counts the set bits of the IMU failure word by clearing the lowest set bit on each pass, so
    /// the loop runs once per set bit. For 0b1011, the word becomes 1010, then 1000, then 0, giving
    /// 3. A word of 0 returns 0 at once.
    /// </summary>
    public int GetNumberOfBadIMUFrames()
    {
        var imuFailuresByte = (ushort)FDIRLevel1IMUFailures;
        int numOfBadFrames = 0;
        while (imuFailuresByte != 0)
        {
            imuFailuresByte &= (ushort)(imuFailuresByte - 1);
            numOfBadFrames++;
        }
        return numOfBadFrames;
    }

    public Group10(Packet packet)
    {
        // Fields are read in payload order: four 32-bit words at 0, 4, 8 and 12, five 16-bit words
        // at 16 to 24, then two 32-bit words at 26 and 30. The payload therefore needs at least 34
        // bytes, or the constructor throws.
        var payload = packet.Payload;
        MessageUtcTime = packet.MessageUtcTime;
        GeneralStatusA = (GeneralStatusA)BinaryPrimitives.ReadUInt32LittleEndian(payload.Slice(0));
        GeneralStatusB = (GeneralStatusB)BinaryPrimitives.ReadUInt32LittleEndian(payload.Slice(4));
        GeneralStatusC = (GeneralStatusC)BinaryPrimitives.ReadUInt32LittleEndian(payload.Slice(8));
        FDIRLevel1Status = (FDIRLevel1Status)BinaryPrimitives.ReadUInt32LittleEndian(payload.Slice(12));
        FDIRLevel1IMUFailures = (FDIRLevel1IMUFailures)BinaryPrimitives.ReadUInt16LittleEndian(payload.Slice(16));
        FDIRLevel2Status = (FDIRLevel2Status)BinaryPrimitives.ReadUInt16LittleEndian(payload.Slice(18));
        FDIRLevel3Status = (FDIRLevel3Status)BinaryPrimitives.ReadUInt16LittleEndian(payload.Slice(20));
        FDIRLevel4Status = (FDIRLevel4Status)BinaryPrimitives.ReadUInt16LittleEndian(payload.Slice(22));
        FDIRLevel5Status = (FDIRLevel5Status)BinaryPrimitives.ReadUInt16LittleEndian(payload.Slice(24));
        // BinaryPrimitives reads from unaligned spans, so the offset of 26, which is not a
        // multiple of 4, needs no padding.
        ExtendedStatus = (ExtendedStatus)BinaryPrimitives.ReadUInt32LittleEndian(payload.Slice(26));
        ExtendedStatus2 = (ExtendedStatus2)BinaryPrimitives.ReadUInt32LittleEndian(payload.Slice(30));

    }


    /// <summary>
    /// Copied from the packet at construction, so a Group10 keeps its values after the Packet is
    /// gone.
    /// </summary>
    public DateTime MessageUtcTime { get; }
    public GeneralStatusA GeneralStatusA { get; }
    public GeneralStatusB GeneralStatusB { get; }
    public GeneralStatusC GeneralStatusC { get; }
    public FDIRLevel1Status FDIRLevel1Status { get; }
    public FDIRLevel1IMUFailures FDIRLevel1IMUFailures { get; }
    public FDIRLevel2Status FDIRLevel2Status { get; }
    public FDIRLevel3Status FDIRLevel3Status { get; }
    public FDIRLevel4Status FDIRLevel4Status { get; }
    public FDIRLevel5Status FDIRLevel5Status { get; }
    public ExtendedStatus ExtendedStatus { get; }
    public ExtendedStatus2 ExtendedStatus2 { get; }



    #region General Status A

    internal const string GeneralStatusAName = "General Status A";

    internal const string GeneralStatusADescription =
        "General Status A contains bit-encoded status information from the following processes: integrated navigation, data logging and generic hardware.";


    #endregion

    #region General Status B

    internal const string GeneralStatusBName = "General Status B";

    internal const string GeneralStatusBDescription =
        "General Status B contains bit-encoded status information from the following processes: primary GPS data input, secondary GPS data input, auxiliary GPS data input, GAMS.";

    #endregion

    #region General Status C

    internal const string GeneralStatusCName = "General Status C";

    internal const string GeneralStatusCDescription =
        "General Status C contains bit-encoded information from the following processes: integrated navigation, gimbal data input, DMI data input, base GPS messages (RTCM, CMR, RTCA) input.";

    #endregion

    #region FDIR Level 1 Status/IMU Failures

    /// <summary>
    /// FDIR Level 1 covers both FDIRLevel1Status and the separate IMU failures word read at offset
    /// 16.
    /// </summary>
    internal const string FdirLevel1StatusName = "FDIR Level 1";

    internal const string FdirLevel1StatusDescription =
        "Similar to a built-in test, reports problems in communications between the sensors and the PCS.";

    #endregion

    #region FDIR Level 2 Status

    internal const string FdirLevel2StatusName = "FDIR Level 2";

    internal const string FdirLevel2StatusDescription =
        "The direct reasonableness test, compares the sensor data against reasonable magnitude limits for the POS-instrumented Vessel.";

    #endregion

    #region FDIR Level 4 Status

    internal const string FdirLevel4StatusName = "FDIR Level 4";

    internal const string FdirLevel4StatusDescription =
        "The residual test, monitors the measurement residuals from the Kalman filter and ejects measurements that fall outside a specified 95% confidence level. Consistent measurement rejection indicates a potential IMU or aiding sensor failure.";

    #endregion

    #region  FDIR Level 5 Status

    internal const string FdirLevel5StatusName = "FDIR Level 5";

    internal const string FdirLevel5StatusDescription =
        "The indirect reasonableness test, monitors Kalman filter estimates of inertial sensor errors and installation errors. Soft sensor failures appear as slow increases in these errors. If a threshold is exceeded, a sensor failure is flagged.";

    #endregion

    #region  Extended Status 

    internal const string ExtendedStatusName = "Extended Status";

    internal const string ExtendedStatusDescription =
        "Contains bit-encoded status information from the following processes: primary and aux.GNSS data input (MarineSTAR modes).";

    #endregion

    #region  Extended Status 2 

    internal const string ExtendedStatus2Name = "Extended Status 2";

    internal const string ExtendedStatus2Description =
        "Contains further bit-encoded status information.";

    #endregion

}
