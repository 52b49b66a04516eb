/*
 * Holds one row of a comma-separated table describing a vessel position, with pipe, touchdown,
 * wire and structure geometry for a stage of work. Parse turns a text line into a Lookup, and
 * LookupHelpers.Interpolate later blends two such rows by StartKp.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.Simulation.Models
{
    class Lookup
    {
		/// <summary>
		/// Each column is picked by an LF value used as an array index, and the LookupParseHelpers
		/// extensions convert it to a typed value. Each Engineering3D offset is built from three
		/// separate columns.
		/// </summary>
		public static Lookup Parse(string line)
		{
			// A plain comma split with no quote handling, so a field that itself contains a comma
			// shifts every later column.
			var split = line.Split(',');
			return new Lookup()
			{
				StartKp = split.GetLength(LF.Kp),
				Layback = split.GetLength(LF.Layback),
				TotalPipePayout = split.GetLength(LF.TotalPipePayout),
				VesselCrpOffset = split.GetEngineering3D(LF.VslX, LF.VslY, LF.VslZ),
				StageType = split.GetStageType(LF.Stage),
				StepName = split.GetString(LF.StepName),
				PipeEndATension = split.GetForce(LF.PipeEndATension),
				PipeEndAOffset = split.GetEngineering3D(LF.PipeEndAX, LF.PipeEndAY, LF.PipeEndAZ),
				PipeEndAAzimuth = split.GetAngle(LF.PipeEndAAzimuth),
				PipeEndADeclination = split.GetAngle(LF.PipeEndADeclination),
				PipeEndBOffset = split.GetEngineering3D(LF.PipeEndBX, LF.PipeEndBY, LF.PipeEndBZ),
				TouchdownArcLength = split.GetLength(LF.TdArcLength),
				TouchdownMonitorOffset = split.GetEngineering3D(LF.TdX, LF.TdY, LF.TdZ),
				WireTension = split.GetForce(LF.WireEndATension),
				WireEndBOffset = split.GetEngineering3D(LF.WireEndBX, LF.WireEndBY, LF.WireEndBZ),
				StructcureBeaconOffset = split.GetEngineering3D(LF.StructureX, LF.StructureY, LF.StructureZ),
				WireEndBArcLength = split.GetLength(LF.WireEndBArc),
				SeabedDepth = split.GetLength(LF.SeabedDepth)
			};
		}
		/// <summary>
		/// The key that Interpolate filters and brackets on, read in metres. An interpolated row
		/// carries the requested KP here rather than a table value.
		/// </summary>
		public Length StartKp { get; set; }

		public Length Layback { get; set; }

		public Length TotalPipePayout { get; set; }
		public Length SeabedDepth { get; set; }

		public Engineering3D VesselCrpOffset { get; set; }
		/// <summary>
		/// Interpolate only ever compares rows that share this value.
		/// </summary>
		public StageType StageType { get; set; }
		/// <summary>
		/// Kept as raw text; an interpolated row joins the two source names with " - ".
		/// </summary>
		public string StepName { get; set; }

		public Force PipeEndATension { get; set; }
		public Engineering3D PipeEndAOffset { get; set; }
		public Angle PipeEndAAzimuth { get; set; }
		public Angle PipeEndADeclination { get; set; }
		public Engineering3D PipeEndBOffset { get; set; }
		public Length TouchdownArcLength { get; set; }

		public Engineering3D TouchdownMonitorOffset { get; set; }

		public Force WireTension { get; set; }
		public Engineering3D WireEndBOffset { get; set; }
		public Length WireEndBArcLength { get; set; }

		public Engineering3D StructcureBeaconOffset { get; set; }
	}
}
