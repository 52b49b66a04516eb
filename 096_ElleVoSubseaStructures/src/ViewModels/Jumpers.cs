/*
 * Shows subsea jumpers on every 3D map and keeps each map in step with jumpers that are added or
 * removed. JumpersMap3DCollectionViewModel holds one JumpersMap3DViewModel per map and disposes it
 * when its map is removed. Each of these creates a "Jumpers" layer, builds one
 * JumperMap3DViewModel per existing jumper, and then subscribes to the provider's add and remove
 * events. Event work is queued on the current thread's dispatcher rather than run inline.
 */
namespace ElleVo.SubseaStructures.ViewModels
{
    using Common.Units;
    using Common.ViewModel;
    using Framework;
    using Maps3D.Lib3D.Controls;
    using LocalizedResources;
    using Maps3D;
    using Maps3D.Models;
    using Maps3D.ViewModels;
    using Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Threading;

    public class JumpersMap3DCollectionViewModel : Map3DCollectionViewModel
    {
        /// <summary>
        /// Kept so that OnMapRemoved can find and dispose the view model belonging to a removed
        /// map.
        /// </summary>
        List<JumpersMap3DViewModel> mapModels;
        IJumpersService jumpersService;

        public JumpersMap3DCollectionViewModel(IJumpersService jumpersService)
        {
            this.jumpersService = jumpersService;
            mapModels = new List<JumpersMap3DViewModel>();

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
            var found = mapModels.FirstOrDefault(i => i.Map3D == map3D);
            if (found != null)
            {
                found.Dispose();
                mapModels.Remove(found);
            }
        }

        /// <summary>
        /// Any exception from construction is swallowed, so that map gets no jumper view model and
        /// is not tracked.
        /// </summary>
        private void AddMap(Map3D map3D)
        {
            try
            {
                var vm = new JumpersMap3DViewModel(map3D, jumpersService);
                mapModels.Add(vm);
            }
            catch { }
        }
        public override void Dispose()
        {
            base.Dispose();
        }
    }

    public class JumpersMap3DViewModel : IDisposable
    {
        #region Fields

        LayerControl layer;
        List<JumperMap3DViewModel> vmList;
        #endregion

        #region Ctor

        /// <summary>
        /// The layer and list must exist before LoadJumpers. Subscribing after the initial load
        /// means the existing jumpers come only from that load.
        /// </summary>
        public JumpersMap3DViewModel(Map3D map3D, IJumpersProvider jumpersProvider)
        {
            Map3D = map3D;
            JumpersProvider = jumpersProvider;
            layer = map3D.CreateLayer("Jumpers");
            vmList = new List<JumperMap3DViewModel>();

            LoadJumpers();
            JumpersProvider.JumperAdded += OnJumperAdded;
            JumpersProvider.JumperRemoved += OnJumperRemoved;
        }

        #endregion

        #region Properties & Indexers

        public Map3D Map3D { get; private set; }

        private IJumpersProvider JumpersProvider { get; }

        #endregion

        #region Event Handlers

        void OnJumperAdded(object sender, Events.JumperEventArgs e)
        {
            // Looks up the provider's own Jumper instance by the event's Id. If the provider no
            // longer holds it, nothing is loaded.
            var jumper = JumpersProvider.Jumpers.FirstOrDefault(i => i.Id == e.Jumper.Id);
            if (jumper != null)
            {
                try
                {
                    // Loading is queued on Dispatcher.CurrentDispatcher, which belongs to the
                    // thread raising the event.
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                    {
                        LoadJumper(jumper);
                    }));
                }
                catch { }
            }
        }

        void OnJumperRemoved(object sender, Events.JumperEventArgs e)
        {
            // The view model is found at once. The queued action later removes it from the list,
            // disposes it, and removes the entity with that Id from the map.
            var vm = vmList.FirstOrDefault(i => i.Jumper.Id == e.Jumper.Id);
            if (vm != null)
            {
                try
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                    {
                        vmList.Remove(vm);
                        vm.Dispose();
                        Map3D.Remove(e.Jumper.Id);
                    }));
                }
                catch { }
            }
        }
        #endregion

        #region Private Methods

        private bool LoadJumpers()
        {
            foreach (Jumper jumper in JumpersProvider.Jumpers)
            {
                LoadJumper(jumper);
            }
            // Always returns true, because failures inside LoadJumper are swallowed per jumper.
            return true;
        }

        /// <summary>
        /// A jumper whose view model throws during construction is skipped, and the rest still
        /// load.
        /// </summary>
        private void LoadJumper(Jumper jumper)
        {
            try
            {
                var jvm = new JumperMap3DViewModel(layer, jumper);
                if (jvm != null)
                {
                    vmList.Add(jvm);
                }
            }
            catch (Exception) { }
        }

        private void RemoveJumpers()
        {
            foreach (var vm in vmList)
            {
                vm.Dispose();
            }
            vmList.Clear();
        }

        private void RemoveJumper(Jumper jumper)
        {
            var vms = vmList.Where(i => i.Map3DEntity.Id == jumper.Id).ToArray();
            foreach (var vm in vms)
            {
                vm.Dispose();
                vmList.Remove(vm);
            }
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Dispose detaches the provider events and disposes the view models in vmList; the layer
        /// is left as it is.
        /// </summary>
        public void Dispose()
        {
            JumpersProvider.JumperAdded -= OnJumperAdded;
            JumpersProvider.JumperRemoved -= OnJumperRemoved;
            RemoveJumpers();
        }
        #endregion
    }
}
