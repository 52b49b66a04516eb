/*
 * Keeps one GuidanceServiceMap3dViewModel for each pairing of a 3D map with a guidance service.
 * Maps already in the shared Map3DCollection are paired at construction, maps added later are
 * paired through OnMapAdded, and OnMapRemoved disposes and drops every model tied to a removed
 * map.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Guidance.Models;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.ViewModels;

namespace ElleVo.Guidance.ViewModels
{
	public class GuidanceMap3DCollectionViewModel : Map3DCollectionViewModel
	{
		private IEnumerable<IGuidanceServiceEx> services;
		private List<GuidanceServiceMap3dViewModel> mapModels;

		public GuidanceMap3DCollectionViewModel(IEnumerable<IGuidanceServiceEx> services)
		{
			this.services = services;
			this.mapModels = new List<GuidanceServiceMap3dViewModel>();

			foreach (Map3D map3D in Map3DCollection.Instance)
			{
				AddMap(map3D);
			}
		}

		protected override void OnMapAdded(Map3D map3D)
		{
			AddMap(map3D);
		}

		protected override void OnMapRemoved(Map3D map3D)
		{
			// Every model for the removed map is disposed and taken out of the list.
			foreach (GuidanceServiceMap3dViewModel result in 
                mapModels.Where(i => i.Map3D == map3D).ToList())
			{
				// ToList copies the matches first, so removing from mapModels inside the loop does
				// not change the sequence being enumerated.
				result.Dispose();
				mapModels.Remove(result);
			}
		}

		private void AddMap(Map3D map3D)
		{
			try
			{
				foreach (IGuidanceServiceEx service in this.services)
				{
					GuidanceServiceMap3dViewModel model = new GuidanceServiceMap3dViewModel(map3D, service);
					mapModels.Add(model);
				}
			}
			catch
			{
			}
		}

		public override void Dispose()
		{
			base.Dispose();
		}
	}
}
