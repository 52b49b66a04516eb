/*
 * Lets the user place one shared ruler by pressing and dragging, publishing it through the
 * injected SharedTools so other listeners can mirror it. The first valid press creates a
 * SharedRuler with both ends at the cursor, subscribes to its deletion and adds it to SharedTools.
 * Later presses restart the ruler at the new point and call NotifyChanged. Dragging with capture
 * held moves only the end point, followed by NotifyChanged each time. Positions are used as
 * converted, with no snapping.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using ElleVo.Common.Extensions;

namespace ElleVo.Maps.Tools
{
    [Export(typeof(Tool))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class SharedRulerTool : Tool
    {
        private SharedRuler ruler;
        private readonly SharedTools sharedTools;

        [ImportingConstructor]
        public SharedRulerTool(SharedTools sharedTools)
            : base(null)
        {
            this.sharedTools = sharedTools;

            DisplayName = "Shared Ruler";
        }

        /// <summary>
        /// Dropping the deleted ruler makes the next press create and register a new one rather
        /// than move one that is gone.
        /// </summary>
        private void OnRulerDeleted(object sender, EventArgs e)
        {
            ruler = null;
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            MapViewport.CaptureMouse();

            var viewportPosition = e.GetPosition(MapViewport);
            var mapPosition = MapViewport.Map.ScreenToWorld(viewportPosition);

            // Capture is already taken, so an invalid position releases it before returning.
            if (!mapPosition.IsValid())
            {
                MapViewport.ReleaseMouseCapture();
                return;
            }

            if (ruler == null)
            {
                ruler = new SharedRuler
                {
                    StartMap = mapPosition,
                    EndMap = mapPosition
                };

                ruler.Deleted += OnRulerDeleted;

                sharedTools.AddRuler(ruler);
            }
            else
            {
                ruler.StartMap = mapPosition;
                ruler.EndMap = mapPosition;
                ruler.NotifyChanged();
            }

            e.Handled = true;
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            if (!MapViewport.IsMouseCaptured)
                return;

            if (ruler == null)
                return;

            // The start stays where the press was; notifying on every move keeps mirrored rulers
            // following the drag.
            ruler.EndMap = MapViewport.Map.ScreenToWorld(e.GetPosition(MapViewport));
            ruler.NotifyChanged();
        }

        /// <summary>
        /// Only gives back the capture taken by a press; a button-up without capture is left
        /// unhandled.
        /// </summary>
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

        public override void Clear()
        {
            if (ruler == null)
                return;

            // Unsubscribing first detaches this tool from the discarded ruler. RemoveRuler then
            // raises RulerRemoved if the ruler was listed, and the field is cleared.
            ruler.Deleted -= OnRulerDeleted;

            sharedTools.RemoveRuler(ruler);
            ruler = null;
        }
    }
}
