/*
 * Turns a regular grid of occupied cells, built from scattered 3D points, a PackedGrid or a text
 * file of points, into polygons. Each 8-connected group of occupied cells becomes a SolidFigure
 * with one exterior ring and one ring per enclosed hole. Every loader pads the bit grid with one
 * empty cell on each side and returns the world position of the padded corner together with the
 * cell spacing, so bit index i maps to origin + i * spacing. The scan lifts each group out, traces
 * its outline, fills the outside, then traces and fills holes until none remain, and converts
 * every trace to world coordinates. The cancel callback is polled throughout, and a true answer
 * makes the public methods return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Collections.ObjectModel;

namespace ElleVo.NavViewCore.DTM.GridTracing
{
	public class GridShapeExtractor
	{
		/// <summary>
		/// Points whose X is NaN are skipped. LoadPoints enumerates the sequence twice, so it must
		/// yield the same points both times. Without a callback, one that never cancels is used.
		/// </summary>
		public static
		Collection<SolidFigure> ExtractSolidFigures(IEnumerable<Point3D> points, CheckCancelCallbackDelegate checkCancelCallback = null)
		{
			if (checkCancelCallback == null)
			{
				checkCancelCallback = delegate (string s)
				{
					return false;
				};
			}

			Collection<SolidFigure> solidFigures = new Collection<SolidFigure>();

			if (checkCancelCallback("Loading grid..."))
			{
				return null;
			}
			var grid = LoadPoints(points, checkCancelCallback);
			if (grid == null)
			{
				return null;
			}

			return ExtractSolidFigures(grid, checkCancelCallback);
		}

		/// <summary>
		/// Cells whose value is NaN count as empty, and every other cell counts as occupied.
		/// </summary>
		public static
		Collection<SolidFigure> ExtractSolidFigures(PackedGrid packedGrid, CheckCancelCallbackDelegate checkCancelCallback = null)
		{
			if (checkCancelCallback == null)
			{
				checkCancelCallback = delegate (string s)
				{
					return false;
				};
			}

			var solidFigures = new Collection<SolidFigure>();

			if (checkCancelCallback("Loading grid..."))
			{
				return null;
			}

			var grid = LoadPackedGrid(packedGrid);
			if (grid == null)
			{
				return null;
			}

			return ExtractSolidFigures(grid, checkCancelCallback);
		}

		/// <summary>
		/// The bits are consumed as the scan runs: each group found is cleared from them, so the
		/// scan never meets the same group twice.
		/// </summary>
		private static
		Collection<SolidFigure> ExtractSolidFigures(Tuple<Point, Point, BitArray[]> grid, CheckCancelCallbackDelegate checkCancelCallback = null)
		{
			var solidFigures = new Collection<SolidFigure>();
			Point CellPosition = grid.Item1;
			Point CellSpacing = grid.Item2;
			var bits = grid.Item3;

			if (checkCancelCallback("Grid loaded. Grid size: " + bits[0].Length.ToString(NumberFormatInfo.CurrentInfo) + "x" + bits.Length.ToString(NumberFormatInfo.CurrentInfo)))
			{
				return null;
			}

			if (checkCancelCallback("Searching for shapes..."))
			{
				return null;
			}
			for (int j = 0; j < bits.Length; j++)
			{
				if (checkCancelCallback(null))
				{
					return null;
				}

				for (int i = 0; i < bits[0].Length; i++)
				{
					if (bits[j][i])
					{
						if (checkCancelCallback("Shape found - extracting cells..."))
						{
							return null;
						}
						var fill = ExtractConnectedArea(bits, new Point(i, j));
						// The first cell of a group met in row-major order has no set cell to its
						// left, so west (index 4) is passed as the empty side.
						var boundary = Trace(fill, new Point(i, j), 4);

						var exteriorRing = CleanRingPoints(boundary, CellPosition.X, CellPosition.Y, CellSpacing.X, CellSpacing.Y);

						if (checkCancelCallback("Exterior ring trace completed: " + boundary.Count.ToString(NumberFormatInfo.CurrentInfo) + " points"))
						{
							return null;
						}

						if (checkCancelCallback("Searching for interior rings..."))
						{
							return null;
						}

						// Fills the background from the padded corner (0,0), which loaders never
						// set, stepping through side neighbours only. Afterwards the only clear
						// cells left in fill are the holes of this group. A hole that touches the
						// outside only at a corner stays clear and is traced as a hole, which
						// matches the 8-neighbour rule used for the group itself.
						FloodFill(fill, new Point(0,0));

						var interiorRings = new List<Ring>();
						List<Tuple<Point, int>> ring = null;

						// Each call traces one hole and fills it, so the loop ends once no clear
						// cell remains.
						while ((ring = ExtractInteriorRing(fill)) != null)
						{
							interiorRings.Add(CleanRingPoints(ring, CellPosition.X, CellPosition.Y, CellSpacing.X, CellSpacing.Y));
							if (checkCancelCallback("Interior ring found: " + ring.Count.ToString(NumberFormatInfo.CurrentInfo) + " points"))
							{
								return null;
							}
						}

						if (checkCancelCallback("Total number of interior rings: " + interiorRings.Count.ToString(NumberFormatInfo.CurrentInfo)))
						{
							return null;
						}

						solidFigures.Add(new SolidFigure(exteriorRing, new ReadOnlyCollection<Ring>(interiorRings)));
					}
				}
			}

			if (checkCancelCallback("Grid scan completed."))
			{
				return null;
			}

			return solidFigures;
		}

		private static
		Tuple<Point, Point, BitArray[]> LoadPoints(IEnumerable<Point3D> points, CheckCancelCallbackDelegate checkCancel)
		{
			// The keys first mark each distinct coordinate and are then renumbered with their rank
			// in ascending order; for example, X values 5, 15, 10 become ranks 0, 2, 1.
			var xs = new Dictionary<double, int>();
			var ys = new Dictionary<double, int>();
			double minZ = double.MaxValue;
			double maxZ = double.MinValue;
			foreach (var point in points)
			{
				if (checkCancel(null))
				{
					return null;
				}

				if (!double.IsNaN(point.X))
				{
					xs[point.X] = 1;
					ys[point.Y] = 1;

					if (minZ > point.Z)
					{
						minZ = point.Z;
					}

					if (maxZ < point.Z)
					{
						maxZ = point.Z;
					}
				}
			}

			var keysX = xs.Keys.OrderBy(k => k).ToArray();
			xs.Clear();
			foreach (var key in keysX)
			{
				xs.Add(key, xs.Count);
			}

			var keysY = ys.Keys.OrderBy(k => k).ToArray();
			ys.Clear();
			foreach (var key in keysY)
			{
				ys.Add(key, ys.Count);
			}

			// There is one row per distinct Y and one column per distinct X, plus a border of
			// empty cells; a point with ranks (x, y) sets bits[y + 1][x + 1].
			var bits = Enumerable.Range(0, ys.Count + 2).Select(y => new BitArray(xs.Count + 2)).ToArray();
			foreach (var point in points)
			{
				if (checkCancel(null))
				{
					return null;
				}

				if (!double.IsNaN(point.X))
				{
					bits[ys[point.Y] + 1][xs[point.X] + 1] = true;
				}
			}

			var cellSpacing = new Point(GetCellSize(keysX), GetCellSize(keysY));

			// The origin sits one spacing below the smallest coordinates, so the border maps to a
			// real position: with min X 100 and spacing 10, index 0 is 90 and index 1 is 100.
			return new Tuple<Point, Point, BitArray[]>(
				new Point(xs.Keys.Min(v => v) - cellSpacing.X, ys.Keys.Min(v => v) - cellSpacing.Y),
				cellSpacing,
				bits);
		}

		private static
		Tuple<Point, Point, BitArray[]> LoadPackedGrid(PackedGrid grid)
		{
			var bits = Enumerable.Range(0, grid.CellCountY + 2).Select(y => new BitArray(grid.CellCountX + 2)).ToArray();
			for (int x = 0; x < grid.CellCountX; x++)
			{
				for (int y = 0; y < grid.CellCountY; y++)
				{
					if (!double.IsNaN(grid[x, y]))
					{
						bits[y + 1][x + 1] = true;
					}
				}
			}

			var cellSpacing = new Point(grid.CellSizeX, grid.CellSizeY);

			return new Tuple<Point, Point, BitArray[]>(
				new Point(grid.MinX - grid.CellSizeX, grid.MinY - grid.CellSizeY),
				cellSpacing,
				bits);
		}

		/// <summary>
		/// Works like LoadPoints but reads the points line by line from a text file through
		/// ParsePoint3D, reading the file twice. Blank and # lines come back as NaN points and are
		/// skipped.
		/// </summary>
		private static
		Tuple<Point, Point, BitArray[]> LoadFile(string inputFile, CheckCancelCallbackDelegate checkCancel)
		{
			var xs = new Dictionary<double, int>();
			var ys = new Dictionary<double, int>();
			double minZ = double.MaxValue;
			double maxZ = double.MinValue;
			foreach (var line in File.ReadLines(inputFile))
			{
				if (checkCancel(null))
				{
					return null;
				}

				var point = ParsePoint3D(line);
				if (!double.IsNaN(point.X))
				{
					xs[point.X] = 1;
					ys[point.Y] = 1;

					if (minZ > point.Z)
					{
						minZ = point.Z;
					}

					if (maxZ < point.Z)
					{
						maxZ = point.Z;
					}
				}
			}

			var keysX = xs.Keys.OrderBy(k => k).ToArray();
			xs.Clear();
			foreach (var key in keysX)
			{
				xs.Add(key, xs.Count);
			}

			var keysY = ys.Keys.OrderBy(k => k).ToArray();
			ys.Clear();
			foreach (var key in keysY)
			{
				ys.Add(key, ys.Count);
			}

			var bits = Enumerable.Range(0, ys.Count + 2).Select(y => new BitArray(xs.Count + 2)).ToArray();
			foreach (var line in File.ReadLines(inputFile))
			{
				if (checkCancel(null))
				{
					return null;
				}

				var point = ParsePoint3D(line);
				if (!double.IsNaN(point.X))
				{
					bits[ys[point.Y] + 1][xs[point.X] + 1] = true;
				}
			}

			var cellSpacing = new Point(GetCellSize(keysX), GetCellSize(keysY));

			return new Tuple<Point, Point, BitArray[]>(
				new Point(xs.Keys.Min(v => v) - cellSpacing.X, ys.Keys.Min(v => v) - cellSpacing.Y),
				cellSpacing,
				bits);
		}

		/// <summary>
		/// The spacing is the span (last minus first) divided by the number of gaps, and it is kept
		/// only if the first gap is within 1% of it; otherwise ArgumentException is thrown. Keys 0,
		/// 10, 20, 30 give 10. Keys 0, 10, 25 give 12.5 against a first gap of 10, so they throw.
		/// Fewer than two keys fail at keys[1].
		/// </summary>
		private static
		double GetCellSize(double[] keys)
		{
			double mean = keys.Last() - keys.First();
			double ta = keys[1] - keys[0];
			double tpa = mean / (keys.Length - 1);

			if (Math.Abs(tpa - ta) > 0.01 * ta)
			{
				throw new ArgumentException();
			}

			return tpa;
		}

		/// <summary>
		/// Blank lines and lines starting with # give an all-NaN point, which the loaders skip. Any
		/// other line must hold exactly three fields separated by spaces or tabs, or IOException is
		/// thrown. Numbers are parsed with the invariant culture, so the decimal separator is a
		/// dot.
		/// </summary>
		public static
		Point3D ParsePoint3D(string line)
		{
			if (string.IsNullOrWhiteSpace(line) || line.StartsWith("#"))
			{
				return new Point3D(double.NaN, double.NaN, double.NaN);
			}

			var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length != 3)
			{
				throw new IOException();
			}

			return new Point3D(
				double.Parse(parts[0], NumberStyles.Float, NumberFormatInfo.InvariantInfo),
				double.Parse(parts[1], NumberStyles.Float, NumberFormatInfo.InvariantInfo),
				double.Parse(parts[2], NumberStyles.Float, NumberFormatInfo.InvariantInfo));
		}

		/// <summary>
		/// These are the eight neighbour offsets in turning order, each 45 degrees from the last.
		/// Even indices are side neighbours (FloodFill uses only those), and index + 4 gives the
		/// opposite direction.
		/// </summary>
		static readonly Point[] Directions = new Point[]
		{
			new Point( 1,  0), new Point( 1, -1), new Point( 0, -1), new Point(-1, -1),
			new Point(-1,  0), new Point(-1,  1), new Point( 0,  1), new Point( 1,  1),
		};

		/// <summary>
		/// Walks around the set cells from startPosition, where directionToEmpty points to a clear
		/// neighbour. At each cell it tries all eight directions in order, starting three steps
		/// before the current heading, and moves to the first set neighbour. Only cells where the
		/// heading changes are recorded, as position plus outgoing direction. The walk ends on
		/// returning to the first recorded cell with the same heading. A cell with no set neighbour
		/// comes back alone with direction 0.
		/// </summary>
		private static
		List<Tuple<Point, int>> Trace(BitArray[] bits, Point startPosition, int directionToEmpty)
		{
			var trace = new List<Tuple<Point, int>>();

			var position = startPosition;
			// Turns the empty side into a heading: the outer trace passes 4, which gives heading
			// 0, so the first direction tried is (8 + 0 + 0 - 3) % 8 = 5.
			directionToEmpty = (directionToEmpty + 4) % Directions.Length;

			bool goMore;
			do
			{
				goMore = false;
				for (int i = 0; i < Directions.Length; i++)
				{
					var idir = (Directions.Length + directionToEmpty + i - 3) % Directions.Length;

					var nextPos = position + (Vector)Directions[idir];
					if (bits[(int)nextPos.Y][(int)nextPos.X])
					{
						if (trace.Any() && position == trace[0].Item1 && idir == trace[0].Item2)
						{
							// If the closing segment runs in the same direction as the first one,
							// the first recorded cell is not a corner and is dropped.
							if (trace.First().Item2 == trace.Last().Item2)
							{
								trace.RemoveAt(0);
							}
							
							return trace;
						}
						else if (!trace.Any() || trace.Last().Item2 != idir)
						{
							trace.Add(new Tuple<Point, int>(position, idir));
						}

						position = nextPos;
						directionToEmpty = idir;
						goMore = true;
						break;
					}
				}
			} while (goMore);

			return new List<Tuple<Point, int>> { new Tuple<Point, int>(startPosition, 0) };
		}

		/// <summary>
		/// Runs after the outside has been filled and looks for the first set cell, in row-major
		/// order, with a clear cell to its right. It traces around that hole with east (0) as the
		/// empty side, then fills the hole so the next call moves on. It returns null once no clear
		/// cell is left.
		/// </summary>
		private static
		List<Tuple<Point, int>> ExtractInteriorRing(BitArray[] bits)
		{
			for (int j = 0; j < bits.Length; j++)
			{
				for (int i = 0; i < bits[0].Length - 1; i++)
				{
					if (bits[j][i] && !bits[j][i + 1])
					{
						var startPosition = new Point(i, j);
						var boundary = Trace(bits, startPosition, 0);

						FloodFill(bits, new Point(i + 1, j));

						return boundary;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Sets the start cell and every clear cell reachable from it through side neighbours,
		/// staying inside the grid edges; set cells stop the spread.
		/// </summary>
		private static
		void FloodFill(BitArray[] bits, Point startPoint)
		{
			bits[(int)startPoint.Y][(int)startPoint.X] = true;

			var queue = new Queue<Point>();
			queue.Enqueue(startPoint);
			while (queue.Any())
			{
				var point = queue.Dequeue();

				for (int i = 0; i < Directions.Length; i+=2)
				{
					var np = point + (Vector)Directions[i];
					
					if (np.X < 0 || np.X >= bits[0].Length)
					{
						continue;
					}
					if (np.Y < 0 || np.Y >= bits.Length)
					{
						continue;
					}

					if (!bits[(int)np.Y][(int)np.X])
					{
						bits[(int)np.Y][(int)np.X] = true;
						queue.Enqueue(np);
					}
				}
			}
		}

		/// <summary>
		/// Moves one 8-connected group out of bits into a new, otherwise empty grid. Each cell is
		/// cleared in bits when it is queued, so no cell is visited twice. Neighbours are read
		/// without bounds checks, which relies on the padded border never being set.
		/// </summary>
		private static
		BitArray[] ExtractConnectedArea(BitArray[] bits, Point startPoint)
		{
			var newBits = Clone(bits, true);
			bits[(int)startPoint.Y][(int)startPoint.X] = false;
			newBits[(int)startPoint.Y][(int)startPoint.X] = true;

			var queue = new Queue<Point>();
			queue.Enqueue(startPoint);
			while (queue.Any())
			{
				var point = queue.Dequeue();

				for (int i = 0; i < Directions.Length; i++)
				{
					var np = point + (Vector)Directions[i];
					if (bits[(int)np.Y][(int)np.X])
					{
						bits[(int)np.Y][(int)np.X] = false;
						newBits[(int)np.Y][(int)np.X] = true;
						queue.Enqueue(np);
					}
				}
			}

			return newBits;
		}

		/// <summary>
		/// With clearBits it returns empty rows as wide as row 0; otherwise it copies every row.
		/// </summary>
		static
		BitArray[] Clone(BitArray[] bits, bool clearBits = false)
		{
			var bits2 = new BitArray[bits.Length];
			for (int i = 0; i < bits.Length; i++)
			{
				bits2[i] = clearBits
					? new BitArray(bits[0].Length)
					: new BitArray(bits[i]);
			}
			return bits2;
		}

		#region cleanpoints
		/// <summary>
		/// Turns a corner trace into a ring in world units. Each corner is pushed a quarter cell
		/// along the previous heading and along the current heading, each turned back two steps in
		/// Directions. If the turn between them is under four steps, only their midpoint is kept;
		/// otherwise both points are kept. A one-cell trace becomes a half-cell square around the
		/// cell. Positions then map to minX + x * cellSpacingX, and the same for Y. An empty trace
		/// gives null.
		/// </summary>
		private static
		Ring CleanRingPoints(List<Tuple<Point, int>> points, double minX, double minY, double cellSpacingX, double cellSpacingY)
		{
			if (points.Count == 0)
			{
				return null;
			}

			var points2 = new List<Point>(points.Count);
			if (points.Count == 1)
			{
				var point = points.First().Item1;
				points2.Add(new Point(point.X - 0.25, point.Y - 0.25));
				points2.Add(new Point(point.X + 0.25, point.Y - 0.25));
				points2.Add(new Point(point.X + 0.25, point.Y + 0.25));
				points2.Add(new Point(point.X - 0.25, point.Y + 0.25));
			}
			else for (int i = 0; i < points.Count; i++)
			{
					var point = points[i].Item1;
					var dirl = (points[(i + points.Count - 1) % points.Count].Item2 + Directions.Length - 2) % Directions.Length;
					var dir2 = (points[i].Item2 + Directions.Length - 2) % Directions.Length;
					var lineDir = Directions[dirl];
					var curDir = Directions[dir2];
					var pL = new Point(point.X + 0.25 * lineDir.X, point.Y + 0.25 * lineDir.Y);
					var pC = new Point(point.X + 0.25 * curDir.X, point.Y + 0.25 * curDir.Y);

					if ((((dirl - dir2 + Directions.Length)) % Directions.Length) < 4)
					{
						points2.Add(new Point((pL.X + pC.X) / 2, (pL.Y + pC.Y) / 2));
					}
					else
					{
						points2.Add(pL);
						points2.Add(pC);
					}
				}

			return new Ring(points2.Select(p => new Point(minX + p.X * cellSpacingX, minY + p.Y * cellSpacingY)).ToArray());
		}
		#endregion
	}
}
