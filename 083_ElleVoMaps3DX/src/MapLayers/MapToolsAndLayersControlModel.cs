/*
 * View model for the map tools and layers panel. It exposes the map and its root layer tree, plus
 * two bindable flags whose changes raise notifications through SetProperty.
 */
using ElleVo.Common.ViewModel;

namespace ElleVo.Maps3DX.MapLayers
{
    public class MapToolsAndLayersControlModel : BindableObject
    {
        public MapToolsAndLayersControlModel(MapControlModel map)
        {
            Map = map;
        }

        public MapControlModel Map { get; }

        //
        // Root GroupLayer
        //
        public GroupLayer Layers => Map.Layers;

        /// <summary>
        /// The panel starts pinned down.
        /// </summary>
        private bool controlPinnedDown = true;
        public bool ControlPinnedDown
        {
            get => controlPinnedDown;
            set => SetProperty(ref controlPinnedDown, value);
        }

        private bool isFollowModePaused = false;
        public bool IsFollowModePaused
        {
            get => isFollowModePaused;
            set => SetProperty(ref isFollowModePaused, value);
        }

    }
}
