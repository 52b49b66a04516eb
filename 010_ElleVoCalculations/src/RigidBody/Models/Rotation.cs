/*
 * Describes a sensor-to-body mounting rotation as three axis angles, a rotation sequence and
 * per-axis sigmas capped at 2.5 degrees. The angles and the sequence feed two derived forms: a
 * MathNet matrix and a System.Numerics quaternion. Each form is built on first read and cached in
 * a Lazy. Every setter of X, Y, Z or RotationSequence clears both caches, so the next read
 * rebuilds them from the current values. Sigmas affect only display, equality and hashing, never
 * the derived forms.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.MathEx;
using MathNet.Numerics.LinearAlgebra;

namespace ElleVo.Calculations.RigidBody.Models
{
  public class Rotation : IEquatable<Rotation>
  {
    private static readonly Angle MaximumSigma = Angle.FromDegrees( 2.5 );

    private Lazy<Matrix<double>> _lazySensorToBodyRotation;
    private Lazy<Quaternion> _lazySensorToBodyQuaternion;

    private Angle _x;
    private Angle _y;
    private Angle _z;

    private Angle _xSigma;
    private Angle _ySigma;
    private Angle _zSigma;

    private RotationSequence _rotationSequence;

    /// <summary>
    /// Builds one factor per axis by passing the inverted angle to MathEx R1, R2 or R3, then
    /// multiplies the factors in the order the sequence names, leftmost letter first. A sequence
    /// value not listed in the switch throws ArgumentOutOfRangeException.
    /// </summary>
    public static Matrix<double> BuildMatrix( Rotation rotation )
    {
      var rX = MathEx.Rotation.R1( rotation.X.Inverse() );
      var rY = MathEx.Rotation.R2( rotation.Y.Inverse() );
      var rZ = MathEx.Rotation.R3( rotation.Z.Inverse() );

      switch ( rotation.RotationSequence )
      {
        case RotationSequence.ZYX://Like YRP
          return rZ * rY * rX;
        case RotationSequence.ZXY://Like YPR
          return rZ * rX * rY;
        case RotationSequence.YXZ:
          return rY * rX * rZ;
        case RotationSequence.XYZ:
          return rX * rY * rZ;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Uses the angles as given, not inverted, and casts them to float, so the quaternion carries
    /// single precision. Quaternion.Concatenate(a, b) represents a followed by b, so for ZYX the
    /// result applies Z, then Y, then X.
    /// </summary>
    private static Quaternion BuildQuaternion( Rotation rotation )
    {
      var qX = Quaternion.CreateFromAxisAngle( Vector3.UnitX, ( float )rotation.X.Radians );
      var qY = Quaternion.CreateFromAxisAngle( Vector3.UnitY, ( float )rotation.Y.Radians );
      var qZ = Quaternion.CreateFromAxisAngle( Vector3.UnitZ, ( float )rotation.Z.Radians );

      switch ( rotation.RotationSequence )
      {
        case RotationSequence.ZYX:
          return Quaternion.Concatenate( qZ, Quaternion.Concatenate( qY, qX ) );
        case RotationSequence.ZXY:
          return Quaternion.Concatenate( qZ, Quaternion.Concatenate( qX, qY ) );
        case RotationSequence.YXZ:
          return Quaternion.Concatenate( qY, Quaternion.Concatenate( qX, qZ ) );
        case RotationSequence.XYZ:
          return Quaternion.Concatenate( qX, Quaternion.Concatenate( qY, qZ ) );
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Pairs each sequence with a label and a short description for selection lists. The sequence
    /// is regenerated on every read and lists ZXY first, not the ZYX default.
    /// </summary>
    public static IEnumerable<Tuple<RotationSequence,string,string>> RotationSequenceOptions
    {
      get
      {
        yield return Tuple.Create( RotationSequence.ZXY, "ZXY (YPR)", "Roll first, yaw last" );
        yield return Tuple.Create( RotationSequence.ZYX, "ZYX (YRP)", "Pitch first, yaw last" );
        yield return Tuple.Create( RotationSequence.YXZ, "YXZ (RPY)", "Yaw first, roll last" );
        yield return Tuple.Create( RotationSequence.XYZ, "XYZ (PRY)", "Yaw first, pitch last" );
      }
    }

    /// <summary>
    /// Starts with zero angles, empty sigmas and ZYX. Assigning through the setters leaves both
    /// caches null until the first read.
    /// </summary>
    public Rotation()
    {
      X = Angle.Zero;
      Y = Angle.Zero;
      Z = Angle.Zero;
      XSigma = Angle.Empty;
      YSigma = Angle.Empty;
      ZSigma = Angle.Empty;
      RotationSequence = RotationSequence.ZYX;
    }

    /// <summary>
    /// Copies values only, so the copy builds its own matrix and quaternion on demand. The source
    /// must not be null.
    /// </summary>
    public Rotation( Rotation other )
    {
      X = other.X;
      Y = other.Y;
      Z = other.Z;
      XSigma = other.XSigma;
      YSigma = other.YSigma;
      ZSigma = other.ZSigma;
      RotationSequence = other.RotationSequence;
    }

    public Angle X
    {
      get => _x;
      set
      {
        _x = value;
        _lazySensorToBodyRotation = null;
        _lazySensorToBodyQuaternion = null;
      }
    }

    public Angle Y
    {
      get => _y;
      set
      {
        _y = value;
        _lazySensorToBodyRotation = null;
        _lazySensorToBodyQuaternion = null;
      }
    }

    public Angle Z
    {
      get => _z;
      set
      {
        _z = value;
        _lazySensorToBodyRotation = null;
        _lazySensorToBodyQuaternion = null;
      }
    }

    /// <summary>
    /// The sigma setters store their value through MathHelpers.Clamp between Angle.Empty and
    /// MaximumSigma. They leave the caches alone because sigmas play no part in either derived
    /// form.
    /// </summary>
    public Angle XSigma
    {
      get => _xSigma;
      set => _xSigma = MathHelpers.Clamp( value, Angle.Empty, MaximumSigma );
    }

    public Angle YSigma
    {
      get => _ySigma;
      set => _ySigma = MathHelpers.Clamp( value, Angle.Empty, MaximumSigma );
    }

    public Angle ZSigma
    {
      get => _zSigma;
      set => _zSigma = MathHelpers.Clamp( value, Angle.Empty, MaximumSigma );
    }

    /// <summary>
    /// True only when all three angles are empty; the default constructor sets them to Angle.Zero,
    /// not Angle.Empty.
    /// </summary>
    public bool IsEmpty
    {
      get => X.IsEmpty && Y.IsEmpty && Z.IsEmpty;
    }

    /// <summary>
    /// Uses the ± form if any sigma is set, and then prints all three sigmas, including empty ones.
    /// </summary>
    public string DisplayString
    {
      get
      {
        if ( XSigma.IsEmpty && YSigma.IsEmpty && ZSigma.IsEmpty )
          return $"X:{X.ToDisplayAngleString()} Y:{Y.ToDisplayAngleString()} Z:{Z.ToDisplayAngleString()}";

        return $"X:{X.ToDisplayAngleValueString()}±{XSigma.ToDisplayAngleString()} Y:{Y.ToDisplayAngleValueString()}±{YSigma.ToDisplayAngleString()} Z:{Z.ToDisplayAngleValueString()}±{ZSigma.ToDisplayAngleString()}";
      }
    }

    public RotationSequence RotationSequence
    {
      get => _rotationSequence;
      set
      {
        _rotationSequence = value;
        _lazySensorToBodyRotation = null;
        _lazySensorToBodyQuaternion = null;
      }
    }

    private Matrix<double> BuildSensorToBodyRotation()
    {
      return BuildMatrix( this );
    }

    /// <summary>
    /// Creates a new Lazy when a setter has cleared the cache; the matrix itself is computed only
    /// when Value is first read.
    /// </summary>
    public Matrix<double> SensorToBodyRotation
    {
      get
      {
        if ( _lazySensorToBodyRotation == null )
          _lazySensorToBodyRotation = new Lazy<Matrix<double>>( BuildSensorToBodyRotation );

        return _lazySensorToBodyRotation.Value;
      }
    }

    private Quaternion BuildSensorToBodyQuaternion()
    {
      return BuildQuaternion( this );
    }

    /// <summary>
    /// Follows the same pattern as SensorToBodyRotation, with its own cache that the same setters
    /// clear.
    /// </summary>
    public Quaternion SensorToBodyQuaternion
    {
      get
      {
        if ( _lazySensorToBodyQuaternion == null )
          _lazySensorToBodyQuaternion = new Lazy<Quaternion>( BuildSensorToBodyQuaternion );

        return _lazySensorToBodyQuaternion.Value;
      }
    }

    /// <summary>
    /// Compares sigmas, angles and sequence but not the cached forms, since those are derived from
    /// the angles and sequence.
    /// </summary>
    public bool Equals( Rotation other )
    {
      if ( other == null )
        return false;
      if ( ReferenceEquals( this, other ) )
        return true;

      return _xSigma.Equals( other._xSigma )
             && _ySigma.Equals( other._ySigma )
             && _zSigma.Equals( other._zSigma )
             && X.Equals( other.X )
             && Y.Equals( other.Y )
             && Z.Equals( other.Z )
             && RotationSequence == other.RotationSequence;
    }

    public override bool Equals( object obj )
    {
      if ( obj == null )
        return false;
      if ( ReferenceEquals( this, obj ) )
        return true;
      if ( obj.GetType() != GetType() )
        return false;
      return Equals( ( Rotation )obj );
    }

    /// <summary>
    /// Uses the same 397 multiply-and-XOR scheme over the fields Equals compares, with the sequence
    /// folded in as its integer value.
    /// </summary>
    [SuppressMessage( "ReSharper", "NonReadonlyMemberInGetHashCode" )]
    public override int GetHashCode()
    {
      unchecked
      {
        var hashCode = _xSigma.GetHashCode();
        hashCode = ( hashCode * 397 ) ^ _ySigma.GetHashCode();
        hashCode = ( hashCode * 397 ) ^ _zSigma.GetHashCode();
        hashCode = ( hashCode * 397 ) ^ X.GetHashCode();
        hashCode = ( hashCode * 397 ) ^ Y.GetHashCode();
        hashCode = ( hashCode * 397 ) ^ Z.GetHashCode();
        hashCode = ( hashCode * 397 ) ^ ( int )RotationSequence;
        return hashCode;
      }
    }
  }
}
