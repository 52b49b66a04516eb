/*
 * Mirrors one SharedRuler as a local Ruler drawn on a given tools layer and keeps the two in step
 * in both directions. Edits to the local ruler are copied into the shared ruler and broadcast with
 * NotifyChanged. Shared Changed notifications are copied back and redrawn. A local deletion is
 * passed on through the shared ruler's NotifyDeleted and then through the proxy's own Deleted
 * event.
 */
using System;

namespace ElleVo.Maps.Tools
{
    internal class RulerProxy
    {
        private readonly ToolsLayer toolsLayer;
        private readonly Ruler ruler;

        public RulerProxy(SharedRuler sharedRuler, ToolsLayer toolsLayer)
        {
            this.SharedRuler = sharedRuler;
            this.toolsLayer = toolsLayer;

            ruler = new Ruler(toolsLayer)
            {
                StartMap = this.SharedRuler.StartMap,
                EndMap = this.SharedRuler.EndMap
            };

            ruler.Deleted += OnRulerDeleted;
            ruler.Edited += OnRulerEdited;
            ruler.UpdateRuler();

            // Only Changed is subscribed on the shared ruler, and Dispose removes that
            // subscription.
            sharedRuler.Changed += OnRulerChanged;
        }

        public SharedRuler SharedRuler
        {
            get;
        }

        public event EventHandler<EventArgs> Deleted;

        private void OnRulerDeleted(object sender, EventArgs e)
        {
            SharedRuler.NotifyDeleted();

            Deleted?.Invoke(this, EventArgs.Empty);
        }

        private void OnRulerEdited(object sender, EventArgs e)
        {
            // The NotifyChanged below reaches every proxy of this shared ruler, this one included,
            // so this ruler is also reset to the same endpoints and redrawn.
            SharedRuler.StartMap = ruler.StartMap;
            SharedRuler.EndMap = ruler.EndMap;

            SharedRuler.NotifyChanged();
        }

        private void OnRulerChanged(object sender, EventArgs e)
        {
            ruler.StartMap = SharedRuler.StartMap;
            ruler.EndMap = SharedRuler.EndMap;

            ruler.UpdateRuler();
        }

        public void Dispose()
        {
            SharedRuler.Changed -= OnRulerChanged;
            ruler.Dispose();
        }
    }
}
