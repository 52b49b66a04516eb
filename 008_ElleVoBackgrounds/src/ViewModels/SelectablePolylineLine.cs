/*
 * Makes a polyline entity selectable. Each time ContextMenu is read, it builds a new menu with a
 * single "Convert polyline to" submenu filled from the polyline's own BuildMenu items.
 */
using ElleVo.Common.Cad;
using ElleVo.Common.Coordinates;
using ElleVo.Maps;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Menu.ViewModels;
using ElleVo.NavViewCore;
using System;

namespace ElleVo.Backgrounds.ViewModels
{
    class SelectablePolylineLine : ISelectable
    {
        private readonly PolylineEntity polyline;

        public SelectablePolylineLine(PolylineEntity polyline)
        {
            this.polyline = polyline;
        }

        public IMenu ContextMenu
        {
            get
            {
                // Built anew on each get, so no menu object is shared between reads.
                var menu = new MenuViewModel();
                var convertMenu = new MenuItem("Convert polyline to");
                var menuItems = polyline.BuildMenu();
                foreach (var item in menuItems)
                    convertMenu.Add(item);

                menu.Add(convertMenu);

                return menu;
            }
        }

        public Projected2D MousePosition { get; set; }
    }
}
