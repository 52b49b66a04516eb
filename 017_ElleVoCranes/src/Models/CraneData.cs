/*
 * Plain mutable carriers for one sample of crane, boom, sheave and hook measurements. Every
 * measurement starts as its Invalid value rather than zero, so consumers test IsValid to tell an
 * unset field from a real reading. The hook lists start empty and a sheave's hook starts null.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using System;
using System.Collections.Generic;

namespace ElleVo.Cranes.Models
{
    public class CraneHookData
    {
        /// <summary>
        /// With Payout left invalid, CraneHook.UpdatePosition ignores the whole sample, so a
        /// producer must set Payout, Geographic2D and Elevation for a hook to move.
        /// </summary>
        public CraneHookData()
        {
            Geographic2D = Geographic2D.Invalid;
            Elevation = Length.Invalid;
            Radius = Length.Invalid;
            Payout = Length.Invalid;
            Tension = Force.Invalid;
        }

        public Guid HookId { get; set; }

        public Geographic2D Geographic2D { get; set; }

        public Length Elevation { get; set; }

        public Length Radius { get; set; }

        public Length Payout { get; set; }

        public Force Tension { get; set; }
    }

    public class CraneSheaveData
    {
        public CraneSheaveData()
        {
            // Null means the sheave carries no hook, so readers must check before use.
            CraneHookData = null;
            Geographic2D = Geographic2D.Invalid;
            Elevation = Length.Invalid;
            Radius = Length.Invalid;
            CrpOffset = Engineering3D.Invalid;

        }

        public Geographic2D Geographic2D { get; set; }

        public Length Elevation { get; set; }

        public Length Radius { get; set; }

        public Engineering3D CrpOffset { get; set; }

        public CraneHookData CraneHookData { get; set; }
    }

    /// <summary>
    /// Consumed by CraneBoom.UpdatePosition, which copies every field, invalid ones included, onto
    /// the boom.
    /// </summary>
    public class CraneBoomData
    {
        public CraneBoomData()
        {
            Geographic2D = Geographic2D.Invalid;
            Elevation = Length.Invalid;
            Heading = Angle.Invalid;
            Pitch = Angle.Invalid;
            Roll = Angle.Invalid;
            CraneHookData = new List<CraneHookData>();
        }

        public Geographic2D Geographic2D { get; set; }

        public Length Elevation { get; set; }

        public Angle Heading { get; set; }

        public Angle Pitch { get; set; }

        public Angle Roll { get; set; }

        /// <summary>
        /// Starts as an empty list rather than null, so it can be enumerated without a check unless
        /// a caller assigns null.
        /// </summary>
        public IList<CraneHookData> CraneHookData { get; set; }
    }

    /// <summary>
    /// Whole-crane sample that adds an Id, CrpOffset, SlewAngle and BoomAngle to the boom's pose
    /// fields.
    /// </summary>
    public class CraneData
    {
        public CraneData()
        {
            Geographic2D = Geographic2D.Invalid;
            Elevation = Length.Invalid;
            Heading = Angle.Invalid;
            Pitch = Angle.Invalid;
            Roll = Angle.Invalid;
            SlewAngle = Angle.Invalid;
            BoomAngle = Angle.Invalid;
            CrpOffset = Engineering3D.Invalid;
            CraneHookData = new List<CraneHookData>();
        }

        public Guid Id { get; set; }

        public Geographic2D Geographic2D { get; set; }

        public Length Elevation { get; set; }

        public Angle Heading { get; set; }

        public Angle Pitch { get; set; }

        public Angle Roll { get; set; }

        public Engineering3D CrpOffset { get; set; }

        public Angle SlewAngle { get; set; }

        public Angle BoomAngle { get; set; }

        public IList<CraneHookData> CraneHookData { get; set; }
    }
}
