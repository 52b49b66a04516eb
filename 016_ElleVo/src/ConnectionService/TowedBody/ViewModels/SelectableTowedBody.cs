/*
 * Wraps a towed body and its map so they can be selected and offer a context menu. The menu is
 * built afresh on each read of ContextMenu and holds a single Edit item. MousePosition is set from
 * outside and is kept in projected coordinates.
 */
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Menu.ViewModels;
using System.Collections.Generic;

namespace ElleVo.ConnectionService.TowedBody.ViewModels
{
    internal class SelectableTowedBody : ISelectable
    {
        public SelectableTowedBody(Models.TowedBody towedBody, Map map)
        {
            this.towedBody = towedBody;
            this.map = map;
        }

        private readonly Models.TowedBody towedBody;
        private readonly Map map;

        public IMenu ContextMenu
        {
            get
            {
                MenuViewModel menu = new MenuViewModel();
                menu.Add(new MenuItem("Edit", Edit));

                return menu;
            }
        }

        public Projected2D MousePosition { get; set; }

        private IEnumerable<IResult> Edit()
        {
            yield break;
        }

        private IEnumerable<IResult> SetInitialHeading()
        {
            towedBody.SetInitialHeading(MousePosition.ToGeographic2D());
            yield break;
        }

        private bool CanSetInitialHeading()
        {
            return !towedBody.CanInitializeHeading;
        }
    }
}
