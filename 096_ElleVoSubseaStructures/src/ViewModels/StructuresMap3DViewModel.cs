/*
 * Shows all structures from a provider on one 3D map. It creates a "Structures" layer on the map
 * and one StructureMap3DViewModel per structure, each loading its own model onto that layer. Adds
 * and removes that arrive from provider events are queued on the current thread's dispatcher
 * instead of being run inline. Dispose detaches both provider handlers and disposes every
 * per-structure model.
 */
using ElleVo.Maps3D.Lib3D;
using ElleVo.Maps3D.Models;
using ElleVo.SubseaStructures;
using ElleVo.SubseaStructures.Events;
using ElleVo.SubseaStructures.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Lib3D.Models;

namespace ElleVo.SubseaStructures.ViewModels
{
    public class StructuresMap3DViewModel : IDisposable
    {
        private LayerControl layer;
        private List<StructureMap3DViewModel> vmList;

        public StructuresMap3DViewModel(Map3D map3D, IStructuresProvider structuresProvider)
        {
            this.Map3D = map3D;
            this.StructuresProvider = structuresProvider;

            // Every per-structure view model shares this single layer, and their models are
            // removed from the map by structure Id.
            layer = map3D.CreateLayer("Structures");
            
            vmList = new List<StructureMap3DViewModel>();
            this.LoadStructures();

            StructuresProvider.StructureAdded += OnStructureAdded;
            StructuresProvider.StructureRemoved += OnStructureRemoved;
        }

        public Map3D Map3D { get; private set; }

        private IStructuresProvider StructuresProvider { get; }

        private void OnStructureAdded(object sender, StructureEventArgs e)
        {
            var found = StructuresProvider.Structures.FirstOrDefault(i => i.Id == e.Structure.Id);
            // make sure this structure is still in the container while "awaiting"
            if (found != null)
            {
                try
                {
                    // The load runs later, on the dispatcher of the thread that raised the event;
                    // any exception while queuing it is swallowed.
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => this.LoadStructure(found)));
                }
                catch                 
                { 
                }
            }
        }

        private void OnStructureRemoved(object sender, StructureEventArgs e)
        {
            // Entries are matched by Structure.Id. An entry without a structure is skipped, so it
            // is never found here.
            var found = vmList.FirstOrDefault(i => i.Structure != null && i.Structure.Id == e.Structure.Id);
            // make sure this structure is still in the container while "awaiting"
            if (found != null)
            {
                try
                {
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            // The entry is taken out of the list before disposal. Disposal unloads
                            // the model by Id, and Map3D.Remove then removes that Id again.
                            this.vmList.Remove(found);
                            found.Dispose();

                            // remove from the U3D
                            this.Map3D.Remove(e.Structure.Id);
                        }));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns true whatever happens, because each failure is swallowed inside LoadStructure.
        /// </summary>
        private bool LoadStructures()
        {
            foreach (Structure structure in this.StructuresProvider.Structures)
            {
                this.LoadStructure(structure);
            }
            return true;
        }

        private void LoadStructure(Structure structure)
        {
            try
            {
                // A structure without a model file still gets an entry; its constructor returns
                // early and no model is loaded.
                StructureMap3DViewModel vm = new StructureMap3DViewModel(this.layer, structure);
                if (vm != null)
                {
                    this.vmList.Add(vm);
                }
            }
            catch (Exception)
            {
            }
        }

        private void RemoveStructures()
        {
            // Each entry unloads its own model; the list is cleared only after the loop, because
            // removing items while enumerating would throw.
            foreach (StructureMap3DViewModel vm in this.vmList)
            {
                vm.Dispose();
            }

            this.vmList.Clear();
        }

        private void RemoveStructure(Guid vmId)
        {
            // ToArray takes a snapshot, so entries can be removed from vmList inside the loop;
            // matching uses the loaded model's Id.
            foreach (StructureMap3DViewModel vm in this.vmList.Where(i => i.Map3DEntity.Id == vmId).ToArray())
            {
                vm.Dispose();
                this.vmList.Remove(vm);
            }
        }

        private void RemoveStructure(Structure structure)
        {
            // Same as the Guid overload, but the Id comes from the structure.
            foreach (StructureMap3DViewModel vm in this.vmList.Where(i => i.Map3DEntity.Id == structure.Id).ToArray())
            {
                vm.Dispose();
                this.vmList.Remove(vm);
            }
        }

        /// <summary>
        /// Events are detached and the per-structure view models are disposed, which takes their
        /// models off the map.
        /// </summary>
        public void Dispose()
        {
            // Handlers are detached first, so no new load or remove is queued while the entries
            // are being disposed.
            StructuresProvider.StructureAdded -= OnStructureAdded;
            StructuresProvider.StructureRemoved -= OnStructureRemoved;
            RemoveStructures();
        }
    }
}
