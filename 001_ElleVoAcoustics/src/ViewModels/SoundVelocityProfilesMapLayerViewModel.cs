/*
 * Keeps one child entity layer per sound velocity profile inside a map layer, following the
 * profile service. The constructor subscribes to the service's added and removed events through
 * the SoundVelocityProfileService property, then creates layers for the profiles already present.
 * An added profile gets a layer unless one with the same Id exists, and a removed profile loses
 * its layer, matched by Id. Dispose disposes the children, clears the map layer and unsubscribes.
 */
using System.Linq;
using System.Xml.Linq;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Acoustics.ViewModels
{
    public class SoundVelocityProfilesMapLayerViewModel : MapLayerViewModel
    {
        ISoundVelocityProfileService soundVelocityProfileService;

        internal const string SerializationName = "Observations";

        public SoundVelocityProfilesMapLayerViewModel(MapLayer mapLayer, ISoundVelocityProfileService service, XElement dataSetXElement = null) : base(mapLayer)
        {
            SoundVelocityProfileService = service;

            foreach (var svp in SoundVelocityProfileService.SoundVelocityProfiles)
            {
                // Only the first profile with each name gets a layer here. With two profiles named
                // A, the second is not the first match for A and is skipped.
                if (ReferenceEquals(svp, SoundVelocityProfileService.SoundVelocityProfiles.FirstOrDefault(s => s.Name == svp.Name)))
                {
                    AddSVPLayer(svp);
                }
            }
        }

        ISoundVelocityProfileService SoundVelocityProfileService
        {
            get => soundVelocityProfileService;
            set
            {
                // The old service is unhooked before the new one is hooked, so this setter never
                // attaches handlers to one service twice. Setting null only detaches.
                if (ReferenceEquals(soundVelocityProfileService, value))
                    return;
                if (soundVelocityProfileService != null)
                {
                    soundVelocityProfileService.SoundVelocityProfileAdded -= OnAdded;
                    soundVelocityProfileService.SoundVelocityProfileRemoved -= OnRemoved;
                }

                soundVelocityProfileService = value;

                if (soundVelocityProfileService != null)
                {
                    soundVelocityProfileService.SoundVelocityProfileAdded += OnAdded;
                    soundVelocityProfileService.SoundVelocityProfileRemoved += OnRemoved;
                }
            }
        }

        void OnRemoved(object sender, EventArgs<SoundVelocityProfile> e)
        {
            RemoveSVPLayer(e.Value);
        }

        void OnAdded(object sender, EventArgs<SoundVelocityProfile> e)
        {
            AddSVPLayer(e.Value);
        }

        void AddSVPLayer(SoundVelocityProfile profile, XElement dataSetsXElement = null)
        {
            // A profile whose Id already has a child layer is ignored, so a repeated added event
            // creates no second layer.
            if (!mapEntityLayerViewModels.Where(s => s.Id == profile.Id).Any())
            {
                var svpEntityLayer = MapLayer.CreateEntityLayer(profile.Name, profile.Id);
                MapLayer.AddLayer(svpEntityLayer);
                AddMapEntityLayerViewModel(new SoundVelocityProfileEntityLayerViewModel(svpEntityLayer, profile, null));
            }
        }
        
        void RemoveSVPLayer(SoundVelocityProfile sp)
        {
            // Finds the child layer by profile Id. A profile with no child layer is ignored.
            var mapEntityLayerViewModels = mapLayerViewModels.FirstOrDefault(i => i.Id == sp.Id);

            if (mapEntityLayerViewModels != null)
            {
                MapLayer.RemoveMapLayer(mapEntityLayerViewModels.MapLayer);
                RemoveMapLayerViewModel(mapEntityLayerViewModels);
            }
        }

        public override XName XName => SerializationName;
        public override void Dispose()
        {
            // Iterates a snapshot taken by ToArray, then clears the list.
            foreach (var mapLayerViewModel in mapLayerViewModels.ToArray())
            {
                mapLayerViewModel.Dispose();
            }
            mapLayerViewModels.Clear();

            MapLayer.Clear();
            SoundVelocityProfileService = null;
            base.Dispose();
            SoundVelocityProfileService = null;
        }
    }
}
