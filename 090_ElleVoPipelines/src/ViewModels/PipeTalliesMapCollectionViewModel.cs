/*
 * Adds a pipe-tally layer to each map: one for every map already in MapCollection.Instance at
 * construction, and one for every map reported later through OnMapAdded. Each layer is wrapped in
 * a PipeTalliesMapLayerViewModel that shares the same tally service, and
 * ProjectConfigurationChanged passes a configuration change on to every tally.
 */
using System.Linq;
using ElleVo.Maps;
using ElleVo.Pipelines.Models;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipeTalliesMapCollectionViewModel : MapCollectionViewModel
    {
        #region Declarations

        private IPipeTallyService pipeTallyService;

        #endregion

        public PipeTalliesMapCollectionViewModel(IPipeTallyService pipeTallyService) : base()
        {
            this.pipeTallyService = pipeTallyService;

            // Iterates over a copied array, so maps added to the collection during the loop do not
            // disturb the enumeration.
            foreach (var map in MapCollection.Instance.ToArray())
            {
                AddMap(map);
            }
        }

        #region Methods

        protected override void OnMapAdded(Map map)
        {
            AddMap(map);
        }

        private void AddMap(Map map)
        {
            var mapLayer = map.CreateMapLayer(LocalizedResources.Strings.ResourceManager.GetString("PipeTallies"));
            mapLayer.ZIndex = 70;
            mapLayer.IsHitTestVisible = true;

            map.AddLayer(mapLayer);

            ViewModels.Add(new PipeTalliesMapLayerViewModel(mapLayer, pipeTallyService));
        }


        protected void ProjectConfigurationChanged()
        {
            foreach (var pipe in pipeTallyService.PipeTallies)
            {
                pipe.NotifyConfigChanged();
            }
        }
        #endregion
    }
}
