/*
 * Converts crane state between the unit-typed CraneData model and flat DTOs of plain doubles, and
 * does the same for each hook's data. ToDTO strips each typed value to a number in a fixed unit
 * (degrees, metres, newtons). FromDTO wraps those numbers back in the matching types. Each DTO
 * holds only numbers and Guids, so a round trip keeps values but not which coordinate reference
 * system the position was in.
 */
using ElleVo.Cranes.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Cranes
{
    /// <summary>
    /// Flat snapshot of one crane: angles are in decimal degrees and lengths in metres, matching
    /// the units ToDTO reads and FromDTO assumes.
    /// </summary>
    public class CraneDataDTO
    {
        public Guid Id { get; set; }
        public double RefLat { get; set; }
        public double RefLon { get; set; }
        public double RefEle { get; set; }
        public double RefHdg { get; set; }
        public double RefPitch { get; set; }
        public double RefRoll { get; set; }
        /// <summary>
        /// X, Y and Z components of the CRP offset, in metres.
        /// </summary>
        public double XOffset { get; set; }
        public double YOffset { get; set; }
        public double ZOffset { get; set; }
        public double SlewAng { get; set; }
        public double BoomAng { get; set; }
        /// <summary>
        /// One entry per hook, in the order of the model's CraneHookData.
        /// </summary>
        public List<HookDataDTO> HookData { get; set; }
    }

    public class HookDataDTO
    {
        public Guid Id { get; set; }
        public double Payout { get; set; }
        /// <summary>
        /// In newtons, as written by ToDTO and read by FromDTO.
        /// </summary>
        public double Tension { get; set; }
    }

    internal static class CraneDataExtensions
    {
        /// <summary>
        /// Each hook is converted through the CraneHookData overload below; a null CraneHookData
        /// makes Select throw ArgumentNullException.
        /// </summary>
        public static CraneDataDTO ToDTO(this CraneData value)
        {
            return new CraneDataDTO
            {
                Id = value.Id,
                RefLat = value.Geographic2D.Lat.DecimalDegrees,
                RefLon = value.Geographic2D.Lon.DecimalDegrees,
                RefEle = value.Elevation.Metres,
                RefHdg = value.Heading.DecimalDegrees,
                RefPitch = value.Pitch.DecimalDegrees,
                RefRoll = value.Roll.DecimalDegrees,
                XOffset = value.CrpOffset.X.Metres,
                YOffset = value.CrpOffset.Y.Metres,
                ZOffset = value.CrpOffset.Z.Metres,
                SlewAng = value.SlewAngle.DecimalDegrees,
                BoomAng = value.BoomAngle.DecimalDegrees,
                HookData = value.CraneHookData.Select(i => i.ToDTO()).ToList()
            };
        }

        public static CraneData FromDTO(this CraneDataDTO value)
        {
            // The DTO stores no CRS, so latitude and longitude are tagged with whatever working
            // CRS the Geodesy singleton has when this runs, not the one in use when the DTO was
            // made.
            int crs = Geodesy.Instance.Working.Geog2DCrsCode;

            // HookData must not be null here, or Select throws ArgumentNullException; an empty
            // list gives a crane with no hooks.
            return new CraneData
            { 
                Id = value.Id,
                Geographic2D = new Geographic2D(value.RefLat, value.RefLon, crs),
                Elevation = Length.FromMetres(value.RefEle),
                Heading = Angle.FromDegrees(value.RefHdg),
                Pitch = Angle.FromDegrees(value.RefPitch),
                Roll = Angle.FromDegrees(value.RefRoll),
                CrpOffset = new Engineering3D(Length.FromMetres(value.XOffset), Length.FromMetres(value.YOffset), Length.FromMetres(value.ZOffset)),
                SlewAngle = Angle.FromDegrees(value.SlewAng),
                BoomAngle = Angle.FromDegrees(value.BoomAng),
                CraneHookData = value.HookData.Select(i => i.FromDTO()).ToList()
            };
        }

        public static HookDataDTO ToDTO(this CraneHookData value)
        {
            return new HookDataDTO
            {
                Id = value.HookId,
                Payout = value.Payout.Metres,
                Tension = value.Tension.Newtons
            };
        }

        /// <summary>
        /// Tension goes back through Force.FromNewton, the inverse of the Newtons value ToDTO
        /// reads, so a round trip keeps the number.
        /// </summary>
        public static CraneHookData FromDTO(this HookDataDTO value)
        {
            return new CraneHookData
            {
                HookId = value.Id,
                Payout = Length.FromMetres(value.Payout),
                Tension = Force.FromNewton(value.Tension)
            };
        }        
    }
}
