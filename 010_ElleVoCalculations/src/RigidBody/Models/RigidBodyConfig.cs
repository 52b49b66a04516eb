/*
 * Holds the settings of a rigid-body calculation: an identity (Id, Name, Description), a bounded
 * body-state update interval, and eleven sub-configurations, one per calculated quantity. A config
 * is persisted by serializing the whole object to JSON and wrapping that text in an XML element,
 * and it is read back the same way in reverse. The copy constructor, Equals and GetHashCode each
 * walk the same set of fields, so a new field must be added to all three to keep copies complete
 * and equality consistent. EnsureValid is a separate step that callers invoke explicitly to
 * rewrite the sensor lists of nine sub-configurations.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using Newtonsoft.Json;

namespace ElleVo.Calculations.RigidBody.Models
{
  public class RigidBodyConfig : IEquatable<RigidBodyConfig>
  {
    /// <summary>
    /// Builds an element with the caller's name whose only child is a "Json" element, so every
    /// public property, including the sub-configurations, travels as a single string.
    /// </summary>
    internal static XElement ToXElement( RigidBodyConfig config, XName name )
    {
      var json = JsonConvert.SerializeObject( config );
      return new XElement( name, new XElement( ( XName )"Json", json ) );
    }

    /// <summary>
    /// A null element yields null rather than a default config, so callers must handle a missing
    /// node. Deserialization assigns through the public property setters, so a stored interval also
    /// passes through the setter's bounds on load.
    /// </summary>
    internal static RigidBodyConfig FromXElement( XElement element )
    {
      if ( element == null )
        return null;
      var json = ( string )element.Element( ( XName )"Json" );
      return JsonConvert.DeserializeObject<RigidBodyConfig>( json );
    }


    /// <summary>
    /// Bounds used by the BodyStateUpdateInterval setter: 100 ms at the low end and 60 s at the
    /// high end.
    /// </summary>
    internal static TimeSpan MinBodyStateUpdateInterval = TimeSpan.FromMilliseconds( 100 );
    internal static TimeSpan MaxBodyStateUpdateInterval = TimeSpan.FromSeconds( 60 );

    /// <summary>
    /// Starts at 1 s, which already lies inside the bounds.
    /// </summary>
    private TimeSpan _bodyStateUpdateInterval = TimeSpan.FromSeconds( 1 );

    public Geographic2DCalculationConfig Geographic2DCalculation { get; set; } = new Geographic2DCalculationConfig();
    public ElevationCalculationConfig ElevationCalculation { get; set; } = new ElevationCalculationConfig();
    public HeadingCalculationConfig HeadingCalculation { get; set; } = new HeadingCalculationConfig();
    public PitchRollCalculationConfig PitchRollCalculation { get; set; } = new PitchRollCalculationConfig();
    public HeaveCalculationConfig HeaveCalculation { get; set; } = new HeaveCalculationConfig();
    public LinearVelocityCalculationConfig LinearVelocityCalculation { get; set; } = new LinearVelocityCalculationConfig();
    public LinearAccelerationCalculationConfig LinearAccelerationCalculation { get; set; } = new LinearAccelerationCalculationConfig();
    public AngularVelocityCalculationConfig AngularVelocityCalculation { get; set; } = new AngularVelocityCalculationConfig();
    public AngularAccelerationCalculationConfig AngularAccelerationCalculation { get; set; } = new AngularAccelerationCalculationConfig();
    public TrackMadeGoodConfig TrackMadeGoodConfig { get; set; } = new TrackMadeGoodConfig();
    public AngularRateConfig AngularRateConfig { get; set; } = new AngularRateConfig();


    /// <summary>
    /// Each default instance gets a fresh Guid, so two separately created configs never compare
    /// equal even when all their other settings match.
    /// </summary>
    public RigidBodyConfig()
    {
      Id = Guid.NewGuid();
      Name = "Rigid Body Calc";
      Description = string.Empty;
    }

    /// <summary>
    /// Each sub-configuration is rebuilt through its own copy constructor, so the copy shares no
    /// sub-configuration object with the source. The source must not be null, because its members
    /// are read directly.
    /// </summary>
    public RigidBodyConfig( RigidBodyConfig other )
    {
      Id = other.Id;
      Name = other.Name;
      Description = other.Description;

      BodyStateUpdateInterval = other.BodyStateUpdateInterval;

      Geographic2DCalculation = new Geographic2DCalculationConfig( other.Geographic2DCalculation );
      ElevationCalculation = new ElevationCalculationConfig( other.ElevationCalculation );
      HeadingCalculation = new HeadingCalculationConfig( other.HeadingCalculation );
      PitchRollCalculation = new PitchRollCalculationConfig( other.PitchRollCalculation );
      HeaveCalculation = new HeaveCalculationConfig( other.HeaveCalculation );
      LinearVelocityCalculation = new LinearVelocityCalculationConfig( other.LinearVelocityCalculation );
      LinearAccelerationCalculation = new LinearAccelerationCalculationConfig( other.LinearAccelerationCalculation );
      AngularVelocityCalculation = new AngularVelocityCalculationConfig( other.AngularVelocityCalculation );
      AngularAccelerationCalculation = new AngularAccelerationCalculationConfig( other.AngularAccelerationCalculation );
      TrackMadeGoodConfig = new TrackMadeGoodConfig( other.TrackMadeGoodConfig );
      AngularRateConfig = new AngularRateConfig( other.AngularRateConfig );
    }

    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }

    /// <summary>
    /// Every assignment, including JSON loading and copying, goes through MathHelpers.Clamp with
    /// the 100 ms and 60 s bounds above.
    /// </summary>
    public TimeSpan BodyStateUpdateInterval
    {
      get => _bodyStateUpdateInterval;
      set => _bodyStateUpdateInterval = MathHelpers.Clamp( value, MinBodyStateUpdateInterval, MaxBodyStateUpdateInterval );
    }

    /// <summary>
    /// The two-argument Equals calls resolve to the static object.Equals, which treats two null
    /// sub-configurations as equal and otherwise defers to the sub-configuration's own Equals.
    /// </summary>
    public bool Equals( RigidBodyConfig other )
    {
      if ( other == null )
        return false;
      if ( ReferenceEquals( this, other ) )
        return true;
      return Id.Equals( other.Id )
             && Name == other.Name
             && Description == other.Description
             && BodyStateUpdateInterval == other.BodyStateUpdateInterval
             && Equals( Geographic2DCalculation, other.Geographic2DCalculation )
             && Equals( ElevationCalculation, other.ElevationCalculation )
             && Equals( HeadingCalculation, other.HeadingCalculation )
             && Equals( PitchRollCalculation, other.PitchRollCalculation )
             && Equals( HeaveCalculation, other.HeaveCalculation )
             && Equals( LinearVelocityCalculation, other.LinearVelocityCalculation )
             && Equals( LinearAccelerationCalculation, other.LinearAccelerationCalculation )
             && Equals( AngularVelocityCalculation, other.AngularVelocityCalculation )
             && Equals( AngularAccelerationCalculation, other.AngularAccelerationCalculation )
             && Equals( TrackMadeGoodConfig, other.TrackMadeGoodConfig )
             && Equals( AngularRateConfig, other.AngularRateConfig );
    }

    /// <summary>
    /// Requires the exact same runtime type, so an instance of a derived class never equals a plain
    /// RigidBodyConfig, even with identical fields.
    /// </summary>
    public override bool Equals( object obj )
    {
      if ( obj == null )
        return false;
      if ( ReferenceEquals( this, obj ) )
        return true;
      if ( obj.GetType() != GetType() )
        return false;
      return Equals( ( RigidBodyConfig )obj );
    }

    /// <summary>
    /// Folds in the same fields that Equals compares, multiplying by 397 and XOR-ing each one in,
    /// with null sub-configurations contributing 0. Unchecked lets the multiplication wrap on
    /// overflow instead of throwing. The fields are settable, so changing a config while it is a
    /// key in a hash-based collection changes its hash.
    /// </summary>
    [SuppressMessage( "ReSharper", "NonReadonlyMemberInGetHashCode" )]
    public override int GetHashCode()
    {
      unchecked
      {
        var hashCode = Id.GetHashCode();
        hashCode = ( hashCode * 397 ) ^ ( Name != null ? Name.GetHashCode() : 0 );
        hashCode = ( hashCode * 397 ) ^ ( Description != null ? Description.GetHashCode() : 0 );
        hashCode = ( hashCode * 397 ) ^ BodyStateUpdateInterval.GetHashCode();
        hashCode = ( hashCode * 397 ) ^ ( Geographic2DCalculation != null ? Geographic2DCalculation.GetHashCode() : 0 );
        hashCode = ( hashCode * 397 ) ^ ( ElevationCalculation != null ? ElevationCalculation.GetHashCode() : 0 );
        hashCode = ( hashCode * 397 ) ^ ( HeadingCalculation != null ? HeadingCalculation.GetHashCode() : 0 );
        hashCode = ( hashCode * 397 ) ^ ( PitchRollCalculation != null ? PitchRollCalculation.GetHashCode() : 0 );
        hashCode = ( hashCode * 397 ) ^ ( HeaveCalculation != null ? HeaveCalculation.GetHashCode() : 0 );
        hashCode = ( hashCode * 397 ) ^ ( LinearVelocityCalculation != null ? LinearVelocityCalculation.GetHashCode() : 0 );
        hashCode = ( hashCode * 397 ) ^ ( LinearAccelerationCalculation != null ? LinearAccelerationCalculation.GetHashCode() : 0 );
        hashCode = ( hashCode * 397 ) ^ ( AngularVelocityCalculation != null ? AngularVelocityCalculation.GetHashCode() : 0 );
        hashCode = ( hashCode * 397 ) ^ ( AngularAccelerationCalculation != null ? AngularAccelerationCalculation.GetHashCode() : 0 );
        hashCode = ( hashCode * 397 ) ^ ( TrackMadeGoodConfig != null ? TrackMadeGoodConfig.GetHashCode() : 0 );
        hashCode = ( hashCode * 397 ) ^ ( AngularRateConfig != null ? AngularRateConfig.GetHashCode() : 0 );
        return hashCode;
      }
    }

    /// <summary>
    /// Keeps one sensor per DataSourceId in nine sub-configurations. The position, velocity and
    /// acceleration lists also drop sensors whose DataSourceId is Guid.Empty. The elevation,
    /// heading, pitch/roll and heave lists keep empty-Id sensors, though at most one survives
    /// de-duplication. Each list is replaced by a new List, so references to the old list do not
    /// see the change. TrackMadeGoodConfig and AngularRateConfig are left untouched.
    /// </summary>
    public void EnsureValid()
    {
      Geographic2DCalculation.Sensors = Geographic2DCalculation.Sensors.Where( i => i.DataSourceId != Guid.Empty ).DistinctBy( i => i.DataSourceId ).ToList();
      ElevationCalculation.Sensors = ElevationCalculation.Sensors.DistinctBy( i => i.DataSourceId ).ToList();
      HeadingCalculation.Sensors = HeadingCalculation.Sensors.DistinctBy( i => i.DataSourceId ).ToList();
      PitchRollCalculation.Sensors = PitchRollCalculation.Sensors.DistinctBy( i => i.DataSourceId ).ToList();
      HeaveCalculation.Sensors = HeaveCalculation.Sensors.DistinctBy( i => i.DataSourceId ).ToList();
      LinearVelocityCalculation.Sensors = LinearVelocityCalculation.Sensors.Where( i => i.DataSourceId != Guid.Empty ).DistinctBy( i => i.DataSourceId ).ToList();
      LinearAccelerationCalculation.Sensors = LinearAccelerationCalculation.Sensors.Where( i => i.DataSourceId != Guid.Empty ).DistinctBy( i => i.DataSourceId ).ToList();
      AngularVelocityCalculation.Sensors = AngularVelocityCalculation.Sensors.Where( i => i.DataSourceId != Guid.Empty ).DistinctBy( i => i.DataSourceId ).ToList();
      AngularAccelerationCalculation.Sensors = AngularAccelerationCalculation.Sensors.Where( i => i.DataSourceId != Guid.Empty ).DistinctBy( i => i.DataSourceId ).ToList();
    }
  }
}
