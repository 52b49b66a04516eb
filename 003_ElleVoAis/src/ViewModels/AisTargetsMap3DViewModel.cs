/*
 * Mirrors the AIS service's targets onto an "AisTargets" layer of one 3D map, keeping one
 * AisTargetMap3DViewModel per MMSI for targets that have static config. The constructor loads the
 * current set. After that, target-added, target-removed and config-changed events from the service
 * are routed through the dispatcher captured at construction before AddItem, RemoveItem or
 * LoadChanges touch vmList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Ais.Models;
using ElleVo.Common.Extensions;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.ViewModels;

namespace ElleVo.Ais.ViewModels;

internal class AisTargetsMap3DViewModel : IDisposable
{
    private readonly IAisService aisService;
    private readonly LayerControl layer;
    /// <summary>
    /// Keyed by MMSI, so each target has at most one model on this layer.
    /// </summary>
    private readonly Dictionary<uint, AisTargetMap3DViewModel> vmList;
    readonly System.Windows.Threading.Dispatcher dispatcher;

    internal AisTargetsMap3DViewModel(Map3D map3D, IAisService aisService)
    {
        Map3D = map3D;
        this.aisService = aisService;
        // Captures the constructing thread's dispatcher; all later event-driven updates to vmList
        // go through it.
        dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

        layer = map3D.CreateLayer("AisTargets");
        vmList = new Dictionary<uint, AisTargetMap3DViewModel>();

        LoadAisTargets();

        this.aisService.TargetAdded += OnAisServiceTargetAdded;
        this.aisService.TargetRemoved += OnAisServiceTargetRemoved;
        this.aisService.ConfigChanged += OnAisServiceConfigChanged;
    }

    public Map3D Map3D { get; }

    void OnAisServiceTargetAdded(object sender, AisTargetEventArgs e)
    {
        dispatcher.InvokeWithoutBlocking(() => AddItem(e.AisTarget));
    }

    void OnAisServiceTargetRemoved(object sender, AisTargetEventArgs e)
    {
        dispatcher.InvokeWithoutBlocking(() => RemoveItem(e.AisTarget.Mmsi));
    }

    void OnAisServiceConfigChanged(object sender, EventArgs e)
    {
        dispatcher.InvokeWithoutBlocking(() => LoadChanges());
    }

    private void LoadAisTargets()
    {
        foreach (var target in aisService.Items.Where(i => i.AisStaticConfig != null).OrderBy(s => s.Mmsi))
            AddItem(target);
    }

    /// <summary>
    /// Reconciles vmList with the service's items. Targets without static config lose their model,
    /// and targets with config but no model get one. Existing models are left as they are, and
    /// MMSIs no longer in aisService.Items are not visited.
    /// </summary>
    private void LoadChanges()
    {
        foreach (var target in aisService.Items)
        {
            if (target.AisStaticConfig == null)
            {
                RemoveItem(target.Mmsi);
                continue;
            }

            if (target.AisStaticConfig != null && !vmList.ContainsKey(target.Mmsi))
                AddItem(target);
        }
    }

    private void AddItem(IAisTarget aisTarget)
    {
        if (aisTarget == null)
            return;

        try
        {
            // Removing first turns AddItem into a replace. A repeated add for the same MMSI
            // disposes the old model, so Dictionary.Add does not meet a duplicate key.
            RemoveItem(aisTarget.Mmsi);
            {
                var config = aisTarget.AisStaticConfig;
                // A target whose static config is null ends up with no model, even if it had one
                // before this call.
                if (config != null)
                    vmList.Add(aisTarget.Mmsi, new AisTargetMap3DViewModel(layer, config, aisTarget));
            }
        }
        catch (Exception)
        {
        }
    }

    private void RemoveItem(uint mmsi)
    {
        // An unknown MMSI is ignored, so removing twice is harmless.
        if (vmList.TryGetValue(mmsi, out var model))
        {
            model.Dispose();
            vmList.Remove(mmsi);
        }
    }

    /// <summary>
    /// Unsubscribes and disposes the per-target view models; the layer is not disposed here.
    /// </summary>
    public void Dispose()
    {
        aisService.TargetAdded -= OnAisServiceTargetAdded;
        aisService.TargetRemoved -= OnAisServiceTargetRemoved;
        aisService.ConfigChanged -= OnAisServiceConfigChanged;
        foreach (var model in vmList.Values)
            model.Dispose();
        vmList.Clear();
    }
}
