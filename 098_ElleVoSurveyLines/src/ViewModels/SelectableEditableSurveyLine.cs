/*
 * Wraps a survey line that is being edited so it can be selected on the map. Its context menu,
 * rebuilt on each access, has one Insert item. That item runs as a Caliburn result and inserts a
 * node into the edited line at MousePosition, so the map must set MousePosition before the menu is
 * used.
 */
using Caliburn.Micro;
using ElleVo.Modules.Menu;
using ElleVo.Common.Coordinates;
using ElleVo.Maps;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Menu.ViewModels;
using ElleVo.Framework.Results;
using ElleVo.SurveyLines.ViewModels;
using System.Collections;
using System.Collections.Generic;
using System.Windows;


namespace ElleVo.SurveyLines.ViewModels
{
	internal class SelectableEditableSurveyLine : ISelectable
	{
		private SurveyLineViewModel surveyLineViewModel;

		public IMenu ContextMenu
		{
			get
			{
				MenuViewModel menuViewModel = new MenuViewModel();
				menuViewModel.Add(new MenuItemBase[] { new MenuItem("Insert", Insert) });
				return menuViewModel;
			}
		}

		public Projected2D MousePosition { get; set; }

		public SelectableEditableSurveyLine(SurveyLineViewModel surveyLineViewModel)
		{
			this.surveyLineViewModel = surveyLineViewModel;
		}

		private IEnumerable<IResult> Insert()
		{
			yield return new LambdaResult(delegate
			{
				surveyLineViewModel.InsertNode(MousePosition);
			});
		}
	}
}
