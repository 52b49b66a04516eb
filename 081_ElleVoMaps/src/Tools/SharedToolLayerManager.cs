/*
 * Keeps one tools layer's drawn rulers and radii in step with the shared collection in
 * SharedTools. Each shared item added gets a proxy that draws it on this layer, and each item
 * removed has its proxy disposed and dropped. When a proxy reports that its drawing was deleted,
 * the manager asks SharedTools to remove the shared item. That raises the removal event for every
 * manager, so the item disappears from all layers and its proxy here is disposed. Only items added
 * after construction get proxies, because existing ones are not enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModels;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Menu.ViewModels;
using ElleVo.NavViewCore;
using System.ComponentModel.Composition;
using System.Windows;
using ElleVo.Common.Extensions;
using ElleVo.Geodetics.Extensions;
using ElleVo.Modules.Menu;

namespace ElleVo.Maps.Tools
{
    internal class SharedToolLayerManager
    {
        private readonly ToolsLayer toolsLayer;
        private readonly List<RulerProxy> rulerProxies;
        private readonly List<RadiusProxy> radiusProxies;

        /// <summary>
        /// Returns null when no tools layer is given or IoC.Get returns no SharedTools, so callers
        /// must check the result.
        /// </summary>
        public static SharedToolLayerManager Create(ToolsLayer toolsLayer)
        {
            var sharedTools = IoC.Get<SharedTools>();
            if (toolsLayer == null || sharedTools == null)
                return null;

            return new SharedToolLayerManager(toolsLayer, sharedTools);
        }

        private SharedToolLayerManager(ToolsLayer toolsLayer, SharedTools sharedTools)
        {
            this.toolsLayer = toolsLayer;
            SharedTools = sharedTools;

            rulerProxies = new List<RulerProxy>();
            radiusProxies = new List<RadiusProxy>();

            // WeakEventManager holds these handlers weakly, so SharedTools does not keep this
            // manager alive.
            WeakEventManager<SharedTools, SharedRulerEventArgs>.AddHandler(sharedTools, nameof(SharedTools.RulerAdded), OnRulerAdded);
            WeakEventManager<SharedTools, SharedRulerEventArgs>.AddHandler(sharedTools, nameof(SharedTools.RulerRemoved), OnRulerRemoved);

            WeakEventManager<SharedTools, SharedRadiusEventArgs>.AddHandler(sharedTools, nameof(SharedTools.RadiusAdded), OnRadiusAdded);
            WeakEventManager<SharedTools, SharedRadiusEventArgs>.AddHandler(sharedTools, nameof(SharedTools.RadiusRemoved), OnRadiusRemoved);
        }

        public SharedTools SharedTools
        {
            get;
        }

        private void OnRulerAdded(object sender, SharedRulerEventArgs e)
        {
            var rulerProxy = new RulerProxy(e.SharedRuler, toolsLayer);
            rulerProxy.Deleted += OnRulerDeleted;

            rulerProxies.Add(rulerProxy);
        }

        private void OnRulerDeleted(object sender, EventArgs e)
        {
            // Only RulerProxy senders are handled. Removal raises RulerRemoved on every manager
            // when the ruler is still listed, and OnRulerRemoved then disposes this proxy.
            var rulerProxy = sender as RulerProxy;
            if (rulerProxy == null)
                return;

            SharedTools.RemoveRuler(rulerProxy.SharedRuler);
        }

        private void OnRulerRemoved(object sender, SharedRulerEventArgs e)
        {
            // Matches by reference; a ruler with no proxy on this layer is ignored. Dispose
            // unsubscribes the proxy from the shared ruler and disposes its drawn ruler.
            var rulerProxy = rulerProxies.FirstOrDefault(i => i.SharedRuler == e.SharedRuler);
            if (rulerProxy == null)
                return;

            rulerProxy.Dispose();
            rulerProxies.Remove(rulerProxy);
        }

        private void OnRadiusAdded(object sender, SharedRadiusEventArgs e)
        {
            var radiusProxy = new RadiusProxy(e.SharedRadius, toolsLayer);
            radiusProxy.Deleted += OnRadiusDeleted;

            radiusProxies.Add(radiusProxy);
        }

        private void OnRadiusDeleted(object sender, EventArgs e)
        {
            var radiusProxy = sender as RadiusProxy;
            if (radiusProxy == null)
                return;

            // Same route as rulers: RadiusRemoved comes back through OnRadiusRemoved, which
            // disposes this proxy.
            SharedTools.RemoveRadius(radiusProxy.SharedRadius);
        }

        private void OnRadiusRemoved(object sender, SharedRadiusEventArgs e)
        {
            // Matched by reference; radii without a proxy here are ignored.
            var radiusProxy = radiusProxies.FirstOrDefault(i => i.SharedRadius == e.SharedRadius);
            if (radiusProxy == null)
                return;

            radiusProxy.Dispose();
            radiusProxies.Remove(radiusProxy);
        }

        public void Cleanup()
        {
        }
    }
}
