/*
 * Drag-source callbacks that decide whether a drag may start, start it, and report either a drop
 * or a cancellation.
 */
namespace ElleVo.Common.DragDrop
{
    public interface IDragSource
    {
        void StartDrag(IDragInfo dragInfo);
        bool CanStartDrag(IDragInfo dragInfo);
        void Dropped(IDropInfo dropInfo);
        void DragCancelled();
    }
}
