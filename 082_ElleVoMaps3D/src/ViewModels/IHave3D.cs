/*
 * Lets a view model hand out its level-of-detail control and its control container.
 */
using ElleVo.Maps3D.Lib3D.Controls;


namespace ElleVo.Maps3D.ViewModels
{
    public interface IHave3D
    {
        LodControlBase GetLodControlBase();

        LodControlsContainer GetLodControlsContainer();
    }
}
