/*
 * Holds an editable set of settings for one target with a fixed Guid: a code plus three
 * measurements (horizontal angle, vertical angle, slope distance). Each measurement comes either
 * from another object's Guid or from a fixed value. A config can start from defaults or be copied
 * from a DynamicTarget. It can later be compared back against a DynamicTarget, member by member,
 * to tell whether it still matches.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.Simulation.Models
{
	public class DynamicTargetConfig : BindableObject,
	                                   IEquatable<DynamicTargetConfig>,
	                                   IEquatable<DynamicTarget>
	{
		/// <summary>
		/// New configs start with fixed values rather than source ids: empty code, horizontal 0°,
		/// vertical 90° and slope distance 10 m.
		/// </summary>
		public DynamicTargetConfig(Guid id)
		{
			Id = id;
			Code = string.Empty;
			HorizontalAngleSourceValue = Angle.FromDegrees(0);
			VerticalAngleSourceValue = Angle.FromDegrees(90);
			SlopeDistanceSourceValue = Length.FromMetres(10);
		}

		/// <summary>
		/// Copies all eight members as they are, so right after construction Equals(other) holds
		/// for the same DynamicTarget.
		/// </summary>
		public DynamicTargetConfig(DynamicTarget other)
		{
			Id = other.Id;
			Code = other.Code;

			HorizontalAngleSourceId = other.HorizontalAngleSourceId;
			HorizontalAngleSourceValue = other.HorizontalAngleSourceValue;

			VerticalAngleSourceId = other.VerticalAngleSourceId;
			VerticalAngleSourceValue = other.VerticalAngleSourceValue;

			SlopeDistanceSourceId = other.SlopeDistanceSourceId;
			SlopeDistanceSourceValue = other.SlopeDistanceSourceValue;
		}

		public Guid Id { get; }

		public string Code { get; set; }

		public Guid? HorizontalAngleSourceId { get; private set; }

		public Angle? HorizontalAngleSourceValue { get; private set; }

		public Guid? VerticalAngleSourceId { get; private set; }

		public Angle? VerticalAngleSourceValue { get; private set; }

		public Guid? SlopeDistanceSourceId { get; private set; }

		public Length? SlopeDistanceSourceValue { get; private set; }

		/// <summary>
		/// In each Set pair, the chosen id or value is stored and the other member is cleared to
		/// null, so after any Set call exactly one of that pair is non-null.
		/// </summary>
		public void SetHorizontalAngleSource(Guid id)
		{
			HorizontalAngleSourceId = id;
			HorizontalAngleSourceValue = null;
		}

		public void SetHorizontalAngleSource(Angle value)
		{
			HorizontalAngleSourceValue = value;
			HorizontalAngleSourceId = null;
		}

		public void SetVerticalAngleSource(Guid id)
		{
			VerticalAngleSourceId = id;
			VerticalAngleSourceValue = null;
		}

		public void SetVerticalAngleSource(Angle value)
		{
			VerticalAngleSourceValue = value;
			VerticalAngleSourceId = null;
		}

		public void SetSlopeDistanceSource(Guid id)
		{
			SlopeDistanceSourceId = id;
			SlopeDistanceSourceValue = null;
		}

		public void SetSlopeDistanceSource(Length value)
		{
			SlopeDistanceSourceValue = value;
			SlopeDistanceSourceId = null;
		}

		/// <summary>
		/// Every member takes part, not only Id, so two configs with the same Id but different
		/// sources are unequal although they share a hash code.
		/// </summary>
		public bool Equals(DynamicTargetConfig other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			return Id.Equals(other.Id)
			    && string.Equals(Code, other.Code)
			    && HorizontalAngleSourceId.Equals(other.HorizontalAngleSourceId)
			    && HorizontalAngleSourceValue.Equals(other.HorizontalAngleSourceValue)
			    && VerticalAngleSourceId.Equals(other.VerticalAngleSourceId)
			    && VerticalAngleSourceValue.Equals(other.VerticalAngleSourceValue)
			    && SlopeDistanceSourceId.Equals(other.SlopeDistanceSourceId)
			    && SlopeDistanceSourceValue.Equals(other.SlopeDistanceSourceValue);
		}

		/// <summary>
		/// Uses the same member-by-member test as the typed overload, so a config can be checked
		/// directly against the target it was built from.
		/// </summary>
		public bool Equals(DynamicTarget other)
		{
			return Id.Equals(other.Id)
			    && string.Equals(Code, other.Code)
			    && HorizontalAngleSourceId.Equals(other.HorizontalAngleSourceId)
			    && HorizontalAngleSourceValue.Equals(other.HorizontalAngleSourceValue)
			    && VerticalAngleSourceId.Equals(other.VerticalAngleSourceId)
			    && VerticalAngleSourceValue.Equals(other.VerticalAngleSourceValue)
			    && SlopeDistanceSourceId.Equals(other.SlopeDistanceSourceId)
			    && SlopeDistanceSourceValue.Equals(other.SlopeDistanceSourceValue);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// The exact-type check makes a DynamicTarget or a subclass instance passed as object
			// compare false; only the typed overloads match across types.
			if (obj.GetType() != GetType()) return false;
			return Equals((DynamicTargetConfig)obj);
		}

		/// <summary>
		/// Only Id is hashed, and equal configs always share Id, so this agrees with Equals; Id is
		/// get-only, so the hash stays stable while Code or sources are edited.
		/// </summary>
		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}
	}
}
