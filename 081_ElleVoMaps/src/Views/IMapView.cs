/*
 * Hosts a map and controls its overlays. The scale bar, north arrow, coordinate text and station
 * text can each be shown or hidden; calling a Show method with no argument shows that overlay.
 * Text and scale bar updates, and Cleanup, are also offered.
 */
namespace ElleVo.Maps.Views
{
    public interface IMapView
    {
        Map Map { get; }
        void SetMap(Map map);

        void ShowScaleBar(bool isVisible = true);
        void ShowNorthArrow(bool isVisible = true);
        void ShowCoordinateText(bool isVisible = true);
        void ShowStationText(bool isVisible = true);

        void UpdateScaleBar();
        void SetCoordinateText(string value);
        void SetStationText(string value);

        void Cleanup();
    }
}
