/*
 * Reads WKT, GML, shapefile and GeoJSON files into one NetTopologySuite geometry, reads named line
 * tracks from a plain-text format into line features, writes geometries back out as WKT, WKB,
 * GeoJSON or shapefile, and splits or clips polygons. SafeGeometryFromFile wraps ReadGeometryFile
 * and turns failures into empty polygons. When a file holds several records, ReadGeometryFile
 * merges the ones that match the first record's kind into a multi-geometry. SplitPolygon and
 * ClipPolygon both node boundaries with Union, pass the result through Polygonize and keep faces
 * by testing an interior point. PromptToExportGeometryAsync asks for a path and hands it to
 * ExportGeometryAsync, which picks a writer by extension.
 */
using NetTopologySuite;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Utilities;
using NetTopologySuite.IO;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Shapefiles.Readers;
using NetTopologySuite.IO.GML2;
using NetTopologySuite.Operation.Polygonize;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace ElleVo.Common.NetTopologySuite
{
	/// <summary>
	/// Neither the static constructor nor Initialize contains any code, so calling Initialize has
	/// no effect beyond running the empty type initializer.
	/// </summary>
	public static class GeometryServices
	{
		static GeometryServices()
		{
		}

		public static void Initialize()
		{
		}
	}

	public static class GeometryHelpers
	{
		/// <summary>
		/// File-dialog filter in the "description|patterns" form; its extensions are the ones
		/// ReadGeometryFile accepts.
		/// </summary>
		public static readonly string
			OGC_Filter = "OGC Geometry files(*.wkt;*.gml;*.shp;*.json;*.geojson)|*.wkt;*.gml;*.shp;*.json;*.geojson";

		/// <summary>
		/// A null name yields an empty polygon from the supplied services' factory. Any exception
		/// from ReadGeometryFile is written to Trace and replaced by the static Polygon.Empty, so
		/// callers never see a read error. A null from ReadGeometryFile is passed through.
		/// </summary>
		public static Geometry SafeGeometryFromFile(string fileName, NtsGeometryServices ntsGeometryServices = null)
		{
			if (ntsGeometryServices == null)
				ntsGeometryServices = NtsGeometryServices.Instance;

			if (fileName == null)
				return ntsGeometryServices
						.CreateGeometryFactory()
						.CreatePolygon();	// Gracefully return an empty polygon

			try
			{
				return ReadGeometryFile(fileName, ntsGeometryServices);
			}
			catch (Exception e)
			{
				Trace.WriteLine(e);
				return Polygon.Empty;
			}
		}


		/// <summary>
		/// The extension is lowercased before the switch, so "Area.WKT" takes the ".wkt" branch. A
		/// path with no extension gives an empty string, which falls to the default branch and
		/// throws. Null is returned only when a GeoJSON file matches none of the handled shapes.
		/// </summary>
		public static Geometry ReadGeometryFile(string filename, NtsGeometryServices ntsGeometryServices = null)
		{

			var extension = Path.GetExtension(filename);
			if (extension == null)
				throw new ArgumentException("Unknown file extension");

			if (ntsGeometryServices == null)
				ntsGeometryServices = NtsGeometryServices.Instance;

			switch (extension.ToLowerInvariant())
			{
				case ".wkt":
					{
						// Reads every geometry in the file. An empty file leaves first null, which
						// matches neither type test and ends in NotImplementedException. With
						// several entries, only those of the first entry's type are kept: three
						// polygons and a point become a MultiPolygon of three.
						var reader = new WKTFileReader(filename, new WKTReader(ntsGeometryServices));
						var gs = reader.Read();
						var first = gs.FirstOrDefault();

						// Most cases the WKT file conains a single geometry
						if (gs.Count == 1)
							return first;
						// In rare cases, it may contain a list of geometries
						if (first is Polygon)
							return ntsGeometryServices
								.CreateGeometryFactory()
								.CreateMultiPolygon(gs.OfType<Polygon>().ToArray());
						if (first is LineString)
							return ntsGeometryServices
								.CreateGeometryFactory()
								.CreateMultiLineString(gs.OfType<LineString>().ToArray());

						throw new NotImplementedException("Unable to read shapes");

					}

				case ".gml":
					{
						// The default GMLReader reads the whole document as one geometry and does
						// not use the supplied services or factory.
						GMLReader reader = new GMLReader();
						XmlDocument doc = new XmlDocument();
						doc.Load(filename);
						return reader.Read(doc);
					}

				case ".shp":
					{
						// Records are built with the supplied services' factory. They then follow
						// the same collapse rule as WKT: one record is returned as is, and an
						// empty shapefile reaches the throw below.
						var geometries = Shapefile.ReadAllGeometries(filename, new ShapefileReaderOptions()
						{
							Factory = ntsGeometryServices.CreateGeometryFactory()
						});

						var first = geometries.FirstOrDefault();

						// Most cases the shapefile conains a single geometry
						if (geometries.Length == 1)
							return first;
						// In rare cases, it may contain a list of geometries
						if (first is Polygon)
						{
							var polygons = geometries.OfType<Polygon>().ToArray();
							return ntsGeometryServices
								.CreateGeometryFactory()
								.CreateMultiPolygon(polygons);
						}
						if (first is LineString)
						{
							var lineString = geometries.OfType<LineString>().ToArray();
							return ntsGeometryServices
								.CreateGeometryFactory()
								.CreateMultiLineString(lineString);
						}
					}
					throw new NotImplementedException("Unable to read shapes");
				case ".json":
				case ".geojson":
					{
						// First tries to read the text as a bare geometry with the supplied
						// factory. Only when that yields null is it read again as a
						// FeatureCollection with a default reader.
						var file = File.ReadAllText(filename);

						// Simple gemoerty file contains a single gerometry definition
						var geometry = new GeoJsonReader(ntsGeometryServices.CreateGeometryFactory(), new JsonSerializerSettings()).Read<Geometry>(file);
						if (geometry != null)
							return geometry;

						var featureCollection = new GeoJsonReader().Read<FeatureCollection>(file);
						if (featureCollection != null)
						{
							// The branch is chosen from the first feature alone, and First throws
							// on an empty collection. Features of other types are skipped. For
							// example, MultiLineStrings of 2 and 1 parts plus a plain LineString
							// give a MultiLineString of 3 lines.
							if (featureCollection.First().Geometry is MultiLineString)
							{
								var factory = new GeometryFactory();

								var lines = new List<LineString>();
								foreach (var f in featureCollection)
								{
									var mlg = f.Geometry as MultiLineString;
									if (mlg != null) lines.AddRange(mlg.Geometries.Cast<LineString>());
								}
								return ntsGeometryServices
									.CreateGeometryFactory()
									.CreateMultiLineString(lines.ToArray());
							}
							else if (featureCollection.First().Geometry is LineString)
							{
								var factory = new GeometryFactory();

								var lines = new List<LineString>();

								foreach (var f in featureCollection)
								{
									if (f.Geometry is LineString ls) lines.Add(ls);
								}
								return ntsGeometryServices
									.CreateGeometryFactory()
									.CreateMultiLineString(lines.ToArray());
							}
							else if (featureCollection.First().Geometry is MultiPolygon)
							{
								var factory = new GeometryFactory();

								var polygons = new List<Polygon>();
								foreach (var f in featureCollection)
								{
									if (f.Geometry is MultiPolygon mp) polygons.AddRange(mp.Geometries.Cast<Polygon>());
								}
								return ntsGeometryServices
									.CreateGeometryFactory()
									.CreateMultiPolygon(polygons.ToArray());
							}
							else if (featureCollection.First().Geometry is Polygon)
							{
								var factory = new GeometryFactory();

								var polygons = new List<Polygon>();
								foreach (var f in featureCollection)
								{
									if (f.Geometry is Polygon p) polygons.Add(p);
								}
								return ntsGeometryServices
									.CreateGeometryFactory()
									.CreateMultiPolygon(polygons.ToArray());
							}
						}
					}
					// Reached when no collection was read or the first feature is neither
					// polygonal nor linear, such as a Point. Execution then falls through to
					// return null.
					break;
				default:
					throw new ArgumentException($"{extension} files are not supported");
			}

			return null;
		}


		/// <summary>
		/// Reads every feature with its attributes; a null options value is passed straight
		/// through.
		/// </summary>
		public static IList<Feature> ReadShpFileFeatures(string shpPath, ShapefileReaderOptions options = null)
		{
			return Shapefile.ReadAllFeatures(shpPath, options).ToList();
		}

		/// <summary>
		/// A line starting with # is skipped, and a quoted line starts a track and names it. Other
		/// lines give x then y as the first two fields, split on comma, semicolon, space or tab and
		/// parsed with invariant culture. A blank line ends the track. For example, "Road 1", then
		/// 1.5,2.5, then 3 4, then a blank line gives LineString(1.5 2.5, 3 4) with the attribute
		/// lineNameKey = Road 1. A track still open at end of file gives no feature.
		/// </summary>
		public static async Task<IList<IFeature>> ReadRlnFeaturesAsync(string rlnFileName, string lineNameKey)
		{
			IList<IFeature> lines = new List<IFeature>();


			using (StreamReader sr = new StreamReader(rlnFileName))
			{
				string line;
				string lineName = null;

				// Store the coordinates of each track in a list
				List<Coordinate> coordinates = new List<Coordinate>();

				// Loop over the lines in the file
				while ((line = await sr.ReadLineAsync()) != null)
				{
					if (line.StartsWith("#"))
					{
						// Comment line
						continue;
					}

					// Trim removes quotes from both ends. A new name line drops any coordinates
					// gathered for an unfinished earlier track.
					if (line.StartsWith("\""))
					{
						// Track name line
						lineName = line.Trim('"');

						// Clear the coordinates for the new track
						coordinates.Clear();
					}
					else
					{
						// A blank line before any coordinates leaves the name set, so later
						// coordinate lines still join that track.
						if (line == string.Empty && lineName != null && coordinates.Any())
						{
							// Create the line feature
							IFeature lineFt = new Feature();
							var attTable = new AttributesTable();
							attTable.Add(lineNameKey, lineName);
							// A LineString needs at least two points, so a track with a single
							// valid coordinate line is skipped.
							if (coordinates.Count > 1)
							{
								var geom = new LineString(coordinates.ToArray());
								lineFt.Geometry = geom;
								lineFt.Attributes = attTable;
								lines.Add(lineFt);
							}

							// Reset the track name and coordinates for the next track
							lineName = null;
							coordinates.Clear();
						}

						// Coordinates are read only while a name is set. After a track is emitted,
						// lines up to the next quoted line are ignored, as are lines whose first
						// two fields do not parse.
						if (line != string.Empty && lineName != null)
						{
							// Parse the coordinate line
							var parts = line.Split(new char[] { ',', ';', ' ', '\t' });

							if (parts.Length >= 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lon)
								&& double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat))
							{
								// Add the coordinates to the current track's list of coordinates
								coordinates.Add(new Coordinate(lon, lat));
							}
						}
					}
				}
			}

			return lines;
		}


		/// <summary>
		/// Synchronous twin of ReadRlnFeaturesAsync, with the same format rules and results.
		/// </summary>
		public static IList<IFeature> ReadRlnFeatures(string rlnFileName, string lineNameKey)
		{
			IList<IFeature> lines = new List<IFeature>();


			using (var sr = new StreamReader(rlnFileName))
			{
				string line;
				string lineName = null;

				// Store the coordinates of each track in a list
				var coordinates = new List<Coordinate>();

				// Loop over the lines in the file
				while ((line = sr.ReadLine()) != null)
				{
					if (line.StartsWith("#"))
					{
						// Comment line
						continue;
					}

					if (line.StartsWith("\""))
					{
						// Track name line
						lineName = line.Trim('"');

						// Clear the coordinates for the new track
						coordinates.Clear();
					}
					else
					{
						if (line == string.Empty && lineName != null && coordinates.Any())
						{
							// Create the line feature
							IFeature lineFt = new Feature();
							var attTable = new AttributesTable();
							attTable.Add(lineNameKey, lineName);
							// A one-point track is dropped here, but the name and coordinates are
							// still reset below.
							if (coordinates.Count > 1)
							{
								var geom = new LineString(coordinates.ToArray());
								lineFt.Geometry = geom;
								lineFt.Attributes = attTable;
								lines.Add(lineFt);
							}

							// Reset the track name and coordinates for the next track
							lineName = null;
							coordinates.Clear();
						}

						if (line != string.Empty && lineName != null)
						{
							// Parse the coordinate line
							string[] parts = line.Split(new char[] { ',', ';', ' ', '\t' });

							if (parts.Length >= 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon)
								&& double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat))
							{
								// Add the coordinates to the current track's list of coordinates
								coordinates.Add(new Coordinate(lon, lat));
							}
						}
					}
				}
			}

			return lines;
		}


		/// <summary>
		/// Loads every feature, then returns the attribute names of the first one, or an empty
		/// array when the file has no features.
		/// </summary>
		public static IList<string> ReadShapeFileDbfFeatureNames(string shpPath)
		{
			var features = Shapefile.ReadAllFeatures(shpPath, null);

			foreach (var feature in features)
			{
				return feature.Attributes.GetNames();
			}

			return Array.Empty<string>();
		}


		/// <summary>
		/// Writes the full WKT text, replacing any existing file.
		/// </summary>
		public static void WriteToWKT(this Geometry geometry, string fileName)
		{
			var wkt = geometry.AsText();
			File.WriteAllText(fileName, wkt);
		}

		/// <summary>
		/// Wraps the geometry in a single feature with an empty attribute table so the shapefile
		/// writer can take it.
		/// </summary>
		public static void WriteToShape(this Geometry geometry, string fileName)
		{
			Feature f = new Feature(geometry, new AttributesTable());
			Shapefile.WriteAllFeatures(new[] { f }, fileName);
		}

		/// <summary>
		/// Union of the boundary with the line nodes them at every crossing, so polygonizing yields
		/// every face. Faces whose interior point lies outside the input, formed by line parts
		/// beyond it, are dropped. A square crossed edge to edge by a line gives two pieces. A line
		/// that never crosses leaves one face equal to the polygon.
		/// </summary>
		public static Geometry SplitPolygon(this Geometry polygon, Geometry line)
		{
			var nodedLinework = polygon.Boundary.Union(line);
			var polygons = Polygonize(nodedLinework);

			// Only keep polygons which are inside the input
			var output = new List<Geometry>();
			for (int i = 0; i < polygons.NumGeometries; i++)
			{
				var candidate = (Polygon)polygons.GetGeometryN(i);
				if (polygon.Contains(candidate.InteriorPoint))
				{
					output.Add(candidate);
				}
			}
			return polygon.Factory.BuildGeometry(output);
		}

		/// <summary>
		/// Collects every line string and forms polygons from the closed rings they make. The
		/// Polygonizer expects noded input, which is why both callers Union first.
		/// </summary>
		public static Geometry Polygonize(Geometry geometry)
		{
			var lines = LineStringExtracter.GetLines(geometry);
			var polygonizer = new Polygonizer();
			polygonizer.Add(lines);
			var polys = GeometryFactory.ToGeometryArray(new List<Geometry>(polygonizer.GetPolygons()));
			return geometry.Factory.BuildGeometry(polys);
		}

		/// <summary>
		/// The clip shape is cast to Geometry to reach its boundary. Kept faces lie inside both
		/// shapes, so two overlapping squares give their shared rectangle.
		/// </summary>
		public static Geometry ClipPolygon(this Geometry polygon, IPolygonal clipPolygonal)
		{
			var clipPolygon = (Geometry)clipPolygonal;
			var nodedLinework = polygon.Boundary.Union(clipPolygon.Boundary);
			var polygons = Polygonize(nodedLinework);

			// Only keep polygons which are inside the input
			var output = new List<Geometry>();
			for (int i = 0; i < polygons.NumGeometries; i++)
			{
				var candidate = (Polygon)polygons.GetGeometryN(i);
				var pt = candidate.InteriorPoint;
				if (polygon.Contains(pt) && clipPolygon.Contains(pt))
				{
					output.Add(candidate);
				}
			}
			return polygon.Factory.BuildGeometry(output);
		}

		/// <summary>
		/// A polygon yields itself and a MultiPolygon yields its parts. Any other type, including a
		/// collection holding polygons, yields nothing.
		/// </summary>
		public static IEnumerable<Polygon> AllPolygons(this Geometry geometry)
		{
			switch (geometry.OgcGeometryType)
			{
				case OgcGeometryType.Polygon:
					yield return geometry as Polygon;

					break;
				case OgcGeometryType.MultiPolygon:

					// The static type here is MultiPolygon, so the MultiPolygon overload below is
					// chosen instead of recursing into this one.
					foreach (var polygon in (geometry as MultiPolygon).AllPolygons())
					{
						yield return polygon;
					}

					break;
			}
		}

		public static IEnumerable<Polygon> AllPolygons(this MultiPolygon multiPolygon)
		{
			for (int i = 0; i < multiPolygon.NumGeometries; i++)
			{
				if (multiPolygon.GetGeometryN(i) is Polygon polygon)
				{
					yield return polygon;
				}
			}
		}



		/// <summary>
		/// A null geometry, a cancelled dialog or a null dialog result all complete at once without
		/// writing anything. The dialog is the Microsoft.Win32 one, so it must run on a thread that
		/// can show UI.
		/// </summary>
		public static Task PromptToExportGeometryAsync(Geometry geometry, bool openWithDefaultApplication = false)
		{
			if (geometry == null) return Task.CompletedTask;

			var dlg = new Microsoft.Win32.SaveFileDialog()
			{
				Title = "Select Output File",
				Filter = "Geometry files(*.wkt;*.wkb;*.shp;*.json;*.geojson)|*.wkt;*.wkb;*.shp;*.json;*.geojson"
			};
			if (!(dlg.ShowDialog() ?? false)) return Task.CompletedTask;

			return ExportGeometryAsync(geometry, dlg.FileName, openWithDefaultApplication);
		}

		/// <summary>
		/// The path's lowercased extension picks the writer. Any extension other than the four
		/// listed writes nothing. With openWithDefaultApplication set, Process.Start is given the
		/// written path.
		/// </summary>
		public static async Task ExportGeometryAsync(Geometry geometry, string path, bool openWithDefaultApplication = false)
		{
			if (geometry == null) return;

			var ext = Path.GetExtension(path).ToLowerInvariant();
			switch (ext)
			{
				case ".wkt":
					using (var sw = new StreamWriter(path))
					{
						await sw.WriteAsync(geometry.ToText());
						if (openWithDefaultApplication) Process.Start(path);
					}

					break;
				case ".wkb":

					// FileMode.Create replaces an existing file, and the WKB bytes are written
					// with nothing before them.
					using (var sw = new BinaryWriter(new FileStream(path, FileMode.Create)))
					{
						sw.Write(geometry.ToBinary());
						if (openWithDefaultApplication) Process.Start(path);
					}

					break;
				case ".json":
				case ".geojson":
					var geoWriter = new GeoJsonWriter();
					using (var sw = new StreamWriter(path))
					{
						await sw.WriteAsync(geoWriter.Write(geometry));
						if (openWithDefaultApplication) Process.Start(path);
					}
					break;
				case ".shp":
					// As in WriteToShape, the geometry goes out as one feature with no attributes.
					Feature f = new Feature(geometry, new AttributesTable());
					Shapefile.WriteAllFeatures(new[] { f }, path);
					if (openWithDefaultApplication) Process.Start(path);
					break;
			}
		}
	}

}
