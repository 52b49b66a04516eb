/*
 * A tool pane that exposes the imported system explorer and toggles its scroll bar between
 * disabled and auto. SaveState walks from the selected item up through its Parent links and writes
 * the display names root-first under a Path element. LoadState reads those names back. It then
 * publishes an ExplorerNavigationMessage on the UI thread for whichever subscriber performs the
 * navigation.
 */
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Modules.Explorer.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;
using Caliburn.Micro;

namespace ElleVo.Modules.Explorer.ViewModels
{
    [Export(typeof(ExplorerViewModel))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class ExplorerViewModel : Tool
	{
		#region Fields
		/// <summary>
		/// MEF fills this field after construction, so Explorer is still null inside the
		/// constructor.
		/// </summary>
		[Import] private ISystemExplorer explorer;

		private ScrollBarVisibility _shouldScroll;

		#endregion

		public ExplorerViewModel()
		{
			DisplayName = "Explorer";
			ShouldScroll = ScrollBarVisibility.Disabled;
		}
		
        public IExplorer Explorer => explorer;

        public ScrollBarVisibility ShouldScroll
        {
	        get => _shouldScroll;
	        set
	        {
		        if(value == _shouldScroll) return;
		        _shouldScroll = value;
		        NotifyOfPropertyChange("ShouldScroll");
	        }
        }

        RelayCommand toggleScrollingCommand;
        public RelayCommand ToggleScrollingCommand
        {
	        get
	        {
		        if(toggleScrollingCommand == null)
			        toggleScrollingCommand = new RelayCommand(p => ToggleScrolling());
		        return toggleScrollingCommand;
	        }
        }

        private void ToggleScrolling()
        {
	        // Only Auto and Disabled alternate; if any other visibility is set from outside, the
	        // command has no effect.
	        if(ShouldScroll == ScrollBarVisibility.Auto)
		        ShouldScroll = ScrollBarVisibility.Disabled;
	        else if(ShouldScroll == ScrollBarVisibility.Disabled)
		        ShouldScroll = ScrollBarVisibility.Auto;
        }

        public override PaneLocation PreferredLocation => PaneLocation.Center;

		public override XElement SaveState(XName name)
		{
			var element = new XElement(name);
			var selectedPath = new List<string>();
			// look for an selected item
			var currentItem = Explorer.All.FirstOrDefault(i => i.IsSelected);
			// get the path to the root element
			while (currentItem != null)
			{
				// Example: a selected item Leaf under Mid under Root collects Leaf, Mid, Root, and
				// the reversal gives Root, Mid, Leaf.
				selectedPath.Add(currentItem.DisplayName);
				currentItem = currentItem.Parent;
			}
			// Save the path in reverse order (root->child)
			selectedPath.Reverse();
			var pathElement = new XElement("Path");
			// With no selection an empty Path element is written, and LoadState ignores it.
			selectedPath.ForEach(i => pathElement.Add(new XElement("String",i)));
			element.Add(pathElement);
			return element;
		}

		public override void LoadState(XElement state)
		{
			if (state == null) return;
			// Values are read in document order, so the array stays root-first as it was saved.
			var navigationToPath = state.Element("Path").Elements("String").Select(i => i.Value).ToArray();
			if (navigationToPath.Any())
				IoC.Get<IEventAggregator>().PublishOnUIThread(new ExplorerNavigationMessage(explorer, navigationToPath));
		}

	}
}
