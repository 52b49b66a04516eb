/*
 * A marker that reacts to a click through OnClick.
 */
namespace ElleVo.Common.Charts.ViewModels
{
    public interface ISelectableMarker
    {
        void OnClick();
    }
}
