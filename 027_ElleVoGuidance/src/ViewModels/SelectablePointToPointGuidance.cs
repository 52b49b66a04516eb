/*
 * Adapts a point-to-point guidance to the map's selection interface and supplies its context menu.
 * Each read of ContextMenu builds a new menu from the exported guidance processors, recursing into
 * their children. Choosing an item passes the guidance's 3D result line to that processor.
 */
#region Using Directives

using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using System.Collections.Generic;
using System.Windows;
using ElleVo.Maps;
using ElleVo.Guidance.Calculations;
using Caliburn.Micro;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Menu.Models;
using ElleVo.NavViewCore;

#endregion

namespace ElleVo.Guidance.ViewModels
{
    class SelectablePointToPointGuidance : ISelectable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SelectablePointToPointGuidance class.
        /// </summary>
        public SelectablePointToPointGuidance(PointToPointGuidance waypoint)
        {
            guidance = waypoint;
        }

        #endregion

        #region Fields

        private readonly PointToPointGuidance guidance;

        #endregion

        #region Properties

        public IMenu ContextMenu
        {
            get 
            {
                // Processors are fetched on every read, so the menu lists those registered at that
                // moment.
                var commands = IoC.GetAll<IProcessGuidanceObject>();
                
                var toRet = new Modules.Menu.ViewModels.MenuViewModel();
                {
                    foreach (var command in commands)
                        toRet.Add(GetMenuItem(command));
                }
                return toRet;
            }
        }

        private MenuItem<IProcessGuidanceObject> GetMenuItem(IProcessGuidanceObject item)
        {
            // Each item's label is the processor name followed by the guidance name, and its
            // children are added recursively to any depth.
            var toRet = new MenuItem<IProcessGuidanceObject>(item.Name + " "+guidance.Name, s => CreateExclusionRegion( item), item);
            foreach (var child in item.Children)
                toRet.Add(GetMenuItem(child));

            return toRet;
        }

        private bool CanEdit()
        {
            return true;
        }

        #endregion

        public Projected2D MousePosition { get; set; }

        private IEnumerable<IResult> CreateExclusionRegion(IProcessGuidanceObject processor)
        {
            // The guidance's 3D result line is handed to the processor, and whatever Process
            // returns is passed back unchanged.
            return processor.Process(guidance.GuidanceResult3DLine);
        }
    }
}
