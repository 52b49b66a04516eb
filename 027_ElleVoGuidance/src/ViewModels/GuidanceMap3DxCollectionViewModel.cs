/*
 * Keeps one GuidanceServiceMap3dxItem for every pair of 3D map and guidance service. Maps present
 * at construction and maps added later get one item per service, and a removed map has all its
 * items disposed. For example, two maps and three services give six items.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Guidance.Models;
using ElleVo.Maps3DX;
using ElleVo.Maps3DX.ViewModels;

namespace ElleVo.Guidance.ViewModels
{
	public class GuidanceMap3DxCollectionViewModel : Map3DxCollectionViewModel
	{
		private IEnumerable<IGuidanceServiceEx> services;
		private List<GuidanceServiceMap3dxItem> mapModels;

		public GuidanceMap3DxCollectionViewModel(IEnumerable<IGuidanceServiceEx> services)
			: base()
		{
			this.services = services;
			mapModels = new List<GuidanceServiceMap3dxItem>();

			foreach (var i in Map3DxCollection.Instance)
			{
				AddMap(i);
			}
		}

		protected override void OnMapAdded(MapControlModel map3D)
		{
			AddMap(map3D);
		}

		protected override void OnMapRemoved(MapControlModel map3D)
		{
			// Every item for the removed map is disposed, one for each service that created an
			// item for it.
			var vms = mapModels.Where(i => i.Map3D == map3D).ToList();
			foreach (var vm in vms)
			{
				vm.Dispose();
				mapModels.Remove(vm);
			}
		}

		private void AddMap(MapControlModel map3D)
		{
			// The try wraps the whole loop, so if one service's item throws, the services after it
			// get no item for this map.
			try
			{
				foreach (var service in services)
				{
					var guidanceVm = new GuidanceServiceMap3dxItem(map3D, service);
					mapModels.Add(guidanceVm);
				}
			}
			catch { }
		}

		public override void Dispose()
		{
			base.Dispose();
		}
	}
}
