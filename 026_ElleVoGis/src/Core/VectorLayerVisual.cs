/*
 * Draws a vector layer and builds a menu from the features found near MousePosition. The
 * ContextMenu getter and ShowDetails both look features up at that position, so it has to be set
 * before either runs. The menu offers a details table and, for each nearby line feature,
 * conversion entries built from a polyline entity.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Cad;
using ElleVo.Common.Coordinates;
using ElleVo.Framework.Results;
using ElleVo.Gis.ViewModels;
using ElleVo.Maps;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Menu.ViewModels;
using ElleVo.NavViewCore;
using NetTopologySuite.Geometries;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Gis.Core
{
    /// <summary>
    /// Vector layer visual that supports interaction (selection and context menu)
    /// </summary>
    internal class VectorLayerVisual : DrawingVisual, ISelectable
    {
        public VectorLayerVisual(VectorLayer vectorLayer)
        {
            VectorLayer = vectorLayer;
        }

        // The underlying vector layer
        public VectorLayer VectorLayer { get; }

        #region ISelectable

        // Projected position under the mouse
        public Projected2D MousePosition { get; set; }

        // Builds a context menu for this visual
        IMenu ISelectable.ContextMenu
        {
            // Returns an empty menu when positions are hidden, null when no feature lies near the
            // mouse, and otherwise the layer's submenu.
            get
            {
                var menu = new MenuViewModel();

                // Bypass displaying position when security policy hides position
                if (SecurityViewModel.HidePosition)
                {
                    return menu;
                }

                var child0 = new MenuItem(VectorLayer.LayerName);
                child0.Children.Add(new MenuItem("Details", () => ShowDetails()));
                menu.Add(child0);

                // Attempt to find up to 'limit' nearby features
                const int limit = 20;
                // At most 20 features are fetched; if none are found, the Details entry added
                // above is discarded along with the menu.
                var features = VectorLayer.FindFeatures(MousePosition, limit);
                if (features == null || features.Count == 0)
                {
                    return null;
                }

                for (int i = 0; i < features.Count; i++)
                {
                    var feature = features[i];
                    // Geometry passes through ToTarget before the type test, and its converted
                    // coordinates feed the polyline.
                    var testGeometry = VectorLayer.VectorGisLayer.ToTarget(feature.Geometry);

                    // If the geometry is a LineString, offer conversion menu items
                    if (testGeometry is LineString)
                    {
                        var entity = new PolylineEntity(
                        (testGeometry as LineString).Coordinates.Select(c => new PolylineNode(c.X, c.Y)).ToList(), false);
                        // Each line feature adds its own submenu with this same heading, so two
                        // nearby lines give two such entries.
                        var convertMenu = new MenuItem("Convert LineString to");

                        foreach (var menuItem in entity.BuildMenu())
                        {
                            convertMenu.Add(menuItem);
                        }
                        child0.Children.Add(convertMenu);
                    }
                }
                return menu;
            }
        }

        /// <summary>
        /// As an iterator, the body runs only when the sequence is enumerated, so the ten-feature
        /// lookup uses MousePosition at that moment, not when the menu was built.
        /// </summary>
        private IEnumerable<IResult> ShowDetails()
        {
            const int recordCount = 10;
            var vm = new FeatureDataTableViewModel(VectorLayer.FindFeatures(MousePosition, recordCount))
            {
                DisplayName = VectorLayer.LayerName
            };

            // Opens the table as a resizable window owned by the main window, 800 wide, sized to
            // its content's height and kept off the taskbar.
            yield return Show.Screen(vm, null, new Dictionary<string, object>
            {
                { "ShowInTaskbar", false },
                { "SizeToContent", SizeToContent.Height },
                { "Width", 800 },
                { "ResizeMode", ResizeMode.CanResize },
                { "Owner", Application.Current.MainWindow }
            });
        }
        #endregion
    }
}
