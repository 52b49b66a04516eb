/*
 * Shows DTMs as a "DTMs" layer on every 3D map. The collection view model keeps one
 * SqlGeometryDtmsMap3DViewModel per map. It creates them for existing maps and for maps added
 * later, and disposes them when a map is removed or the collection is disposed. Each per-map view
 * model draws the provider's DTMs that are both used and displayed, and listens to the provider
 * and to each DTM's Changed event to add or drop them. Map updates from these events are handed to
 * the application dispatcher.
 */
using ElleVo.Common.Extensions;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.ViewModels;
using ElleVo.NavViewCore.DTM;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;

namespace ElleVo.Surface.SqlSurface.ViewModels
{
    class SqlGeometryDtmsMap3DCollectionViewModel : Map3DCollectionViewModel
    {
        private IDtmProvider dtmProvider;
        private List<SqlGeometryDtmsMap3DViewModel> mapModels;
        public SqlGeometryDtmsMap3DCollectionViewModel(IDtmProvider dtmProvider)
        {
            this.dtmProvider = dtmProvider;
            this.mapModels = new List<SqlGeometryDtmsMap3DViewModel>();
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
            // Matched by reference; a map that has no view model is ignored.
            SqlGeometryDtmsMap3DViewModel viewModel = mapModels.FirstOrDefault(i => i.Map3D == map3D);
            if (viewModel != null)
            {
                viewModel.Dispose();
                mapModels.Remove(viewModel);
            }
        }

        private void AddMap(Map3D map3D)
        {
            try
            {
                // If building a map's view model throws, that map is skipped and gets no DTM
                // layer.
                mapModels.Add(new SqlGeometryDtmsMap3DViewModel(map3D, this.dtmProvider));
            }
            catch
            {
                return;
            }
        }

        public override void Dispose()
        {
            foreach(var vm in this.mapModels)
            {
                vm.Dispose();
            }
            base.Dispose();
        }
    }

    class SqlGeometryDtmsMap3DViewModel : IDisposable
    {
        private LayerControl layer;
        private IDtmProvider dtmProvider;
        private List<DtmMap3DViewModel> vmList;

        public SqlGeometryDtmsMap3DViewModel(Map3D map3D, IDtmProvider dtmProvider)
        {
            this.Map3D = map3D;
            this.dtmProvider = dtmProvider;

            // Each map gets its own layer, and the DTM view models draw into it.
            this.layer = map3D.CreateLayer("DTMs");

            this.vmList = new List<DtmMap3DViewModel>();
            LoadDtms();

            // The handlers are attached after the initial load.
            this.dtmProvider.DtmAdded += OnDtmAdded;
            this.dtmProvider.DtmRemoved += OnDtmRemoved;
        }

        public void Dispose()
        {
            // Provider events and the Changed handlers on each DTM are unhooked.
            this.dtmProvider.DtmAdded -= OnDtmAdded;
            this.dtmProvider.DtmRemoved -= OnDtmRemoved;
            foreach (IDtm dtm in this.dtmProvider.Dtms)
            {
                dtm.Changed -= OnDtmChanged;
            }
            foreach (var vm in this.vmList)
            {
                vm.Dispose();
            }
            this.vmList.Clear();
        }

        public Map3D Map3D { get; private set; }

        private void OnDtmRemoved(object sender, IDtm dtm)
        {
            // Unhooked first, so the removed DTM no longer triggers updates.
            dtm.Changed -= OnDtmChanged;
            Application.Current.Dispatcher.InvokeWithoutBlocking(() => { this.Map3D.Remove(dtm.Id); });
        }

        private void OnDtmAdded(object sender, IDtm dtm)
        {
            Application.Current.Dispatcher.InvokeWithoutBlocking(() => { this.LoadDtm(dtm); });
            // Changed is hooked at once, while the load itself runs later on the dispatcher.
            dtm.Changed += OnDtmChanged;
        }

        private void OnDtmChanged(object sender, EventArgs e)
        {
            IDtm dtm = sender as IDtm;
            if (dtm != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    DtmMap3DViewModel existingVm = this.vmList.FirstOrDefault(s => s.Dtm == dtm);

                    // Hides the DTM when either flag is off and shows it when both are on; a DTM
                    // already shown or already hidden is left as it is.
                    if (!dtm.Display || ! dtm.IsUsed)
                    {
                        if (existingVm != null)
                        {
                            this.RemoveDtm(dtm);
                        }
                    }

                    if (dtm.Display && dtm.IsUsed)
                    {
                        if (existingVm == null)
                        {
                            this.LoadDtm(dtm);
                        }
                    }
                });
            }
        }

        private bool LoadDtms()
        {
            foreach (IDtm dtm in this.dtmProvider.Dtms)
            {
                // Changed is hooked for every DTM, including ones not shown yet, so turning
                // Display or IsUsed on later brings the DTM onto the map.
                dtm.Changed += OnDtmChanged;
                LoadDtm(dtm);
            }
            return true;
        }

        private void LoadDtm(IDtm dtm)
        {
            // Exceptions are swallowed so that one DTM that fails to load does not stop the
            // others.
            try
            {
                if (dtm.IsUsed && dtm.Display)
                {
                    vmList.Add(new DtmMap3DViewModel(this.layer, dtm));
                }
            }
            catch (Exception)
            {
            }
        }

        private void RemoveDtm(IDtm dtm)
        {
            // Matched by Id rather than by reference.
            DtmMap3DViewModel existing = vmList.FirstOrDefault(i => i.Dtm.Id == dtm.Id);
            if (existing != null)
            {
                existing.Dispose();
                vmList.Remove(existing);
            }
        }
    }
}
