/*
 * Holds the settings for a trigger driven by route distance: which data sources and guidance
 * calculation it reads, the distance interval, and the run-in and run-out counts. The interval and
 * count setters pass each value through Clamp with fixed bounds, and the constructors assign
 * through those setters so the bounds apply there too. The copy constructor duplicates every
 * setting. Equality and the hash code are both computed over the same eleven stored values, so
 * equal instances hash alike.
 */
using System;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;

namespace ElleVo.Calculations.Trigger;

internal class RouteDistanceTriggerConfig : IEquatable<RouteDistanceTriggerConfig>
{
    #region Private & Constant Fields

    /// <summary>
    /// Backing fields let the setters bound their input, while Equals and GetHashCode read the
    /// stored values directly.
    /// </summary>
    private Length _interval;
    private int _runInCount;
    private int _runOutCount;

    #endregion

    #region Public & Internal Properties

    /// <summary>
    /// Bounds given to Clamp: the interval from 0.1 m to 1000 km, and the run-in and run-out counts
    /// from 0 to 100.
    /// </summary>
    private static Length MinimumInterval => Length.FromMetres(0.1);
    private static Length MaxInterval => Length.FromKilometres(1000);
    private static int MinRunInOut => 0;
    private static int MaxRunInOut => 100;
    public bool IsEnabled { get; set; } = true;
    public RouteDistanceTriggerConfig()
    {
        // Only the interval gets a non-default starting value; the run-in and run-out counts start
        // at 0.
        Interval = Length.FromMetres(10);
    }

    /// <summary>
    /// Assigns through the property setters, so the interval and counts are run through Clamp again
    /// on the copy.
    /// </summary>
    public RouteDistanceTriggerConfig(RouteDistanceTriggerConfig other)
    {
        Id = other.Id;
        Name = other.Name;
        IsEnabled = other.IsEnabled;
        Geographic2DDataSourceId = other.Geographic2DDataSourceId;
        LinearAccelerationDataSourceId = other.LinearAccelerationDataSourceId;
        LinearVelocityDataSourceId = other.LinearVelocityDataSourceId;
        GuidanceCalculationId = other.GuidanceCalculationId;
        RouteDistanceType = other.RouteDistanceType;
        Interval = other.Interval;
        RunInCount = other.RunInCount;
        RunOutCount = other.RunOutCount;
    }

    public Guid Id { get; set; }
    public string Name { get; set; }
    public Guid Geographic2DDataSourceId { get; set; }
    public Guid LinearVelocityDataSourceId { get; set; }
    public Guid LinearAccelerationDataSourceId { get; set; }
    public Guid GuidanceCalculationId { get; set; }
    public RouteDistanceType RouteDistanceType { get; set; }
    public Length Interval
    {
        get => _interval;
        set => _interval = value.Clamp(MinimumInterval,MaxInterval);
    }

    public int RunInCount
    {
        get => _runInCount;
        set => _runInCount = value.Clamp(MinRunInOut,MaxRunInOut);
    }

    public int RunOutCount
    {
        get => _runOutCount;
        set => _runOutCount = value.Clamp(MinRunInOut, MaxRunInOut);
    }

    #endregion

    #region Override Members

    public bool Equals(RouteDistanceTriggerConfig other)
    {
        if (other is null) return false;
        if (ReferenceEquals(this, other)) return true;
        // Name uses string ==, which is ordinal and treats two nulls as equal.
        return _interval.Equals(other._interval) && _runInCount == other._runInCount && _runOutCount == other._runOutCount && Id.Equals(other.Id) && Name == other.Name && IsEnabled == other.IsEnabled && Geographic2DDataSourceId.Equals(other.Geographic2DDataSourceId) && LinearVelocityDataSourceId.Equals(other.LinearVelocityDataSourceId) && LinearAccelerationDataSourceId.Equals(other.LinearAccelerationDataSourceId) && GuidanceCalculationId.Equals(other.GuidanceCalculationId) && RouteDistanceType == other.RouteDistanceType;
    }

    public override bool Equals(object obj)
    {
        if (obj is null) return false;
        if (ReferenceEquals(this, obj)) return true;
        // The exact type check means an instance of a subclass never equals a base instance, even
        // when all values match.
        if (obj.GetType() != this.GetType()) return false;
        return Equals((RouteDistanceTriggerConfig)obj);
    }

    public override int GetHashCode()
    {
        // Unchecked lets the multiply-by-397 steps wrap on overflow instead of throwing in a
        // checked build; a null Name adds 0.
        unchecked
        {
            var hashCode = _interval.GetHashCode();
            hashCode = (hashCode * 397) ^ _runInCount;
            hashCode = (hashCode * 397) ^ _runOutCount;
            hashCode = (hashCode * 397) ^ Id.GetHashCode();
            hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ IsEnabled.GetHashCode();
            hashCode = (hashCode * 397) ^ Geographic2DDataSourceId.GetHashCode();
            hashCode = (hashCode * 397) ^ LinearVelocityDataSourceId.GetHashCode();
            hashCode = (hashCode * 397) ^ LinearAccelerationDataSourceId.GetHashCode();
            hashCode = (hashCode * 397) ^ GuidanceCalculationId.GetHashCode();
            hashCode = (hashCode * 397) ^ (int)RouteDistanceType;
            return hashCode;
        }
    }

    #endregion
}
