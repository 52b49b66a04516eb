/*
 * Shows one pipe tally on the map as a layer that holds a single entity layer. That entity layer
 * carries the tally's name and Id and is wrapped in a PipeTallyEntityLayerViewModel. The tally is
 * held only as a reference, and no events from it are watched here.
 */
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Events;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Pipelines.Models;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipeTallyMapLayerViewModel : MapLayerViewModel
    {
        #region Constructors

        public PipeTallyMapLayerViewModel(PipeTally pipeTally, MapLayer layer) : base(layer)
        {
            this.PipeTally = pipeTally;

            AddPipeTallyEntity(pipeTally);
        }

        #endregion

        #region Properties

        private PipeTally pipeTally;

        [Browsable(false)]
        public PipeTally PipeTally
        {
            get
            {
                return pipeTally;
            }

            // Only stores the new tally; changing it does not rebuild the entity layer created in
            // the constructor.
            set
            {
                if (pipeTally != value)
                {
                    pipeTally = value;
                }
            }
        }


        #endregion

        #region Methods

        private void AddPipeTallyEntity(PipeTally pipeTally)
        {
            var layer = CreateEntityLayer(pipeTally.Name, pipeTally.Id);
            layer.IsHitTestVisible = true;

            AddMapEntityLayerViewModel(new PipeTallyEntityLayerViewModel(pipeTally, layer));
        }

        private void RemovePipeTallyEntity(PipeTally pipeTally)
        {
            // Matches the entity layer by the tally's Id, the same key that AddPipeTallyEntity
            // gives it; without a match nothing changes.
            var vm = this.mapEntityLayerViewModels.FirstOrDefault(i => i.Id == pipeTally.Id);
            if (vm != null)
            {
                MapLayer.RemoveLayer(vm.EntityLayer);
                RemoveMapEntityLayerViewModel(vm);
            }
        }

        public override void Dispose()
        {
            // Clears the tally reference before the base class disposes the layer.
            this.PipeTally = null;

            base.Dispose();
        }
        #endregion

        #region Serialization

        internal const string SerializationName = "PipeTally";

        public override XName XName => SerializationName;

        #endregion
    }
}
