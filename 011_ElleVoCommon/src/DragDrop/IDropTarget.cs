/*
 * Drop-target callbacks: one for a drag passing over the target and one for the final drop.
 */
namespace ElleVo.Common.DragDrop
{
    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }
}
