/*
 * Keeps one Radius tool on a tools layer in step with a SharedRadius. Edits made through the
 * tool's handles are copied into the shared object and announced with NotifyChanged. When the
 * shared object raises Changed, its points are copied back and the tool is redrawn. The tool's
 * Deleted event is re-raised with the proxy as sender.
 */
using System;

namespace ElleVo.Maps.Tools
{
    internal class RadiusProxy
    {
        #region Fields
        private readonly ToolsLayer toolsLayer;
        private readonly Radius radius;
        #endregion

        #region Construction
        public RadiusProxy(SharedRadius sharedRadius, ToolsLayer toolsLayer)
        {
            SharedRadius = sharedRadius;
            this.toolsLayer = toolsLayer;
            // The points are set before the first UpdateRuler, which creates the handles at those
            // positions.
            radius = new Radius(toolsLayer) { StartMap = SharedRadius.StartMap, EndMap = SharedRadius.EndMap };
            radius.Deleted += OnRadiusDeleted;
            radius.Edited += OnRadiusEdited;
            radius.UpdateRuler();
            sharedRadius.Changed += OnRadiusChanged;
        }
        #endregion

        #region Properties

        public SharedRadius SharedRadius { get; }

        #endregion

        #region Event Handlers
        public event EventHandler<EventArgs> Deleted;

        private void OnRadiusDeleted(object sender, EventArgs e)
        {
            Deleted?.Invoke(this, EventArgs.Empty);
        }

        private void OnRadiusEdited(object sender, EventArgs e)
        {
            SharedRadius.StartMap = radius.StartMap;
            SharedRadius.EndMap = radius.EndMap;
            SharedRadius.NotifyChanged();
        }

        private void OnRadiusChanged(object sender, EventArgs e)
        {
            radius.StartMap = SharedRadius.StartMap;
            radius.EndMap = SharedRadius.EndMap;
            radius.UpdateRuler();
        }
        #endregion

        public void Dispose()
        {
            radius.Dispose();
        }
    }
}
