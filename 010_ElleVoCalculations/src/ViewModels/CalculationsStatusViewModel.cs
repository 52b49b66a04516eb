/*
 * Keeps an explorer tree in step with the calculations held by a calculation service, and shows it
 * as a left-docked tool pane. The constructor subscribes to the service's add and remove events
 * and to each existing calculation's ConfigChanged, then adds one tree item per calculation. The
 * add and remove handlers repeat those steps for later changes. Each item is tagged with its
 * calculation so it can be found again for removal, and closing the pane detaches every handler.
 * The selected item's display-name path is saved to XML, and on load it is published as a
 * navigation message to select that item again.
 */
using ElleVo.Calculations.Events;
using ElleVo.Calculations.Models;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Modules.Explorer;
using ElleVo.Modules.Explorer.Models;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace ElleVo.Calculations.ViewModels
{
	public class CalculationsStatusViewModel : Tool
	{
		private readonly IExplorer explorer;
		private ICalculationService calculationService;

		public CalculationsStatusViewModel(ICalculationService calculationService)
		{
			var events = IoC.Get<IEventAggregator>();

			this.explorer = new ExplorerModel(events);

			this.DisplayName = "Calculations";

			this.CalculationService = calculationService;

			calculationService.CalculationAdded += OnCalculationAdded;
			calculationService.CalculationRemoved += OnCalculationRemoved;

			foreach (var calculation in calculationService.Calculations)
			{
				calculation.ConfigChanged += OnCalculationConfigChanged;

				AddCalculationToExplorer(calculation);
			}
		}

		/// <summary>
		/// Two concrete calculation types get dedicated status items. Any other calculation gets an
		/// item from its own view-model factory. It is left out of the tree if the factory is null,
		/// returns null or throws, because exceptions are swallowed here.
		/// </summary>
		private void AddCalculationToExplorer(ICalculation calculation)
		{
			if (calculation is InterpolatedRigidBodyCalc)
			{
				var item = new StatusInterpolatedRigidBodyCalcExplorerItem((InterpolatedRigidBodyCalc)calculation) { Tag = calculation };

				Explorer.Add(item);
			}
			else if (calculation is HorizontalKalmanFilterCalculationAdapter)
			{
				var item = new StatusHorizontalKalmanFilterAdapterExplorerItem((HorizontalKalmanFilterCalculationAdapter)calculation) { Tag = calculation};

				Explorer.Add(item);
			}
			else
			{
				if (calculation.ViewModelFactory != null)
				{
					try
					{
						var item = calculation.ViewModelFactory.CreateExplorerItem();

						if (item != null)
						{
							item.Tag = calculation;

							Explorer.Add(item);
						}
					}
					catch { }
				}
			}
		}

		private void RemoveCalculationFromExplorer(ICalculation calculation)
		{
			// Items are matched by reference on Tag, which AddCalculationToExplorer sets to the
			// calculation; the removed item is then disposed.
			var item = Explorer.FirstOrDefault(i => i.Tag == calculation);

			if (item != null)
			{
				Explorer.Remove(item);
				item.Dispose();
			}
		}

		public IExplorer Explorer
		{
			get { return explorer; }
		}


		public ICalculationService CalculationService
		{
			get
			{
				return calculationService;
			}

			protected set
			{
				if (value != calculationService)
				{
					calculationService = value;
				}
			}
		}

		private void OnCalculationAdded(object sender, CalculationCollectionChangedEventArgs e)
		{
			if (e.Calculation != null)
			{
				e.Calculation.ConfigChanged += OnCalculationConfigChanged;

				AddCalculationToExplorer(e.Calculation);

				NotifyOfPropertyChange("Calculations");
			}
		}

		private void OnCalculationRemoved(object sender, CalculationCollectionChangedEventArgs e)
		{
			if (e.Calculation != null)
			{
				e.Calculation.ConfigChanged -= OnCalculationConfigChanged;

				RemoveCalculationFromExplorer(e.Calculation);

				NotifyOfPropertyChange("Calculations");
			}
		}

		private void OnCalculationConfigChanged(object sender, EventArgs e)
		{
			NotifyOfPropertyChange("Calculations");
		}

		protected override void OnDeactivate(bool close)
		{
			// Handlers are detached only when the pane closes, not on a plain deactivate, so a
			// pane that is open but inactive keeps following the service.
			if (close)
			{
				CalculationService.CalculationAdded -= OnCalculationAdded;
				CalculationService.CalculationRemoved -= OnCalculationRemoved;

				foreach (var calculation in calculationService.Calculations)
				{
					calculation.ConfigChanged -= OnCalculationConfigChanged;
				}
			}

			base.OnDeactivate(close);
		}

		public override PaneLocation PreferredLocation
		{
			get
			{
				return PaneLocation.Left;
			}
		}

		#region State Persistance

		public override XElement SaveState(XName name)
		{
			XElement element = new XElement(name);

			var path = new List<string>();

			// Only the first selected item found in the whole tree is used; with no selection the
			// saved Path element has no children.
			TreeViewItemBase item = Explorer.All.FirstOrDefault(i => i.IsSelected);

			// Names are collected from the leaf up to the root and then reversed. For example,
			// selecting child "B" under root "A" saves String "A" followed by String "B".
			while (item != null)
			{
				path.Add(item.DisplayName);
				item = item.Parent;
			}

			path.Reverse();

			var pathElement = new XElement("Path");

			path.ForEach(i => pathElement.Add(new XElement("String", i)));

			element.Add(pathElement);

			return element;
		}

		public override void LoadState(XElement state)
		{
			if (state == null)
				return;

			var path = state.Element("Path").Elements("String").Select(i => i.Value).ToArray();

			// An empty saved path publishes nothing, so the tree keeps its current selection.
			if (path.Any())
			{
				IoC.Get<IEventAggregator>().PublishOnUIThread(new ExplorerNavigationMessage(explorer, path));
			}
		}

		#endregion
	}
}
