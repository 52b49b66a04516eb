/*
 * Mirrors a guidance service's calculations onto a map layer of its own. It keeps a 3D view model
 * for each calculation whose type the factory supports. The constructor loads the existing items
 * in name order and then follows ItemAdded and ItemRemoved. A removal disposes the matching view
 * models, while Dispose only unhooks the service events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Guidance.Models;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.Lib3D.Controls;

namespace ElleVo.Guidance.ViewModels
{
    public class GuidanceServiceMap3dViewModel : IDisposable
    {
        LayerControl layer;
        private IGuidanceServiceEx guidanceServiceEx;
        private readonly List<GuidanceMap3DViewModel> vmList;

        public GuidanceServiceMap3dViewModel(Map3D map3d, IGuidanceServiceEx guidanceService)
        {
            this.Map3D = map3d;
            this.guidanceServiceEx = guidanceService;
            // Creates one layer for each service, named after the service with " Guidance"
            // appended.
            this.layer = map3d.CreateLayer($"{guidanceService.Name} Guidance");
            this.vmList = new List<GuidanceMap3DViewModel>();

            this.LoadGuidanceCalculations();

            this.guidanceServiceEx.ItemAdded += this.OnGuidancCalculationAdded;
            this.guidanceServiceEx.ItemRemoved += this.OnGuidanceCalculationRemoved;
        }

        private void OnGuidancCalculationAdded(object sender, Common.Events.EventArgs<Calculations.GuidanceCalculation> e)
        {
            this.LoadGuidanceCalculation(e.Value);
        }

        private void OnGuidanceCalculationRemoved(object sender, Common.Events.EventArgs<Calculations.GuidanceCalculation> e)
        {
            this.RemoveGuidanceCalculation(e.Value);
        }

        public Map3D Map3D { get; private set; }

        #region Loading
        private bool LoadGuidanceCalculations()
        {
            // Sorted by name, so the view models are created in name order.
            foreach (var calc in this.guidanceServiceEx.Items.OrderBy(s => s.Name))
            {
                this.LoadGuidanceCalculation(calc);
            }
            return true;
        }

        private void LoadGuidanceCalculation(Calculations.GuidanceCalculation calc)
        {
            try
            {
                // The factory returns null for unsupported types, and those are skipped.
                // Exceptions during creation are swallowed so that one bad item does not stop the
                // others.
                var vm = GuidanceMap3dViewModelFactory.Create(layer, calc);
                if (vm != null)
                {
                    this.vmList.Add(vm);
                }
            }
            catch (Exception)
            {
            }
        }

        private void RemoveGuidanceCalculation(Calculations.GuidanceCalculation calc)
        {
            // ToArray copies the matches first because the list changes inside the loop. Every
            // view model with the calculation's Id is disposed, including duplicates.
            foreach (var vm in this.vmList.Where(i => i.Id == calc.Id).ToArray())
            {
                vm.Dispose();
                this.vmList.Remove(vm);
            }
        }
        #endregion

        public void Dispose()
        {
            this.guidanceServiceEx.ItemAdded -= this.OnGuidancCalculationAdded;
            this.guidanceServiceEx.ItemRemoved -= this.OnGuidanceCalculationRemoved;
        }
    }

    static class GuidanceMap3dViewModelFactory
    {
        public static GuidanceMap3DViewModel Create(LayerControl layer, Calculations.GuidanceCalculation guidanceCalculation)
        {
            // Matches the calculation's runtime type against the five supported cases. Any other
            // type returns null, which LoadGuidanceCalculation skips.
            switch (guidanceCalculation)
            {
                case Calculations.PointToPointGuidance calc: return new PointToPointGuidanceMap3DViewModel(layer, calc);
                case Calculations.PointToRouteGuidance calc: return new PointToRouteGuidanceMap3DViewModel(layer, calc);
                case Calculations.Point3DToLine3DGuidance calc: return new Point3DToLine3DGuidanceMap3DViewModel(layer, calc);
                case Calculations.Line3DToLine3DGuidance calc: return new Line3DToLine3DGuidanceMap3DViewModel(layer, calc);
                case Calculations.DtmClearanceGuidance calc: return new DtmClearanceGuidanceMap3DViewModel(layer, calc);

                default: return null;
            }
        }
    }
}
