/*
 * Extension methods that read one column of a split line, chosen by casting an LF value to its
 * index, and convert it to a unit type. Numbers are parsed with the invariant culture, so a dot is
 * always the decimal separator.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using System;
using System.Globalization;

namespace ElleVo.Simulation.Models
{
    static class LookupParseHelpers
    {
		public static Length GetLength(this string[] split, LF field)
		{
			// An index past the end of the array throws when a line has fewer columns than LF
			// expects.
			int fieldNumber = (int)field;
			var str = split[fieldNumber];
			if (string.IsNullOrWhiteSpace(str))
			{
				// An empty or blank field becomes Length.Invalid instead of a parse error; any
				// other text goes through double.Parse under the invariant culture and throws if it
				// isn't a number.
				return Length.Invalid;
			}
			return Length.FromMetres(double.Parse(str, CultureInfo.InvariantCulture));
		}

		public static Force GetForce(this string[] split, LF field)
		{
			int fieldNumber = (int)field;
			if (string.IsNullOrWhiteSpace(split[fieldNumber]))
			{
				return Force.Invalid;
			}
			// The column is read as kilonewtons.
			return Force.FromKiloNewton(double.Parse(split[fieldNumber], CultureInfo.InvariantCulture));
		}

		public static String GetString(this string[] split, LF field)
		{
			int fieldNumber = (int)field;
			return split[fieldNumber];
		}

		public static Angle GetAngle(this string[] split, LF field)
		{
			int fieldNumber = (int)field;
			// Unlike Length and Force, a blank column here is not mapped to an Invalid value, so
			// double.Parse throws.
			return Angle.FromDegrees(double.Parse(split[fieldNumber], CultureInfo.InvariantCulture));
		}

		public static Engineering3D GetEngineering3D(this string[] split, LF fieldX, LF fieldY, LF fieldZ)
		{
			// A blank X, Y or Z column gives Length.Invalid for that axis only.
			return new Engineering3D(GetLength(split, fieldX), GetLength(split, fieldY), GetLength(split, fieldZ));
		}

		public static StageType GetStageType(this string[] split, LF field)
		{
			int fieldNumber = (int)field;
			// Enum.Parse is case-sensitive here and accepts either a member name or a numeric
			// string; unknown text throws.
			return (StageType)System.Enum.Parse(typeof(StageType), split[fieldNumber]);
		}
	}
}
