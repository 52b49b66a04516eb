/*
 * Imports survey lines from RLN, WinFrog PTS, MB-System route and shapefile inputs, reprojecting
 * every position into the working geographic CRS. Each wizard method shows a CRS page, plus a
 * name-attribute page for shapefiles. It then builds a reprojector from the chosen CRS to
 * Geodesy.Instance.Working.SourceGeographic2DCrs and calls the matching ImportFrom method; the
 * MB-System entry skips the wizard and assumes WGS84. Text formats are read line by line, keeping
 * a current line and a pending node list. That list is flushed into the current line whenever a
 * new header appears, and once more at end of file. RLN and shapefile features go through the
 * shared GetSurveyLine helpers.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.NetTopologySuite;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Routes;
using ElleVo.NavViewCore.Routes.ViewModels;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri.Shapefiles.Readers;

namespace ElleVo.SurveyLines.Models
{
    internal static class SurveyLineImporter
    {
        public static List<SurveyLine> RlnImportWizard(string fileName)
        {
            var wizardWindow = IoC.Get<WizardWindow>();
            wizardWindow.DisplayName = "Import RLN SurveyLines";

            var crs = new SelectCrsViewModel();
            crs.DisplayName = "CRS for " + fileName;

            wizardWindow.AddPages(crs);

            // The dialog result is a nullable bool, and GetValueOrDefault treats both false and
            // null as not confirmed, so the method then returns an empty list.
            var result = DialogHelper.ShowDialog(wizardWindow, null, new Dictionary<string, object> { { "SizeToContent", SizeToContent.WidthAndHeight } });
            var surveyLines = new List<SurveyLine>();

            if (result.GetValueOrDefault())
            {
                IHorizontalCrs localCrs = crs.HorizontalCrs;
                // Maps from the CRS picked in the wizard into the working geographic CRS, the
                // frame that every imported node is stored in.
                IReprojector reprojectorToLocal = ReprojectorFactory.CreateFromCrs(localCrs, Geodesy.Instance.Working.SourceGeographic2DCrs, Geodesy.Instance);

                // ImportFromRln treats every coordinate as projected X/Y, whatever kind of CRS was
                // chosen.
                var importedSurveyLines = ImportFromRln(fileName, localCrs.CrsCode, reprojectorToLocal);
                surveyLines.AddRange(importedSurveyLines);
            }

            return surveyLines;
        }

        public static List<SurveyLine> WinFrogPtsImportWizard(string fileName)
        {
            var wizardWindow = IoC.Get<WizardWindow>();
            wizardWindow.DisplayName = "Import WinFrog PTS";

            var crs = new SelectCrsViewModel();
            crs.DisplayName = "CRS for " + fileName;            

            wizardWindow.AddPages(crs);

            var result = DialogHelper.ShowDialog(wizardWindow, null, new Dictionary<string, object> { { "SizeToContent", SizeToContent.WidthAndHeight } });
            var surveyLines = new List<SurveyLine>();

            // Same handling as the RLN wizard: only an explicit true from the dialog runs the
            // import.
            if (result.GetValueOrDefault())
            {
                IHorizontalCrs localCrs = crs.HorizontalCrs;
                IReprojector reprojectorToLocal = ReprojectorFactory.CreateFromCrs(localCrs, Geodesy.Instance.Working.SourceGeographic2DCrs, Geodesy.Instance);

                var importedSurveyLines = ImportFromWinFrogPts(fileName, localCrs.CrsCode, reprojectorToLocal);
                surveyLines.AddRange(importedSurveyLines);
            }

            return surveyLines;
        }

        /// <summary>
        /// Parses a comma-separated PTS file. A record whose first field is 0 opens a new line,
        /// with the name in field 1 and an optional packed colour in field 7. A record whose first
        /// field is 1 adds a node, with latitude, longitude and depth in fields 1 to 3. Records
        /// with any other first field are ignored, and a line whose nodes fail IsValid is not
        /// returned.
        /// </summary>
        public static IReadOnlyList<SurveyLine> ImportFromWinFrogPts(string fileName, int inputCrsCode, IReprojector reprojectorToLocal)
        {
            var result = new List<SurveyLine>();
            SurveyLine surveyLine = null;
            var nodes = new List<Node>();

            using (StreamReader reader = new StreamReader(fileName))
            {
                // Every imported line gets the file name without extension as its category; for
                // example, block1.pts gives block1.
                string category = Path.GetFileNameWithoutExtension(fileName);

                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }

                    string[] records = line.Split(',');
                    if (records.Length >= 1)
                    {
                        switch (records[0])
                        {
                            case "0":
                                {
                                    // Closes the previous line before starting the next one. A
                                    // header that directly follows another header replaces the
                                    // earlier line, which has no nodes and so is never added.
                                    if (surveyLine != null && nodes.Any())
                                    {
                                        surveyLine.SetNodes(nodes);

                                        if (surveyLine.IsValid)
                                        {
                                            result.Add(surveyLine);
                                        }

                                        nodes.Clear();
                                    }

                                    Color colour = Colors.YellowGreen;

                                    // Field 7 is an integer packing red, green and blue into bits
                                    // 16–23, 8–15 and 0–7. For example, 0x12AB34 gives red 0x12,
                                    // green 0xAB and blue 0x34. A missing or non-integer field
                                    // keeps YellowGreen.
                                    if (records.Length > 7 && int.TryParse(records[7], out int rgb))
                                    {
                                        byte red = (byte)((rgb >> 16) & 0xFF);
                                        byte green = (byte)((rgb >> 8) & 0xFF);
                                        byte blue = (byte)(rgb & 0xFF);

                                        colour = Color.FromRgb(red, green, blue);
                                    }

                                    // A header needs at least two fields, since the name is read
                                    // from records[1].
                                    surveyLine = new SurveyLine(colour)
                                    {
                                        Name = records[1],
                                        Category = category
                                    };
                                }
                                break;

                            case "1":
                                {
                                    // Node records that appear before the first header are
                                    // skipped, because no line exists yet to own them.
                                    if (surveyLine != null)
                                    {
                                        var node = new Node();

                                        // Latitude and longitude are parsed with the invariant
                                        // culture, so a dot is the decimal separator. If either
                                        // parse fails, the node is still added but carries no
                                        // position.
                                        if (double.TryParse(records[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double latitude) &&
                                            double.TryParse(records[2], NumberStyles.Float, CultureInfo.InvariantCulture, out double longitude))
                                        {
                                            var geographic = new Geographic2D(Latitude.FromDegrees(latitude), Longitude.FromDegrees(longitude));
                                            // The cast assumes the reprojector returns a
                                            // Geographic2D, as it targets a geographic CRS.
                                            var localGeographic = (Geographic2D)reprojectorToLocal.Reproject(geographic);

                                            node.Geographic2D = localGeographic;
                                        }

                                        // Depth comes from field 3 and is assigned only when the
                                        // parsed Length reports IsValid; otherwise the node keeps
                                        // its default depth.
                                        var depth = Length.Parse(records[3], CultureInfo.InvariantCulture);
                                        if (depth.IsValid)
                                        {
                                            node.Depth = depth;
                                        }

                                        nodes.Add(node);
                                    }
                                }
                                break;
                        }
                    }
                }

                // Flushes the final line, which has no following header to trigger the flush
                // inside the loop.
                if (surveyLine != null && nodes.Any())
                {
                    surveyLine.SetNodes(nodes);

                    if (surveyLine.IsValid)
                    {
                        result.Add(surveyLine);
                    }

                    nodes.Clear();
                }
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Runs without a wizard: coordinates are taken as WGS84 and reprojected straight to the
        /// working CRS.
        /// </summary>
        public static List<SurveyLine> MBSystemsRteImportWizard(string fileName)
        {
            var surveyLines = new List<SurveyLine>();

            var wgs84 = Geodesy.Instance.WGS84;
            IReprojector reprojectorToLocal = ReprojectorFactory.CreateFromCrs(wgs84, Geodesy.Instance.Working.SourceGeographic2DCrs, Geodesy.Instance);

            var importedSurveyLines = ImportFromMbSystemRte(fileName, wgs84.CrsCode, reprojectorToLocal);
            surveyLines.AddRange(importedSurveyLines);

            return surveyLines;
        }

        /// <summary>
        /// Reference: https://www.mbari.org/products/research-software/mb-system/
        /// </summary>
        private static Color ParseMbSystemColor(int value)
        {
            // Maps colour indices 0 to 7 to fixed colours; any other value, including negative
            // ones, falls through to Orange.
            switch (value)
            {
                case 0: return Colors.Black;
                case 1: return Colors.White;
                case 2: return Colors.Red;
                case 3: return Colors.Yellow;
                case 4: return Colors.Green;
                case 5: return Colors.LightSeaGreen;
                case 6: return Colors.Blue;
                case 7: return Colors.Purple;
            }

            return Colors.Orange;
        }

        /// <summary>
        /// Parses an MB-System route file. Lines starting with # are skipped. A line starting with
        /// "&gt; ## STARTROUTE" that has at least five comma fields opens a new line, with the
        /// colour index in field 1 and the name in field 4. Every other line is treated as a node
        /// record.
        /// </summary>
        public static IReadOnlyList<SurveyLine> ImportFromMbSystemRte(string fileName, int inputCrsCode, IReprojector reprojectorToLocal)
        {
            var result = new List<SurveyLine>();
            SurveyLine surveyLine = null;
            var nodes = new List<Node>();

            using (StreamReader reader = new StreamReader(fileName))
            {
                string category = Path.GetFileNameWithoutExtension(fileName);

                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }

                    // The STARTROUTE marker begins with ">", so it gets past this comment filter
                    // to the header check below.
                    if (!line.StartsWith("#"))
                    {
                        if (line.StartsWith("> ## STARTROUTE"))
                        {
                            string[] records = line.Split(',');
                            // A header with fewer than five fields is ignored completely, so the
                            // node records after it are added to the previous line.
                            if (records.Length >= 5)
                            {
                                if (surveyLine != null && nodes.Any())
                                {
                                    surveyLine.SetNodes(nodes);

                                    if (surveyLine.IsValid)
                                    {
                                        result.Add(surveyLine);
                                    }

                                    nodes.Clear();
                                }

                                // SlateBlue is kept when field 1 is not an integer; an integer
                                // outside 0 to 7 becomes Orange through ParseMbSystemColor.
                                Color colour = Colors.SlateBlue;

                                if (int.TryParse(records[1], out int value))
                                {
                                    colour = ParseMbSystemColor(value);
                                }

                                surveyLine = new SurveyLine(colour)
                                {
                                    Name = records[4],
                                    Category = category
                                };
                            }
                        }
                        else
                        {
                            // Record is a node.
                            string[] records = line.Split(',');
                            // A node record needs at least four fields, and records whose fourth
                            // field is exactly "0" are skipped.
                            if ((records.Length >= 4) &&
                                (records[3] != "0"))
                            {
                                if (surveyLine != null)
                                {
                                    var node = new Node();

                                    // Field order is longitude first here: field 0 is longitude
                                    // and field 1 latitude, the reverse of PTS. If either parse
                                    // fails, the node is still added without a position.
                                    if (double.TryParse(records[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double latitude) &&
                                        double.TryParse(records[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double longitude))
                                    {
                                        var geographic = new Geographic2D(Latitude.FromDegrees(latitude), Longitude.FromDegrees(longitude));
                                        var localGeographic = (Geographic2D)reprojectorToLocal.Reproject(geographic);

                                        node.Geographic2D = localGeographic;
                                    }

                                    // Depth is read from field 2 and kept only when IsValid.
                                    var depth = Length.Parse(records[2], CultureInfo.InvariantCulture);
                                    if (depth.IsValid)
                                    {
                                        node.Depth = depth;
                                    }

                                    nodes.Add(node);
                                }
                            }
                        }
                    }
                }

                // Flushes the last route, which no later header would close.
                if (surveyLine != null && nodes.Any())
                {
                    surveyLine.SetNodes(nodes);

                    if (surveyLine.IsValid)
                    {
                        result.Add(surveyLine);
                    }

                    nodes.Clear();
                }

                return result.AsReadOnly();
            }
        }

        /// <summary>
        /// Reads an optional .prj file beside the shapefile as WKT to preset the CRS page, and
        /// lists the DBF attribute names for the name page. Imports only when the wizard returns
        /// true.
        /// </summary>
        public static List<SurveyLine> ShpImportWizard(string fileName)
        {
            WizardWindow wizard = IoC.Get<WizardWindow>();
            wizard.DisplayName = "Import " + fileName;

            // For example, roads.shp becomes roads.prj; when that file is absent, wkt stays null
            // and the CRS page gets nothing to preset.
            string prjFile = Path.ChangeExtension(fileName, "prj");

            string wkt = null;
            if (File.Exists(prjFile))
            {
                wkt = File.ReadAllText(prjFile);
            }

            var crs = new SelectCrsViewModel(wkt);
            crs.DisplayName = "CRS for " + fileName;

            var names = GeometryHelpers.ReadShapeFileDbfFeatureNames(fileName).ToList();

            var attributeName = new NameAttributeViewModel(names);

            wizard.AddPages(crs, attributeName);

            var result = DialogHelper.ShowDialog(wizard, null, new Dictionary<string, object> { { "SizeToContent", SizeToContent.WidthAndHeight } });
            var surveyLines = new List<SurveyLine>();

            if (result.GetValueOrDefault())
            {
                IHorizontalCrs localCrs = crs.HorizontalCrs;
                IReprojector reprojectorToLocal = ReprojectorFactory.CreateFromCrs(localCrs, Geodesy.Instance.Working.SourceGeographic2DCrs, Geodesy.Instance);

                // IsProjcted2D of the chosen CRS decides whether vertices are read as projected
                // X/Y or as geographic longitude/latitude.
                var importedSurveyLines = ImportFromShp(fileName, localCrs.CrsCode, attributeName.Attribute, localCrs.IsProjcted2D, reprojectorToLocal);
                surveyLines.AddRange(importedSurveyLines);
            }

            return surveyLines;
        }

        public static List<SurveyLine> ImportFromShp(string filename, int inputCrsCode, string nameFeatureKey, bool inputIsProjected, IReprojector reprojectorToLocal)
        {
            var features = GeometryHelpers.ReadShpFileFeatures(filename);

            var surveyLines = new List<SurveyLine>();

            // index starts at 1 and advances for every feature, skipped ones included, so each
            // default name reflects the feature's position in the file.
            int index = 1;
            foreach (IFeature feature in features)
            {
                var surveyLine = GetSurveyLine(feature, nameFeatureKey, inputCrsCode, inputIsProjected, reprojectorToLocal, filename, index);
                if (surveyLine != null)
                {
                    surveyLines.Add(surveyLine);
                }

                index++;
            }

            return surveyLines;
        }

        public static List<SurveyLine> ImportFromRln(string fileName, int inputCrsCode, IReprojector reprojectorToLocal)
        {
            // RLN features are named from the Line_Name attribute; every feature gets index 0, so
            // unnamed features all share the same default name.
            const string nameFeatureKey = "Line_Name";

            var surveyLines = new List<SurveyLine>();
            var features = GeometryHelpers.ReadRlnFeatures(fileName, nameFeatureKey);

            foreach (var feature in features)
            {
                var surveyLine = GetSurveyLine(feature, nameFeatureKey, inputCrsCode, true, reprojectorToLocal, fileName, 0);
                if (surveyLine != null)
                {
                    surveyLines.Add(surveyLine);
                }
            }

            return surveyLines;
        }

        /// <summary>
        /// Returns null for empty geometry and for every type other than LineString, so
        /// MultiLineString and polygon features are not imported.
        /// </summary>
        private static SurveyLine GetSurveyLine(IFeature feature, string nameFeatureKey, int inputCrsCode, bool inputIsProjected, IReprojector reprojectorToLocal, string fileName, int index)
        {
            var geometry = feature.Geometry;
            if (geometry.IsEmpty)
            {
                return null;
            }

            // Default name, used when no attribute applies. For example, file a.shp with index 3
            // gives "Import Line a.shp 3"; fileName is used as passed, so the name may include a
            // directory.
            string lineName = string.Format("Import Line {0} {1}", fileName, index);

            // The attribute replaces the default only when a key is set, is not the literal
            // "None", and exists on this feature; a null attribute value keeps the default.
            if (!string.IsNullOrWhiteSpace(nameFeatureKey) && nameFeatureKey != "None" && feature.Attributes.Exists(nameFeatureKey))
            {
                lineName = feature.Attributes[nameFeatureKey]?.ToString() ?? lineName;
            }

            switch (geometry.OgcGeometryType)
            {
                case OgcGeometryType.LineString:
                    {
                        var lineString = geometry as LineString;
                        if (lineString != null)
                        {
                            return GetSurveyLine(lineName, lineString, inputCrsCode, inputIsProjected, reprojectorToLocal);
                        }
                    }
                    break;
            }

            return null;
        }

        /// <summary>
        /// Builds one node per vertex, in vertex order, each reprojected into the working CRS; the
        /// line gets no colour and no category.
        /// </summary>
        private static SurveyLine GetSurveyLine(string lineName, LineString lineString, int inputCrsCode, bool inputIsProjected, IReprojector reprojectorTolocal)
        {
            var nodes = new List<Node>();

            foreach (NetTopologySuite.Geometries.Coordinate coordinate in lineString.Coordinates)
            {
                if (inputIsProjected)
                {
                    // Projected input: X then Y are tagged with the input CRS code, so the
                    // reprojector knows the source frame.
                    var coordinateToReproject = new Projected2D(coordinate.X, coordinate.Y) { CrsCode = inputCrsCode };
                    var localPosition = (Geographic2D)reprojectorTolocal.Reproject(coordinateToReproject);

                    var node = new Node() { Geographic2D = localPosition };
                    nodes.Add(node);
                }
                else
                {
                    // Geographic input: NetTopologySuite stores longitude in X and latitude in Y,
                    // so they are swapped for the latitude-first constructor.
                    var coordinateToReproject = new Geographic2D(coordinate.Y, coordinate.X) { CrsCode = inputCrsCode };
                    var localPosition = (Geographic2D)reprojectorTolocal.Reproject(coordinateToReproject);

                    var node = new Node() { Geographic2D = localPosition };
                    nodes.Add(node);
                }
            }

            // No IsValid check is made here; callers add every non-null result, whatever its node
            // count.
            var surveyLine = new SurveyLine((Color?)null) { Name = lineName };
            surveyLine.SetNodes(nodes);

            return surveyLine;
        }
    }
}
