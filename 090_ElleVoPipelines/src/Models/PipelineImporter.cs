using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.NetTopologySuite;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Routes;
using ElleVo.NavViewCore.Routes.ViewModels;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using Coordinate = NetTopologySuite.Geometries.Coordinate;

namespace ElleVo.Pipelines.Models
{
    /// <summary>
    /// Reads pipeline routes from NaviPac RLN files and ESRI shapefiles, as the survey lines'
    /// importer reads its lines: the user picks the file's CRS (and for shapefiles the name
    /// attribute) and the nodes are reprojected into the working geographic CRS.
    /// </summary>
    internal static class PipelineImporter
    {
        /// <summary>
        /// Returns an empty list when the wizard is cancelled or closed.
        /// </summary>
        public static List<Route> RlnImportWizard(string fileName)
        {
            var wizardWindow = IoC.Get<WizardWindow>();
            wizardWindow.DisplayName = "Import RLN Pipelines";

            var crs = new SelectCrsViewModel();
            crs.DisplayName = "CRS for " + fileName;

            wizardWindow.AddPages(crs);

            var result = DialogHelper.ShowDialog(wizardWindow, null, new Dictionary<string, object> { { "SizeToContent", SizeToContent.WidthAndHeight } });
            var routes = new List<Route>();

            if (result.GetValueOrDefault())
            {
                IHorizontalCrs localCrs = crs.HorizontalCrs;
                IReprojector reprojectorToLocal = ReprojectorFactory.CreateFromCrs(localCrs, Geodesy.Instance.Working.SourceGeographic2DCrs, Geodesy.Instance);

                routes.AddRange(ImportFromRln(fileName, localCrs.CrsCode, reprojectorToLocal));
            }

            return routes;
        }

        /// <summary>
        /// An adjacent .prj file, if present, preselects the CRS. Returns an empty list when the
        /// wizard is cancelled or closed.
        /// </summary>
        public static List<Route> ShpImportWizard(string fileName)
        {
            WizardWindow wizard = IoC.Get<WizardWindow>();
            wizard.DisplayName = "Import " + fileName;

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
            var routes = new List<Route>();

            if (result.GetValueOrDefault())
            {
                IHorizontalCrs localCrs = crs.HorizontalCrs;
                IReprojector reprojectorToLocal = ReprojectorFactory.CreateFromCrs(localCrs, Geodesy.Instance.Working.SourceGeographic2DCrs, Geodesy.Instance);

                routes.AddRange(ImportFromShp(fileName, localCrs.CrsCode, attributeName.Attribute, localCrs.IsProjcted2D, reprojectorToLocal));
            }

            return routes;
        }

        private static List<Route> ImportFromShp(string fileName, int inputCrsCode, string nameFeatureKey, bool inputIsProjected, IReprojector reprojectorToLocal)
        {
            var routes = new List<Route>();

            // The index counts every feature, skipped ones included, so default names follow the
            // feature order in the file.
            int index = 1;
            foreach (IFeature feature in GeometryHelpers.ReadShpFileFeatures(fileName))
            {
                var route = GetRoute(feature, nameFeatureKey, inputIsProjected, inputCrsCode, reprojectorToLocal, fileName, index);
                if (route != null)
                {
                    routes.Add(route);
                }

                index++;
            }

            return routes;
        }

        private static List<Route> ImportFromRln(string fileName, int inputCrsCode, IReprojector reprojectorToLocal)
        {
            const string nameFeatureKey = "Line_Name";

            var routes = new List<Route>();

            int index = 1;
            foreach (var feature in GeometryHelpers.ReadRlnFeatures(fileName, nameFeatureKey))
            {
                // RLN coordinates are always projected.
                var route = GetRoute(feature, nameFeatureKey, true, inputCrsCode, reprojectorToLocal, fileName, index);
                if (route != null)
                {
                    routes.Add(route);
                }

                index++;
            }

            return routes;
        }

        /// <summary>
        /// Only single LineString features give a route; "None" as the name attribute keeps the
        /// generated name.
        /// </summary>
        private static Route GetRoute(IFeature feature, string nameFeatureKey, bool inputIsProjected, int inputCrsCode, IReprojector reprojectorToLocal, string fileName, int index)
        {
            var lineString = feature.Geometry as LineString;
            if (lineString == null || lineString.IsEmpty)
            {
                return null;
            }

            string name = string.Format("Import Pipeline {0} {1}", Path.GetFileNameWithoutExtension(fileName), index);
            if (!string.IsNullOrWhiteSpace(nameFeatureKey) && nameFeatureKey != "None")
            {
                name = (string)feature.Attributes[nameFeatureKey];
            }

            var nodes = new List<Node>();
            foreach (Coordinate coordinate in lineString.Coordinates)
            {
                // NetTopologySuite keeps longitude in X and latitude in Y.
                var position = inputIsProjected
                    ? reprojectorToLocal.Reproject(new Projected2D(coordinate.X, coordinate.Y) { CrsCode = inputCrsCode })
                    : reprojectorToLocal.Reproject(new Geographic2D(coordinate.Y, coordinate.X) { CrsCode = inputCrsCode });

                nodes.Add(new Node { Geographic2D = (Geographic2D)position });
            }

            var route = new Route { Name = name };
            route.SetNodes(nodes);
            return route;
        }
    }
}
