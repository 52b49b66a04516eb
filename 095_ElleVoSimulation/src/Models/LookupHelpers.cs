/*
 * Picks or builds the Lookup row for a vessel KP within one stage. Rows of the requested stage are
 * filtered out first. A single row, or a KP at or outside the range of StartKp values, returns an
 * existing row unchanged. Otherwise the nearest rows below and above the KP are blended linearly,
 * field by field, through typed Interpolate overloads that all share one scale factor.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Simulation.Models
{
	static class LookupHelpers
	{
		/// <summary>
		/// Returns null when no row has the given stage.
		/// </summary>
		public static Lookup Interpolate(this List<Lookup> data, Length vslKp, StageType stage)
		{
			var stgLuups = data.Where(s => s.StageType == stage);
			if (!stgLuups.Any())
			{
				return null;
			}

			// A single row is returned whatever the KP, since there is nothing to blend with.
			if (stgLuups.Count() == 1)
			{
				return stgLuups.First();
			}

			// First and Last follow list order, not the size of StartKp, so these clamps return
			// the intended end rows only when the list is sorted by StartKp.
			if (stgLuups.Select(s => s.StartKp).All(t => t >= vslKp))
			{
				return stgLuups.First();
			}

			if (stgLuups.Select(s => s.StartKp).All(t => t <= vslKp))
			{
				return stgLuups.Last();
			}

			// Both comparisons are strict, so a row whose StartKp equals vslKp is never picked as
			// a bracket. Because the checks above failed, some row lies below and some above, so
			// Last does not throw and next is not null.
			var prevOrSame = stgLuups.Last(s => s.StartKp < vslKp);
			var next = stgLuups.FirstOrDefault(s => s.StartKp > vslKp);

			return Interpolate(vslKp, prevOrSame, next);
		}

		private static Length Interpolate(Length previous, Length next, double sf)
		{
			return previous + (next - previous) * sf;
		}
		private static Force Interpolate(Force previous, Force next, double sf)
		{
			return previous + (next - previous) * sf;
		}
		private static Angle Interpolate(Angle previous, Angle next, double sf)
		{
			return previous + (next - previous) * sf;
		}
		/// <summary>
		/// Each axis is blended separately with the same factor.
		/// </summary>
		private static Engineering3D Interpolate(Engineering3D previous, Engineering3D next, double sf)
		{
			return new Engineering3D(Interpolate(previous.X, next.X, sf), Interpolate(previous.Y, next.Y, sf), Interpolate(previous.Z, next.Z, sf));
		}

		private static Lookup Interpolate(Length vslKp, Lookup previous, Lookup next)
		{
			// Gives the fraction of the way from previous to next. Example: StartKp 100 m and 200
			// m with vslKp 125 m gives sf = 25 / 100 = 0.25. The denominator is never zero because
			// previous lies strictly below and next strictly above vslKp.
			var sf = (vslKp.Metres - previous.StartKp.Metres) / (next.StartKp.Metres - previous.StartKp.Metres);
			return new Lookup()
			{
				StartKp = vslKp,
				Layback = Interpolate(previous.Layback, next.Layback, sf),
				TotalPipePayout = Interpolate(previous.TotalPipePayout, next.TotalPipePayout, sf),
				VesselCrpOffset = Interpolate(previous.VesselCrpOffset, next.VesselCrpOffset, sf),
				StageType = previous.StageType,
				StepName = previous.StepName + " - " + next.StepName,
				PipeEndATension = Interpolate(previous.PipeEndATension, next.PipeEndATension, sf),
				PipeEndAOffset = Interpolate(previous.PipeEndAOffset,next.PipeEndAOffset, sf),
				PipeEndAAzimuth = Interpolate(previous.PipeEndAAzimuth, next.PipeEndAAzimuth, sf),
				PipeEndADeclination = Interpolate(previous.PipeEndADeclination, next.PipeEndADeclination, sf),
				PipeEndBOffset = Interpolate(previous.PipeEndBOffset,next.PipeEndBOffset, sf),
				TouchdownArcLength = Interpolate(previous.TouchdownArcLength, next.TouchdownArcLength, sf),
				TouchdownMonitorOffset = Interpolate(previous.TouchdownMonitorOffset, next.TouchdownMonitorOffset, sf),
				WireTension = Interpolate(previous.WireTension, next.WireTension, sf),
				WireEndBOffset = Interpolate(previous.WireEndBOffset, next.WireEndBOffset, sf),
				StructcureBeaconOffset = Interpolate(previous.StructcureBeaconOffset, next.StructcureBeaconOffset, sf),
				WireEndBArcLength = Interpolate(previous.WireEndBArcLength, next.WireEndBArcLength, sf),
				SeabedDepth = Interpolate(previous.SeabedDepth, next.SeabedDepth, sf)
			};
		}


	}
}
