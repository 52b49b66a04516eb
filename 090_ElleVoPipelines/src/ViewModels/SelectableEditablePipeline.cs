/*
 * Offers a single Insert context-menu entry for a pipeline being edited. The map sets
 * MousePosition, and choosing Insert passes that position to the view model's InsertNode.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Framework.Results;
using ElleVo.Maps;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Menu.ViewModels;
using Caliburn.Micro;
using System.Collections.Generic;
using System.Windows;
using Point = System.Windows.Point;

namespace ElleVo.Pipelines.ViewModels
{
    internal class SelectableEditablePipeline : Maps.ISelectable
    {
        PipelineViewModel pipelineViewModel;

        public SelectableEditablePipeline(PipelineViewModel pipelineViewModel)
        {
            this.pipelineViewModel = pipelineViewModel;
        }

        #region ISelectable

        public IMenu ContextMenu
        {
            get
            {
                // A new menu is built each time ContextMenu is read.
                var menuItems = new MenuViewModel()
                {
                    new MenuItem("Insert", Insert)
                };

                return menuItems;
            }
        }

        public Projected2D MousePosition { get; set; }

        #endregion

        #region Private Members

        private IEnumerable<IResult> Insert()
        {
            // The lambda reads MousePosition when the result executes, not when the menu was
            // built.
            yield return new LambdaResult((c) =>
                pipelineViewModel.InsertNode(MousePosition));
        }
        #endregion
    }
}
