/*
 * Builds the map context menu for one offset location. The menu holds a submenu titled with the
 * location's name, with history commands and a guidance submenu. The whole menu is rebuilt each
 * time ContextMenu is read, so its labels follow the location's current IsHistoryEnabled state.
 * Each menu action is a Caliburn.Micro IResult coroutine. The history actions change the location
 * directly and yield nothing, while Track yields a dialog for the framework to show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Guidance.Models;
using ElleVo.Guidance.ViewModels;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Menu.ViewModels;
using ElleVo.Vehicles.Models;

namespace ElleVo.Vehicles.ViewModels
{
    internal class SelectableOffsetLocation : Maps.ISelectable
    {        
        /// <summary>
        /// The wrapped location whose name, history flag, id and guidance body drive every menu
        /// item; it is set once in the constructor.
        /// </summary>
        private OffsetLocation offsetLocation;
        public SelectableOffsetLocation(OffsetLocation offsetLocaiton)
        {            
            this.offsetLocation = offsetLocaiton;
        }

        public IMenu ContextMenu
        {
            get
            {
                var offsetMenu = new MenuItem(this.offsetLocation.Name);               
                // Only one toggle item is shown at a time: "Disable history" while history is on,
                // "Enable history" while it is off.
                if (this.offsetLocation.IsHistoryEnabled)
                {
                    offsetMenu.Children.Add(new MenuItem("Disable history", DisableHistory));
                }
                else
                {
                    offsetMenu.Children.Add(new MenuItem("Enable history", EnableHistory));
                }
                
                // "Clear history" appears only while history is enabled, and CanClearHistory
                // applies the same condition as its enable check.
                if (this.offsetLocation.IsHistoryEnabled)
                {
                    offsetMenu.Children.Add(new MenuItem("Clear history", ClearHistory, CanClearHistory));
                }

                offsetMenu.Children.Add(GuidanceMenu);

                var contextMenu = new MenuViewModel();
                contextMenu.Add(offsetMenu);                                              

                return contextMenu;
                
            }
        }

        /// <summary>
        /// Rebuilt on every read: a fixed "New" item plus one item for each existing guidance
        /// calculation from or to this location, and each of those opens that guidance's edit
        /// dialog.
        /// </summary>
        public MenuItem GuidanceMenu
        {
            get
            {
                var mainMenu = new MenuItem("Guidance");

                mainMenu.Children.Add(new MenuItem("New", Track));

                // The guidance service takes a collection of ids, so the single location id is
                // wrapped in a one-element list.
                var list = new List<Guid> { this.offsetLocation.Id };
                // The Select is deferred, so the projection into MenuItems runs once for Any and
                // again when AddRange enumerates it.
                var guidancesTo = IoC.Get<UserGuidanceService>().FindExistingGuidanceCalculationsFromOrTo(list).Select(s => new MenuItem(s.Name, s.EditDialog));
                if (guidancesTo.Any())
                {
                    mainMenu.Children.AddRange(guidancesTo);
                }

                return mainMenu;
            }
        }

        public Common.Coordinates.Projected2D MousePosition
        {
            get; set;
        }

        /// <summary>
        /// Opens the guidance wizard with this location's guidance body preselected as the starting
        /// item.
        /// </summary>
        private IEnumerable<IResult> Track()
        {
            var viewModel = new GuidanceWizardViewModel
            {
                SelectedFromItem = offsetLocation.GuidanceBody
            };
            yield return Show.ScreenDialog(viewModel);
        }
        

        private bool CanEdit()
        {
            return Security.IsSupervisor; 
        }

        /// <summary>
        /// The body runs only when the framework enumerates the coroutine; yield break then ends it
        /// with no result to process.
        /// </summary>
        private IEnumerable<IResult> ClearHistory()
        {
            this.offsetLocation.ClearHistory();
            yield break;
        }

        private bool CanClearHistory()
        {
            return this.offsetLocation.IsHistoryEnabled;
        }
       
        /// <summary>
        /// Turns history on for the location; the next ContextMenu read then offers "Disable
        /// history" and "Clear history".
        /// </summary>
        private IEnumerable<IResult> EnableHistory()
        {
            this.offsetLocation.ToggleHistory(true);
            yield break;
        }

        private IEnumerable<IResult> DisableHistory()
        {
            this.offsetLocation.ToggleHistory(false);
            yield break;
        }
    }
}
