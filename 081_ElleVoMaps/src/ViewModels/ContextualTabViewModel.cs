/*
 * Builds a ribbon tab group for one map view and shows or hides it. The Navigate group's buttons
 * call the MapViewModel's zoom, configure and layers commands. The Tools group holds toggle
 * buttons, one per tool in the viewport's tools layer. Each toggle button subscribes to its tool,
 * so checking the button selects the tool and a change on the tool updates the button. The buttons
 * are kept in a list so that closing can unsubscribe them. Create returns null when construction
 * throws, so callers must check the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Maps.LocalizedResources;
using ElleVo.Maps.Tools;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.ResourceLibrary.fa;
using Caliburn.Micro;
using System.Windows.Media;
using Tool = ElleVo.Maps.Tools.Tool;

namespace ElleVo.Maps.ViewModels
{
	internal class ContextualTabViewModel
	{
		public static ContextualTabViewModel Create(MapViewModel mapViewModel)
		{
			// Any exception during construction is swallowed. For example, a null MapViewModel
			// makes CreateContextualTab throw, and the caller gets null.
			try
			{
				return new ContextualTabViewModel(mapViewModel);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Filled by CreateToolToggleButton while the tab is built; emptied only by
		/// Deactivate(true).
		/// </summary>
		private readonly List<ToggleButtonDataEx> toolButtons = new List<ToggleButtonDataEx>();

		#region Constructors

		private ContextualTabViewModel(MapViewModel mapViewModel)
		{
			MapViewModel = mapViewModel;
			// MapViewModel must be set first, because CreateContextualTab reads it.
			ContextualTabGroupData = CreateContextualTab();
		}

		#endregion

		#region Public Properties

		public MapViewModel MapViewModel { get; }
		public ContextualTabGroupData ContextualTabGroupData { get; }

		#endregion

		public void Activate()
		{
			ContextualTabGroupData.IsVisible = true;
			// After a closing deactivate the tab collection is empty, so no tab is selected.
			var firstTab = ContextualTabGroupData.TabDataCollection.FirstOrDefault();
			if (firstTab != null)
				firstTab.IsSelected = true;
		}

		public void Deactivate(bool close)
		{
			ContextualTabGroupData.IsVisible = false;

			// Closing disposes each toggle button, which detaches it from its tool's event, and
			// then empties the tabs. A later Activate would show an empty group.
			if (close)
			{
				foreach (var button in toolButtons)
					button.Dispose();

				toolButtons.Clear();
				ContextualTabGroupData.TabDataCollection.Clear();
			}
		}

		#region Private Methods

		private ContextualTabGroupData CreateContextualTab()
		{
			var contextualTab = new ContextualTabGroupData(Strings.Map)
			{
				new TabData("Map")
				{
					new GroupData("Navigate")
					{
						new ButtonData
						{
							Label = "Zoom In",
							Command = new DelegateCommand(MapViewModel.ZoomIn),
							SmallImageSource = CreateImageSource(FontAwesomeIcon.SearchPlus)
						},
						new ButtonData
						{
							Label = "Zoom Out",
							Command = new DelegateCommand(MapViewModel.ZoomOut),
							SmallImageSource = CreateImageSource(FontAwesomeIcon.SearchMinus)
						},
						new ButtonData
						{
							Label = "Configure",
							Command = new DelegateResultCommand(MapViewModel.ConfigureMap, null),
							SmallImageSource = CreateImageSource(FontAwesomeIcon.Cog)
						},
						new ButtonData
						{
							Label = "Layers",
							Command = new DelegateResultCommand(MapViewModel.ConfigureLayers, null),
							SmallImageSource = CreateImageSource(FontAwesomeIcon.LayerGroup)
						}
					},
					new GroupData("Tools")
					{
						CreateToolToggleButton(MapViewModel.Map.Viewport.ToolsLayer.PanTool, FontAwesomeIcon.HandPaperOutline),
						CreateToolToggleButton(MapViewModel.Map.Viewport.ToolsLayer.ZoomWindowTool, FontAwesomeIcon.Square),
						CreateToolToggleButton(MapViewModel.Map.Viewport.ToolsLayer.SinglePointTool, FontAwesomeIcon.MapPin),
						CreateToolToggleButton(MapViewModel.Map.Viewport.ToolsLayer.MultiPointTool, FontAwesomeIcon.Route),
						CreateToolToggleButton(MapViewModel.Map.Viewport.ToolsLayer.RulerTool, FontAwesomeIcon.Ruler),
						CreateToolToggleButton(MapViewModel.Map.Viewport.ToolsLayer.MultiRulerTool, FontAwesomeIcon.Ruler),
						CreateToolToggleButton(MapViewModel.Map.Viewport.ToolsLayer.SharedRulerTool, FontAwesomeIcon.Ruler),
						CreateToolToggleButton(MapViewModel.Map.Viewport.ToolsLayer.RadiusTool, FontAwesomeIcon.DraftingCompass),
						CreateToolToggleButton(MapViewModel.Map.Viewport.ToolsLayer.MultiRadiusTool, FontAwesomeIcon.DraftingCompass),
						CreateToolToggleButton(MapViewModel.Map.Viewport.ToolsLayer.SharedRadiusTool, FontAwesomeIcon.DraftingCompass),
					}
				}
			};

			return contextualTab;
		}

		/// <summary>
		/// Renders the icon in black at size 24.
		/// </summary>
		private static ImageSource CreateImageSource(FontAwesomeIcon icon)
		{
			return ImageAwesome.CreateImageSource(icon, Brushes.Black, 24);
		}

		private ToggleButtonDataEx CreateToolToggleButton(Tool tool, FontAwesomeIcon icon)
		{
			// Label and icon are taken from the tool, and the button starts checked to match the
			// tool's selection.
			ToggleButtonDataEx toolButton = new ToggleButtonDataEx(tool)
			{
				Label = tool.DisplayName,
				SmallImageSource = CreateImageSource(icon),
			};

			// Registered so Deactivate(true) can dispose it.
			toolButtons.Add(toolButton);
			return toolButton;
		}

		#endregion

		#region Private Classes

		/// <summary>
		/// A ribbon toggle button that mirrors one Tool's IsSelected in both directions for as long
		/// as it is subscribed.
		/// </summary>
		private class ToggleButtonDataEx : ToggleButtonData, IDisposable
		{
            private Tool tool;

			public ToggleButtonDataEx(Tool tool)
			{
				this.tool = tool;
				// The initial state is copied before subscribing, so the button matches the tool
				// from the start.
				IsChecked = tool.IsSelected;
				tool.IsSelectedChanged += OnSelectedChanged;
			}

			protected override void HandleIsChecked(bool isChecked)
			{
				// The user toggling the button sets the tool's selection.
				tool.IsSelected = isChecked;
			}

			private void OnSelectedChanged(object sender, EventArgs e)
			{
				IsChecked = tool.IsSelected;
			}

			public void Dispose()
			{
				// Unsubscribes and sets the tool to null, so the button must not be toggled after
				// disposal.
				tool.IsSelectedChanged -= OnSelectedChanged;
				tool = null;
			}
		}

		#endregion
	}
}
