/*
 * Declares the status and classification enums used by the USBL sentence parsers, along with the
 * abstract base they derive from. The base holds the parsed UsblData, the sentence's own time of
 * day and an Id string. Equality between sentences depends only on runtime type and Id.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Usbl.DataSentences
{
    public enum MeasurementSystem
    {
        Invalid = 0,
        SSBL = 2,
    }
    public enum OperationalStatus
    {
        Invalid = 0,
        Effectively = 1,
    }

    public enum Status
    {
        Invalid = 0,
        Effective = 1,
        NonDetection = 2
    }

    public enum TargetType
    {
        Invalid = 0,
        ROV = 2,
        Transponder1 = 7,
        Transponder2 = 8,
        Transponder3 = 9
    }
    public enum SsbStatus
    {
        Ok = 0,
        NotOk = 1
    }
    public enum SsbSwFilter
    {
        Measured = 0,
        Filtered = 1,
        Predicted = 2,
    }
    public enum SsbAdditionalInfo
    {
        None = 0,
        Compass = 1,
        Heading = 2,
        Inclinometer = 3,
        Depth = 4,
        Time = 5,
        Velocity = 6
    }

    public enum LbpStatus
    {
        Ok = 0,
        Res = 1,
        Nvc = 2,
        Bac = 3,
        Noc = 4,
        Fer = 5,
        Cer = 6,
        Ngi = 7,
        Other = 8,
    }
    public enum HrtStatus
    {
        Ok = 0,
        NotOk = 1,
    }

    public interface IHaveExpectedAccuracy
    {
        Length ExpectedAccuracy { get; }
    }
    public abstract class UsblDataSentence : DataSentence
    {
        public UsblDataSentence(TimeSpan systemTime) : base(systemTime)
        {
            // Null until a derived constructor assigns a model; the PSIMSSB and PSONUSBL
            // constructors allocate one before any check.
            UsblData = null;
        }
        public Models.UsblData UsblData { get; protected set; }
        public TimeSpan MessageTime { get; protected set; }
        public string Id { get; protected set; }

        public override bool Equals(DataSentence other)
        {
            // For example, two Cartesian PSIMSSB sentences with Id 01 are equal whatever their
            // positions, while a Cartesian one and a Polar one with Id 01 are not.
            return this.GetType().Equals(other.GetType()) && (other as UsblDataSentence).Id == Id;
        }
    }
}
