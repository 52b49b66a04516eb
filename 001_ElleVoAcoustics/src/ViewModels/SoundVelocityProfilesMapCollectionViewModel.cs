/*
 * Gives every map a "Sound Velocity Profiles" layer. Maps already in the shared MapCollection are
 * handled in the constructor, and maps added later are handled through OnMapAdded. Each layer gets
 * a SoundVelocityProfilesMapLayerViewModel tied to the same profile service.
 */
using System.Linq;
using ElleVo.Acoustics.Models;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Acoustics.ViewModels
{
	public class SoundVelocityProfilesMapCollectionViewModel : MapCollectionViewModel
    {
        ISoundVelocityProfileService service;

        public SoundVelocityProfilesMapCollectionViewModel(ISoundVelocityProfileService service)
        {
            this.service = service;

            var maps = MapCollection.Instance.ToArray();
            foreach (var map in maps)
            {
                AddMap(map);
            }
        }

        public override void Dispose()
        {
            foreach (var mapLayerViewModel in ViewModels)
            {
                mapLayerViewModel.Dispose();
            }
            base.Dispose();
        }

        protected override void OnMapAdded(Map map)
        {
            AddMap(map);
        }
        
        void AddMap(Map map)
        {
            // Any exception while building the layer is swallowed, so that map ends up without a
            // profile layer.
            try
            {
                var svpMapLayer = map.CreateMapLayer("Sound Velocity Profiles");
                // The layer is drawn at z-index 6 and excluded from hit testing, so it takes no
                // mouse input.
                svpMapLayer.ZIndex = 6;
                svpMapLayer.IsHitTestVisible = false;
                map.AddLayer(svpMapLayer);
                var svpElement = map.MapLayerXElements?.FirstOrDefault(l => l.Name == SoundVelocityProfilesMapLayerViewModel.SerializationName);
                ViewModels.Add(new SoundVelocityProfilesMapLayerViewModel(svpMapLayer, service, svpElement));
            }
            catch
            {
            }
        }
    }
}
