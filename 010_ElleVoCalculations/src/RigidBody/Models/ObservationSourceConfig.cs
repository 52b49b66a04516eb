/*
 * Holds shared capacity and time limits for observation sources, and an abstract base for a
 * sensor's settings: data-source id, lever arm, rotation, latency, usage flag, buffer size and
 * maximum observation age. Buffer size and maximum age go through setters that pass them to
 * MathHelpers.Clamp with fixed bounds of 10 to 1000 and 2 seconds to 1 hour. Subclasses duplicate
 * a configuration through the protected copy constructor. Equality and hashing are both built from
 * the same seven values, so they agree.
 */
using System;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations;
using LeverArm = ElleVo.NavViewCore.Sensors.LeverArm;

namespace ElleVo.Calculations.RigidBody.Models;

/// <summary>
/// Shared limits for observation sources; Never holds -1 ms, the same value as
/// Timeout.InfiniteTimeSpan.
/// </summary>
internal static class ObservationSourceConstants
{
    public const int DefaultCapacity = 300;
    public static readonly TimeSpan MaxRecentTimeSpan = TimeSpan.FromSeconds(5);
    public static readonly TimeSpan MaxHistoricTimeSpan = TimeSpan.FromSeconds(15);
    public static readonly TimeSpan StaleTimeCheckInterval = TimeSpan.FromSeconds(1);
    public static readonly TimeSpan Never = TimeSpan.FromMilliseconds(-1);
    public static readonly TimeSpan DefaultMaxObservationAge = TimeSpan.FromSeconds(30);
}
/// <summary>
/// Defines the positioning and orientation of a sensor relative to the vehicle.
/// </summary>
/// <remarks>
/// This class encapsulates the spatial relationship between a sensor and the
/// vehicle body frame, including both the physical translation (lever arm) and
/// rotational alignment (rotation) required to properly transform sensor
/// measurements into the vehicle's coordinate system.
/// </remarks>
public abstract class SensorConfig : IEquatable<SensorConfig>
{
    public Guid DataSourceId { get; set; } = Guid.Empty;

    // Physical relationship parameters
    public LeverArm LeverArm { get; set; } = new LeverArm();
    public Rotation Rotation { get; set; } = new Rotation();

    // Time-based parameters
    public TimeSpan Latency{ get; set; } = TimeSpan.Zero;

    // Buffer management
    private const int MaxBufferSize = 1000;
    private const int MinBufferSize = 10;
    private static readonly TimeSpan MinimumAgeThreshold = TimeSpan.FromSeconds(2);
    private static readonly TimeSpan MaximumAgeThreshold = TimeSpan.FromHours(1);
    /// <summary>
    /// These defaults are written straight to the fields, skipping the setters' clamping, and both
    /// lie within the bounds.
    /// </summary>
    private int _bufferSize = 60;
    private TimeSpan _maxAge = TimeSpan.FromSeconds(30);
    
    // Control parameters
    public bool IsUsed { get; set; } = true;

    protected SensorConfig() { }
    
    /// <summary>
    /// Builds new LeverArm and Rotation objects from the source's instead of sharing them, and
    /// assigns MaxAge and BufferSize through their setters.
    /// </summary>
    protected SensorConfig(SensorConfig other)
    {
        DataSourceId = other.DataSourceId;
        LeverArm = new LeverArm(other.LeverArm);
        Rotation = new Rotation(other.Rotation);
        Latency = other.Latency;
        IsUsed = other.IsUsed;
        MaxAge = other.MaxAge;
        BufferSize = other.BufferSize;
    }

    public int BufferSize
    {
        get
        {
            return _bufferSize;
        }
        set
        {
            _bufferSize = MathHelpers.Clamp(value, MinBufferSize, MaxBufferSize);
        }
    }
    
    public TimeSpan MaxAge
    {
        get
        {
            return _maxAge;
        }
        set
        {
            _maxAge = MathHelpers.Clamp(value, MinimumAgeThreshold, MaximumAgeThreshold);
        }
    }

    /// <summary>
    /// Compares all seven values; unlike Equals(object), it does not require the same runtime type,
    /// so two different subclasses with equal values compare equal here.
    /// </summary>
    public virtual bool Equals(SensorConfig? other)
    {
        // SensorConfig defines no == operator, so this is a reference null check.
        if (other == null)
            return false;
        if (ReferenceEquals(this, other))
            return true;
        return DataSourceId.Equals(other.DataSourceId)
            && object.Equals(LeverArm, other.LeverArm)
            && object.Equals(Rotation, other.Rotation)
            && Latency.Equals(other.Latency)
            && IsUsed == other.IsUsed
            && MaxAge.Equals(other.MaxAge)
            && BufferSize == other.BufferSize;
    }

    public override bool Equals(object? obj)
    {
        if (obj == null)
            return false;
        if (ReferenceEquals(this, obj))
            return true;
        if (obj.GetType() != GetType())
            return false;
        return Equals((SensorConfig)obj);
    }

    /// <summary>
    /// Mixes in the same seven values Equals uses, multiplying by 397 and XOR-ing each one;
    /// unchecked keeps the multiplication wrapping on overflow even in a checked build.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = DataSourceId.GetHashCode();
            // LeverArm and Rotation have public setters and may be null, which hashes as 0.
            hashCode = (hashCode * 397) ^ (LeverArm != null ? LeverArm.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (Rotation != null ? Rotation.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ Latency.GetHashCode();
            hashCode = (hashCode * 397) ^ IsUsed.GetHashCode();
            hashCode = (hashCode * 397) ^ MaxAge.GetHashCode();
            hashCode = (hashCode * 397) ^ BufferSize.GetHashCode();
            return hashCode;
        }
    }
}
