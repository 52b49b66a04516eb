/*
 * A MEF-exported tool that creates one shared radius and lets the user move it by pressing and
 * dragging. The first press creates a SharedRadius with both ends at the cursor and registers it
 * with the injected SharedTools, which tells its listeners. Later presses move both ends to the
 * new point and call NotifyChanged instead. Dragging with capture held moves only the end point.
 * The NonShared policy gives each import its own tool instance, so each instance holds its own
 * radius.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;

namespace ElleVo.Maps.Tools
{
    [Export(typeof(Tool))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class SharedRadiusTool : Tool
    {
        private SharedRadius radius;
        private readonly SharedTools sharedTools;

        /// <summary>
        /// Passes null as the tools layer; MEF supplies the SharedTools instance.
        /// </summary>
        [ImportingConstructor]
        public SharedRadiusTool(SharedTools sharedTools)
            : base(null)
        {
            this.sharedTools = sharedTools;

            DisplayName = "Shared Radius";
        }

        /// <summary>
        /// Subscribed when the radius is created; dropping the field makes the next press create
        /// and register a new radius.
        /// </summary>
        private void OnRadiusDeleted(object sender, EventArgs e)
        {
            radius = null;
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            MapViewport.CaptureMouse();

            var viewportPosition = e.GetPosition(MapViewport);
            var mapPosition = MapViewport.Map.ScreenToWorld(viewportPosition);

            if (radius == null)
            {
                radius = new SharedRadius
                {
                    StartMap = mapPosition,
                    EndMap = mapPosition
                };

                radius.Deleted += OnRadiusDeleted;

                sharedTools.AddRadius(radius);
            }
            else
            {
                // Both ends collapse to the press point, restarting the radius there, and
                // NotifyChanged broadcasts the moved endpoints.
                radius.StartMap = mapPosition;
                radius.EndMap = mapPosition;
                radius.NotifyChanged();
            }

            e.Handled = true;
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            if (!MapViewport.IsMouseCaptured)
                return;

            if (radius == null)
                return;

            // The start stays at the press point; each move notifies, so mirrors update throughout
            // the drag.
            radius.EndMap = MapViewport.Map.ScreenToWorld(e.GetPosition(MapViewport));
            radius.NotifyChanged();
        }

        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (!MapViewport.IsMouseCaptured)
                return;

            MapViewport.ReleaseMouseCapture();
            e.Handled = true;
        }

        public override void HandleUnselected()
        {
        }

        /// <summary>
        /// Does nothing without a radius; otherwise unregisters it from SharedTools, which raises
        /// RadiusRemoved only if it was still listed.
        /// </summary>
        public override void Clear()
        {
            if (radius == null)
                return;

            sharedTools.RemoveRadius(radius);
            radius = null;
        }
    }
}
