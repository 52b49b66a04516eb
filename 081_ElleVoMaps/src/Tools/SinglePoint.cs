/*
 * Draws one plus-shaped point on a tools layer and offers a context menu for copying its
 * coordinate. The constructor creates the symbol with the brush from the map's GetContrastingBrush
 * and adds it to the layer at once. The symbol is only positioned and drawn when UpdatePoint runs
 * after MapPoint is set. The coordinate used by the display and the menu is projected from
 * MapPoint again on each use. DoDelete removes the symbol and raises Deleted, while Dispose
 * removes it and clears the map's coordinate display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModels;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Menu.ViewModels;
using ElleVo.NavViewCore;
using System.ComponentModel.Composition;
using System.Windows;
using ElleVo.Common.Extensions;
using ElleVo.Geodetics.Extensions;
using ElleVo.Modules.Menu;

namespace ElleVo.Maps.Tools
{
    internal class SinglePoint : ISelectable, IDisposable
    {
        private readonly MapSymbolEntity pointEntity;

        public SinglePoint(ToolsLayer toolsLayer)
        {
            ToolsLayer = toolsLayer;

            var markerBrush = toolsLayer.Map.GetContrastingBrush();
            pointEntity = new MapSymbolEntity(toolsLayer.Map)
            {
                Geometry = GeometrySymbol.Plus,
                SymbolSize = 14.0,
                Stroke = markerBrush,
                MinimumScale = 0.0,
                ISelectable = this
            };

            toolsLayer.AddVisual(pointEntity);
        }

        protected ToolsLayer ToolsLayer
        {
            get;
        }

        public Point MapPoint
        {
            get;
            set;
        }

        /// <summary>
        /// Recomputed from MapPoint on every read, so it always follows the latest MapPoint.
        /// </summary>
        private Projected2D PointCoordinate => Projection.MapToReal(MapPoint).ToProjected2D();

        /// <summary>
        /// Raised when the point has been deleted from the map.
        /// </summary>
        public event EventHandler<EventArgs> Deleted;

        /// <summary>
        /// Must follow setting MapPoint: it moves the symbol there, redraws it and shows the
        /// projected coordinate on the map.
        /// </summary>
        public void UpdatePoint()
        {
            pointEntity.Origin = MapPoint;
            pointEntity.Render();

            ToolsLayer.Map.UpdateDisplayCoordinate(PointCoordinate);
        }

        public Projected2D MousePosition
        {
            get;
            set;
        }

        #region ISelectable
        
        /// <summary>
        /// Builds a new menu on every read: a Point entry whose only child is the Copy to submenu.
        /// </summary>
        public IMenu ContextMenu
        {
            get
            {
                var menu = new MenuViewModel();
                menu.Add(new MenuItemBase[] { new MenuItem("Point") { Children = { OtherMenuItem } } });
                return menu;
            }
        }

        private StandardMenuItem OtherMenuItem
        {
            get
            {
                // The Clipboard entry exists only when SecurityViewModel.HidePosition is false;
                // without it and without coordinate consumers the submenu is empty.
                var otherMenuItem = new MenuItem("Copy to");
                {
                    if (!SecurityViewModel.HidePosition)
                    {
                        otherMenuItem.Add(
                            new MenuItemBase[] { new MenuItem("Clipboard", CopyToClipboard) });
                    }
                }

                // Each IAcceptCoordinates from IoC becomes menu items bound to the coordinate
                // projected at menu-building time.
                var acceptCoordinates = IoC.GetAll<IAcceptCoordinates>()
                    .ToMenuItem(PointCoordinate);

                foreach (var acceptCoordinate in acceptCoordinates)
                    otherMenuItem.Add(new MenuItemBase[] { acceptCoordinate });

                return otherMenuItem;
            }
        }

        private IEnumerable<IResult> CopyToClipboard()
        {
            // The coordinate is read when the result executes, not when the menu was built.
            yield return new LambdaResult(c => PointCoordinate.ToClipboard());
        }

        private IEnumerable<IResult> Delete()
        {
            DoDelete();
            yield break;
        }

        /// <summary>
        /// Removes the symbol, re-renders the layer and raises Deleted; unlike Dispose it leaves
        /// the coordinate display in place.
        /// </summary>
        protected virtual void DoDelete()
        {
            ToolsLayer.DeleteVisual(pointEntity);
            ToolsLayer.Render();

            Deleted?.Invoke(this, EventArgs.Empty);
        }

        public void CancelCurrentOperation()
        {
        }
        #endregion

        /// <summary>
        /// Removes the symbol without re-rendering the layer and clears the map's coordinate
        /// display.
        /// </summary>
        public virtual void Dispose()
        {
            if (pointEntity != null)
            {
                ToolsLayer.DeleteVisual(pointEntity);
                ToolsLayer.Map.ClearDisplayCoordinate();
            }
        }
    }
}
