/*
 * Shows one guidance service's calculations on one 3D map. The constructor adds a group layer for
 * the service, creates a view model for each existing calculation in name order, then follows the
 * service's add and remove events. It also subscribes to the map, and every map notification runs
 * Update on all view models. Dispose detaches the events and the map subscription.
 */
using ElleVo.Common.Events;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.Maps3DX;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;
using ElleVo.Modules.Ribbon.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Guidance.ViewModels
{
	public class GuidanceServiceMap3dxItem : IUpdateable3DxMapItem, IDisposable, IObserver<bool>, IHavePriority
	{
		private IDisposable subscription;
		private GroupLayer layer;
		private IGuidanceServiceEx guidanceServiceEx;
		private List<GuidanceMap3DxViewModel> vmList;

		public GuidanceServiceMap3dxItem(MapControlModel map3d, IGuidanceServiceEx guidanceService)
		{
			Map3D = map3d;

			guidanceServiceEx = guidanceService;

			layer = map3d.AddLayer(guidanceService.Id, guidanceService.Name + " Guidance");

			vmList = new List<GuidanceMap3DxViewModel>();

			LoadGuidanceCalculations();

			guidanceServiceEx.ItemAdded += OnGuidancCalculationAdded;
			guidanceServiceEx.ItemRemoved += OnGuidanceCalculationRemoved;
			subscription = map3d.Subscribe(this);
		}

		private void OnGuidancCalculationAdded(object sender, EventArgs<GuidanceCalculation> e)
		{
			LoadGuidanceCalculation(e.Value);
		}

		private void OnGuidanceCalculationRemoved(object sender, EventArgs<GuidanceCalculation> e)
		{
			RemoveGuidanceCalculation(e.Value);
		}

		public MapControlModel Map3D { get; }

		private bool LoadGuidanceCalculations()
		{
			foreach (var calc in guidanceServiceEx.Items.OrderBy(s => s.Name))
			{
				LoadGuidanceCalculation(calc);
			}

			return true;
		}

		private void LoadGuidanceCalculation(GuidanceCalculation calc)
		{
			try
			{
				// Creation errors are swallowed and a null from the factory is skipped, so an
				// unsupported or failing calculation is simply not drawn.
				var guidanceVm = GuidanceMap3dxViewModelFactory.Create(calc, layer);
				if (guidanceVm != null)
					vmList.Add(guidanceVm);
			}
			catch (Exception)
			{
			}
		}

		private void RemoveGuidanceCalculation(GuidanceCalculation calc)
		{
			// Matches by Id and copies to an array first, so every match can be disposed and
			// removed from vmList without altering the sequence being enumerated.
			var guidancecs = vmList.Where(i => i.Id == calc.Id).ToArray();
			foreach (var item in guidancecs)
			{
				item.Dispose();
				vmList.Remove(item);
			};
		}

		#region IDisposable

		public void Dispose()
		{
			guidanceServiceEx.ItemAdded -= OnGuidancCalculationAdded;
			guidanceServiceEx.ItemRemoved -= OnGuidanceCalculationRemoved;

			subscription?.Dispose();
		}

		#endregion

		#region IUpdateable3DxMapItem

		public void Update()
		{
			try
			{
				// A single try surrounds the loop. If one view model throws, the ones after it
				// miss this update, and the exception is only traced.
				foreach (var guidance in vmList)
				{
					guidance.Update();
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex);
			}
		}

		#endregion

		#region IObserver<bool>

		/// <summary>
		/// The notified value is ignored; any notification triggers a full update.
		/// </summary>
		public void OnNext(bool value) => Update();

		public void OnError(Exception error)
		{
		}

		public void OnCompleted()
		{
		}

		#endregion




		public int Priority => 2;

	}
}
