/*
 * Reads 3D points from a delimited text file in which X, Y and Z sit in chosen columns. Each line
 * is split on the selected comma, space or tab separators. A line yields a point only if it has
 * enough fields and all three chosen fields parse as invariant-culture numbers; other lines are
 * skipped without error. LoadPoints streams the whole file lazily. RawPreview, PreviewColumns and
 * PreviewData read only the first lines, and PreviewData also derives GridSpacing and
 * EstimatedNumPoints from them.
 */
namespace ElleVo.Surface.SqlSurface.Models
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Windows.Media.Media3D;

	using ElleVo.Common;
	using ElleVo.Common.Extensions;

	internal class CustomAsciiImporter : IPoint3DImporter, IDisposable
	{
		public const string Descriptor = "CustomAscii";

		private readonly string filename;
		private readonly Separators separators;
		private readonly bool removeEmptyEntries;

		private readonly int xIndex;
		private readonly int yIndex;
		private readonly int zIndex;

		#region ctor
		public CustomAsciiImporter(string filename, Separators separators, bool removeEmptyEntries, int xIndex, int yIndex, int zIndex)
		{
			// Only the name is checked here. Each read method opens the file itself, anew each
			// time its result is enumerated.
			if (string.IsNullOrWhiteSpace(filename)) throw new ArgumentException();

			this.NoDataValue = Double.NaN;

			this.filename = filename;
			this.separators = separators;
			this.removeEmptyEntries = removeEmptyEntries;

			this.xIndex = xIndex;
			this.yIndex = yIndex;
			this.zIndex = zIndex;
		}
		#endregion ctor

		#region IDisposable Support

		private bool disposedValue = false; // To detect redundant calls

		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposedValue)
			{
				this.disposedValue = true;
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
		}
		#endregion

		public double NoDataValue { get; }

		/// <summary>
		/// Builds the character set for string.Split from the separator flags, which can be
		/// combined; for example, Comma plus Space gives ',' and ' '.
		/// </summary>
		private char[] GetSeparators()
		{
			var space = new List<char>();
			if (this.separators.HasFlag(Separators.Comma))
			{
				space.Add(',');
			}

			if (this.separators.HasFlag(Separators.Space))
			{
				space.Add(' ');
			}

			if (this.separators.HasFlag(Separators.Tab))
			{
				space.Add('\t');
			}

			return space.ToArray();
		}

		public int EstimatedNumPoints { get; private set; }

		public double GridSpacing { get; set; }

		public IEnumerable<Point3D> LoadPoints()
		{
			Trace.WriteLine("Loading Points for DTM");

			using (var fs = File.Open(this.filename, FileMode.Open, FileAccess.Read))
			{
				using (var bs = new BufferedStream(fs))
				{
					using (var sr = new StreamReader(bs))
					{
						var separator = this.GetSeparators();
						// With RemoveEmptyEntries, a run of separators such as two spaces counts
						// as one. With None, each extra separator produces an empty field that
						// takes up a column index.
						var options = this.removeEmptyEntries ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None;
						// This is the smallest field count that makes all three indices valid, and
						// it is never below three; for example, indices 0, 1 and 4 give 5.
						var minItems = Math.Max(3, Math.Max(this.xIndex, Math.Max(this.yIndex, this.zIndex)) + 1);

						string inStr = sr.ReadLine();
						while (inStr != null)
						{
							var items = inStr.Split(separator, options);
							if (items.Length >= minItems
								&& double.TryParse(items[this.xIndex], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
								&& double.TryParse(items[this.yIndex], NumberStyles.Float, CultureInfo.InvariantCulture, out var y)
								&& double.TryParse(items[this.zIndex], NumberStyles.Float, CultureInfo.InvariantCulture, out var z))
							{
								// Points are yielded one at a time while the file stays open. It
								// closes only when enumeration finishes or the enumerator is
								// disposed.
								yield return new Point3D(x, y, z);
							}

							inStr = sr.ReadLine();
						}
					}
				}
			}
		}

		public IEnumerable<string> RawPreview(int numLines)
		{
			using (StreamReader sr = File.OpenText(this.filename))
			{
				var count = 0;
				var inStr = sr.ReadLine();
				// Returns at most numLines raw lines; a count of zero or less yields nothing.
				while (inStr != null && count < numLines)
				{
					yield return inStr;
					count++;
					inStr = sr.ReadLine();
				}
			}
		}

		public IEnumerable<List<string>> PreviewColumns(int numLines)
		{
			using (StreamReader sr = File.OpenText(this.filename))
			{
				var separator = this.GetSeparators();
				var options = this.removeEmptyEntries ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None;
				var count = 0;

				var inStr = sr.ReadLine();
				while (inStr != null && count < numLines)
				{
					var items = inStr.Split(separator, options);
					// Every line counts toward numLines and is returned as split, even when it has
					// too few fields for a point.
					count++;

					yield return new List<string>(items);
					inStr = sr.ReadLine();
				}
			}
		}

		public IEnumerable<Point3D> PreviewData(int numLines)
		{
			using (var fs = File.Open(this.filename, FileMode.Open, FileAccess.Read))
			{
				using (var bs = new BufferedStream(fs))
				{
					using (var sr = new StreamReader(bs))
					{
						var separator = this.GetSeparators();
						var options = this.removeEmptyEntries ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None;
						var minItems = Math.Max(3, Math.Max(this.xIndex, Math.Max(this.yIndex, this.zIndex)) + 1);

						var approxNumPoints = new List<int>(numLines);
						Point3D? prevPoint = null;

						var count = 0;
						string inStr = sr.ReadLine();
						// The count includes lines that fail to parse, so numLines limits the
						// lines read, not the points returned.
						while (inStr != null && count < numLines)
						{
							var items = inStr.Split(separator, options);
							if (items.Length >= minItems
								&& double.TryParse(items[this.xIndex], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
								&& double.TryParse(items[this.yIndex], NumberStyles.Float, CultureInfo.InvariantCulture, out var y)
								&& double.TryParse(items[this.zIndex], NumberStyles.Float, CultureInfo.InvariantCulture, out var z))
							{
								var point = new Point3D(x, y, z);

								yield return point;

								// GridSpacing ends up as the horizontal distance between the last
								// two points read, not an average over all of them.
								if (prevPoint.HasValue) this.GridSpacing = point.HorizontalDistanceTo(prevPoint.Value);
								prevPoint = point;

								// Estimates the file's point count as its byte length divided by
								// this line's character length; a 2,000,000-byte file with
								// 40-character lines gives 50,000. The estimates from all parsed
								// lines are averaged below.
								approxNumPoints.Add((int)(fs.Length / inStr.Length));
							}

							count++;
							inStr = sr.ReadLine();
						}

						// This is set only after the loop ends, so a caller that stops enumerating
						// early leaves EstimatedNumPoints unchanged. With no parsable line, it is
						// 0.
						this.EstimatedNumPoints = approxNumPoints.Any() ? (int)approxNumPoints.Average() : 0;
					}
				}
			}
		}
	}
}
