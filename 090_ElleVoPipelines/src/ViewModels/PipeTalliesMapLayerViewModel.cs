/*
 * Keeps a map layer in step with the pipe-tally service. It adds one child layer and
 * PipeTallyMapLayerViewModel per tally at construction and whenever the service raises
 * PipeTallyAdded, and it removes the matching child when the service raises PipeTallyRemoved. Both
 * kinds of change run on the base class's dispatcher at background priority. Dispose detaches from
 * the service before the base cleanup runs.
 */
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Pipelines.Models;
using ElleVo.ResourceLibrary.Fonts;
using System.Windows.Threading;

using System;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipeTalliesMapLayerViewModel : MapLayerViewModel
    {
        #region Declarations

        private IPipeTallyService pipeTallyService;

        public const string SerializationName = "PipeTallies";

        #endregion


        #region Constructors

        public PipeTalliesMapLayerViewModel(MapLayer mapLayer, IPipeTallyService pipeTallyService) : base(mapLayer)
        {
            // Checked up front because the loop below reads PipeTallies from the service.
            if (pipeTallyService == null) throw new ArgumentNullException();
            
            // Assigned through the property so the add and remove handlers are attached before the
            // existing tallies are loaded.
            this.PipeTallyService = pipeTallyService;
            foreach (var pipe in pipeTallyService.PipeTallies)
            {
                AddPipeTallyLayer(pipe);
            }
        }
        #endregion

        #region Properties


        private IPipeTallyService PipeTallyService
        {
            get
            {
                return pipeTallyService;
            }

            set
            {
                // Swapping services detaches the handlers from the old service before attaching
                // them to the new one, so the layer never listens to two services at once;
                // assigning null only detaches.
                if (pipeTallyService != value)
                {
                    if (pipeTallyService != null)
                    {
                        pipeTallyService.PipeTallyAdded -= OnPipeTallyAdded;
                        pipeTallyService.PipeTallyRemoved -= OnPipeTallyRemoved;
                    }
                    pipeTallyService = value;

                    if (pipeTallyService != null)
                    {
                        pipeTallyService.PipeTallyAdded += OnPipeTallyAdded;
                        pipeTallyService.PipeTallyRemoved += OnPipeTallyRemoved;
                    }
                }
            }
        }

        #endregion


        #region Methods

        private void OnPipeTallyAdded(object sender, ElleVo.Common.Events.EventArgs<PipeTally> e)
        {
            AddPipeTallyLayer(e.Value);
        }

        private void OnPipeTallyRemoved(object sender, ElleVo.Common.Events.EventArgs<PipeTally> e)
        {
            RemovePipeTallyLayer(e.Value);
        }

        private void AddPipeTallyLayer(PipeTally pipeTally)
        {
            currentDispatcher.InvokeIfRequired(() =>
            {

                // The child layer takes the tally's name and Id, and the Id is the key that
                // RemovePipeTallyLayer later matches on.
                var newLayer = CreateMapLayer(pipeTally.Name, pipeTally.Id);
                newLayer.IsHitTestVisible = true;

                AddMapLayerViewModel(new PipeTallyMapLayerViewModel(pipeTally, newLayer));

            }, DispatcherPriority.Background);
        }

        private void RemovePipeTallyLayer(PipeTally pipeTally)
        {
            // The lookup runs on the calling thread before dispatch; if no child carries this
            // tally's Id, nothing is removed.
            var vm = mapLayerViewModels.FirstOrDefault(i => i.Id == pipeTally.Id);
            if (vm != null)
            {
                currentDispatcher.InvokeIfRequired(() =>
                {
                    // Removes the child from the parent map layer first, then drops its view model
                    // from this layer's list.
                    this.MapLayer.RemoveMapLayer(vm.MapLayer);
                    this.RemoveMapLayerViewModel(vm);
                }, DispatcherPriority.Background);
            }
        }
        #endregion

        #region Serialization

        public override XName XName  => SerializationName;

        #endregion

        public override void Dispose()
        {
            // Setting null unsubscribes from the service's events before the base class disposes
            // the layers.
            this.PipeTallyService = null;

            base.Dispose();
        }
    }
}
