/*
 * Routes manipulation on a map layer to one selected handle. OnManipulationStarting chooses the
 * handle, Translate, Rotate and GetCenterOfRotation act on it, and OnManipulationCompleted
 * notifies it and clears the selection. When no handle is selected, each of these calls does
 * nothing.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace ElleVo.Maps
{
    public class InteractiveEntityLayer : MapEntityLayer, IManipulative
    {
        private IHandle selectedHandle;

        public InteractiveEntityLayer(Map map, string layerName, System.Guid id)
            : base(map, id, layerName)
        {
            // Hit testing must stay enabled for the element to receive the input the attached
            // behavior works on.
            this.IsHitTestVisible = true;

            // Handle single point manipulations.
            var tzr = new TranslateZoomRotateBehavior {SupportedGestures = ManipulationModes.TranslateX | ManipulationModes.TranslateY | ManipulationModes.Rotate};
            Interaction.GetBehaviors(this).Add(tzr);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
        }

        public void AddHandle(IHandle handle)
        {
            this.AddVisual(handle.Visual);
        }

        public void RemoveHandle(IHandle handle)
        {
            this.DeleteVisual(handle.Visual);
        }

        public void OnManipulationStarting(IHandle handle)
        {
            this.selectedHandle = handle;
            this.selectedHandle?.OnManipulationStarting();
        }

        public void OnManipulationCompleted()
        {
            this.selectedHandle?.OnManipulationCompleted();
            this.selectedHandle = null;
        }

        public Point GetCenterOfRotation()
        {
            // Converts the handle's projected position through map coordinates to view
            // coordinates; returns (0,0) when nothing is selected.
            return this.selectedHandle != null ? this.Map.Projection.MapToView(Projection.ProjectToMap(this.selectedHandle.Projected2D)) : default(Point);
        }

        public void Translate(double offsetX, double offsetY)
        {
            this.selectedHandle?.Translate(offsetX, offsetY);
        }

        public void Rotate(double angle)
        {
            this.selectedHandle?.Rotate(angle);
        }
    }
}
