/*
 * Makes a saved survey line selectable on the map and gives it a context menu titled with its
 * name, offering Edit, Export Polyline and Export Polygon. Edit opens a SurveyLineViewModel with
 * OK and Cancel, links it to the map through ManipulateSurveyLine and keeps it in ViewModel until
 * the window deactivates. Both exports ask for a .shp or .wkt file name and report success or the
 * exception message in a message box.
 */
using Caliburn.Micro;
using ElleVo.Modules.Menu;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Menu.ViewModels;
using ElleVo.Framework.Results;
using ElleVo.SurveyLines.Models;
using ElleVo.SurveyLines.ViewModels;
using ElleVo.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;


namespace ElleVo.SurveyLines.ViewModels
{
	internal class SelectableSurveyLine : ISelectable
	{
		private SurveyLine surveyLine;

		private Map map;

		public IMenu ContextMenu
		{
			get
			{
				// While an edit window for this line is open, no menu is offered, so a second
				// editor cannot be started.
				if (ViewModel != null)
				{
					return null;
				}
				MenuViewModel menuViewModel = new MenuViewModel();
				MenuItem menuItem = new MenuItem(surveyLine.Name);
				// Edit is enabled only when Security.IsUser is true.
				menuItem.Children.Add(new MenuItem("Edit", Edit, CanEdit));
				menuItem.Children.Add(new CommandMenuItem("Export Polyline", new RelayCommand(delegate
				{
					ExportPolyline();
				})));
				menuItem.Children.Add(new CommandMenuItem("Export Polygon", new RelayCommand(delegate
				{
					ExportPolygon();
				})));
				MenuItemBase[] menuItems = new MenuItemBase[1]
				{
					menuItem
				};
				menuViewModel.Add(menuItems);
				return menuViewModel;
			}
		}

		public Projected2D MousePosition { get; set; }

		private SurveyLineViewModel ViewModel { get; set; }

		public SelectableSurveyLine(SurveyLine surveyLine, Map map)
		{
			this.surveyLine = surveyLine;
			this.map = map;
		}

		private IEnumerable<IResult> Edit()
		{
			ViewModel = new SurveyLineViewModel(surveyLine, DialogButtons.OKCancel);
			new ManipulateSurveyLine(ViewModel, map);
			ViewModel.Deactivated += OnSurveyLineViewModelDeactivated;
			// The editor opens as a window owned by the main window and hidden from the taskbar.
			yield return Show.Screen(ViewModel, null, new Dictionary<string, object>
			{
				{
					"ShowInTaskbar",
					false
				},
				{
					"Owner",
					Application.Current.MainWindow
				}
			});
		}

		private bool CanEdit()
		{
			return Security.IsUser;
		}

		private void ExportPolyline()
		{
			string saveFileName = FileHelpers.GetSaveFileName("Shape File (*.shp)|*.shp|Well Known Text(*.wkt)|*.wkt", null, "Save File");
			// A cancelled or blank file name skips the export.
			if (!string.IsNullOrWhiteSpace(saveFileName))
			{
				try
				{
					surveyLine.ExportPolyline(saveFileName);
					ElleVo.Framework.MessageBox.Show("Exported polyline to " + saveFileName);
				}
				catch (Exception ex)
				{
					// Export failures are shown to the user rather than propagated.
					ElleVo.Framework.MessageBox.Show(ex.Message, "Error", Framework.MessageBoxButton.OK, Framework.MessageBoxImage.Hand);
				}
			}
		}

		private void ExportPolygon()
		{
			string saveFileName = FileHelpers.GetSaveFileName("Shape File (*.shp)|*.shp|Well Known Text(*.wkt)|*.wkt", null, "Save File");
			if (!string.IsNullOrWhiteSpace(saveFileName))
			{
				try
				{
					surveyLine.ExportPolygon(saveFileName);
					ElleVo.Framework.MessageBox.Show("Exported polygon to " + saveFileName);
				}
				catch (Exception ex)
				{
					ElleVo.Framework.MessageBox.Show(ex.Message, "Error", Framework.MessageBoxButton.OK, Framework.MessageBoxImage.Hand);
				}
			}
		}

		private void OnSurveyLineViewModelDeactivated(object sender, DeactivationEventArgs e)
		{
			// Unsubscribing and clearing ViewModel makes the menu available again for the next
			// Edit.
			ViewModel.Deactivated -= OnSurveyLineViewModelDeactivated;
			ViewModel = null;
		}
	}
}
