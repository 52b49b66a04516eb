/*
 * Shows the AIS service's current targets as AisTargetViewModel rows keyed by MMSI, with commands
 * to create or edit the graphics config of the selected target. The service's added and removed
 * events only enqueue AddRemoveTarget records into a bounded concurrent queue. UpdateData drains
 * that queue, applies the adds and removes to VesselVMs in arrival order, then calls Update on
 * every row. The rows are filled and the events subscribed when the view loads, and both are
 * undone when the screen closes. Config edits reach the service through UpdateConfig or
 * UpdateStaticConfig only after the dialog returns true.
 */
using Caliburn.Micro;
using ElleVo.Ais.Models;
using ElleVo.Common.Extensions;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using ElleVo.Common.Collections;
using Application = System.Windows.Application;
using ElleVo.Common.Commands;
using System.Windows.Input;
using Screen = Caliburn.Micro.Screen;

namespace ElleVo.Ais.ViewModels
{
  [Export(typeof(AisTargetsViewModel))]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  class AisTargetsViewModel : DispatchPeriodicTool
  {
    private readonly Dispatcher dispatcher;
    private readonly object syncLock;
    private readonly IAisService aisService;
    private RelayCommand addConfigCommand;
    private RelayCommand editConfigCommand;
    /// <summary>
    /// Capacity 50; the service's events land here instead of touching VesselVMs directly.
    /// </summary>
    private FixedSizedConcurrentQueue<AddRemoveTarget> updates = new FixedSizedConcurrentQueue<AddRemoveTarget>(50);
    private AisTargetViewModel selectedTargetVM;

    [ImportingConstructor]
    public AisTargetsViewModel(IAisService aisProvider)
    {
      // A null service throws ArgumentNullException at construction.
      aisService = aisProvider ?? throw new ArgumentNullException();
      DisplayName = "AIS Vessels";
      VesselVMs = new BindableCollection<AisTargetViewModel>();
      syncLock = new object();
      // The dispatcher is taken from the running WPF application, so construction needs
      // Application.Current to be set.
      dispatcher = Application.Current.Dispatcher;
    }

    private void Invoke(Action callback)
    {
      dispatcher.InvokeIfRequired(callback);
    }

    protected override void OnViewLoaded(object view)
    {
      base.OnViewLoaded(view);
      UpdateVesselViewModels();
      aisService.TargetAdded += OnVesselAdded;
      aisService.TargetRemoved += OnVesselRemoved;
      // The rows are filled from the service before the handlers and the periodic run start, so
      // later changes arrive through the queue.
      Start(1500);
    }

    protected override void OnDeactivate(bool close)
    {
      base.OnDeactivate(close);
      if (close)
      {
        aisService.TargetAdded -= OnVesselAdded;
        aisService.TargetRemoved -= OnVesselRemoved;
        Stop();
        // Closing also clears all rows; a deactivation without close keeps the subscriptions and
        // the periodic run.
        Cleanup();
      }
    }

    public BindableCollection<AisTargetViewModel> VesselVMs { get; private set; }

    public AisTargetViewModel SelectedTargetVM
    {
      get { return selectedTargetVM; }
      set
      {
        // There is no equality check, so every assignment raises the notification, even for the
        // same row.
        selectedTargetVM = value;
        NotifyOfPropertyChange("SelectedTargetVM");
      }
    }

    private void OnVesselRemoved(object sender, AisTargetEventArgs e)
    {
      updates.Enqueue(new AddRemoveTarget(e.AisTarget, false));
    }

    private void Remove(IAisTarget item)
    {
      // SingleOrDefault throws if more than one row carries the MMSI.
      var vVm = VesselVMs.SingleOrDefault((s) => s.MMSI == item.Mmsi);
      if (vVm != null)
      {
        VesselVMs.Remove(vVm);
      }
    }

    private void OnVesselAdded(object sender, AisTargetEventArgs e)
    {
      updates.Enqueue(new AddRemoveTarget(e.AisTarget, true));
    }

    private void Add(IAisTarget item)
    {
      // Any existing row for the MMSI is replaced by a new one.
      var vVm = VesselVMs.SingleOrDefault((s) => s.MMSI == item.Mmsi);
      if (vVm != null)
      {
        VesselVMs.Remove(vVm);
      }

      VesselVMs.Add(new AisTargetViewModel(item));
    }

    private void UpdateVesselViewModels()
    {
      Invoke(() =>
      {
        // Cleanup runs first so that reloading does not duplicate rows.
        Cleanup();
        if (aisService.Items != null)
        {
          foreach (var item in aisService.Items)
          {
            Add(item);
          }
        }
      });
    }

    private void Cleanup()
    {
      Invoke(() =>
      {
        // Iterating a snapshot lets rows be removed without altering the collection being
        // enumerated.
        foreach (var vm in VesselVMs.ToArray())
        {
          VesselVMs.Remove(vm);
        }
      });
    }

    public ICommand AddConfigCommand
    {
      get
      {
        if (addConfigCommand == null)
        {
          addConfigCommand = new RelayCommand(param => AddConfig(),
              param => CanAddConfig());
        }

        return addConfigCommand;
      }
    }

    private void AddConfig()
    {
      if (SelectedTargetVM == null)
      {
        return;
      }

      // The new config is built from the service's config before the dialog, so it can be sent
      // back whole with the added entry.
      var newConfig = new AisServiceConfig(aisService.Config);

      var targetConfig = new AisTargetGraphicConfig { MMSI = SelectedTargetVM.AisTarget.Mmsi };

      var optional = new Dictionary<string, object>
            {
                { "SizeToContent", SizeToContent.WidthAndHeight},                
            };

      // GetValueOrDefault turns a null dialog result into false, the same as Cancel.
      bool b = DialogHelper.ShowDialog(new AisTargetGraphicConfigViewModel(targetConfig, aisService.FileService, DialogButtons.OKCancel)
                                            .WithAisTarget(SelectedTargetVM.AisTarget), null, optional).GetValueOrDefault();

      if (b)
      {
        newConfig.TargetGraphics.Add(targetConfig);

        aisService.UpdateConfig(newConfig, false);
      }
    }

    public bool CanAddConfig()
    {
      if (SelectedTargetVM == null)
      {
        return false;
      }

      // Adding is offered only for a target without a static config, and CanEditConfig requires
      // the opposite, so at most one of the two commands is enabled.
      return (SelectedTargetVM.AisTarget.AisStaticConfig == null);
    }

    public ICommand EditConfigCommand
    {
      get
      {
        return editConfigCommand ??
            (editConfigCommand = new RelayCommand(param => EditConfig(), param => CanEditConfig()));
      }
    }

    private void EditConfig()
    {
      // The null-conditional makes the whole chain null when no row is selected, so this returns
      // in that case too.
      if (SelectedTargetVM?.AisTarget.AisStaticConfig == null)
      {
        return;
      }

      // The dialog edits a new AisTargetGraphicConfig constructed from the current static config,
      // and that object reaches the service only on OK.
      var targetConfig = new AisTargetGraphicConfig(SelectedTargetVM.AisTarget.AisStaticConfig.Config);

      var optional = new Dictionary<string, object>
            {
                { "SizeToContent", SizeToContent.WidthAndHeight },
            };

      bool b = DialogHelper.ShowDialog(
          new AisTargetGraphicConfigViewModel(targetConfig, aisService.FileService, DialogButtons.OKCancel)
              .WithAisTarget(SelectedTargetVM.AisTarget),
          null,
          optional).GetValueOrDefault();

      if (b)
      {
        aisService.UpdateStaticConfig(targetConfig);
      }
    }

    public bool CanEditConfig()
    {
      if (SelectedTargetVM == null)
      {
        return false;
      }

      return SelectedTargetVM.AisTarget.AisStaticConfig != null;
    }

    public override PaneLocation PreferredLocation
    {
      get { return PaneLocation.Left; }
    }

    public override double PreferredHeight
    {
      get
      {
        return 200;
      }
    }

    protected override void UpdateData()
    {
      try
      {
        var targetQueue = new List<AddRemoveTarget>();
        // Draining first fixes the batch; events raised while it is applied wait for the next run.
        while (updates.TryDequeue(out AddRemoveTarget target))
        {
          targetQueue.Add(target);
        }

        // ToDictionary throws if two rows share an MMSI; the catch below logs that and the run
        // ends.
        var existingVMs = VesselVMs.ToDictionary((s) => s.MMSI, (s) => s);

        var newVMs = new Dictionary<uint, AisTargetViewModel>();

        foreach (AddRemoveTarget target in targetQueue)
        {
          if (target.IsAdd)
          {
            // An add first drops the row that existed before this batch; if add 7 arrives twice in
            // one batch, the second add also removes the row made by the first.
            if (existingVMs.TryGetValue(target.Target.Mmsi, out AisTargetViewModel existingTargetVm))
            {
              VesselVMs.Remove(existingTargetVm);
              existingVMs.Remove(target.Target.Mmsi);
            }
            if (newVMs.TryGetValue(target.Target.Mmsi, out AisTargetViewModel previousVm))
            {
              VesselVMs.Remove(previousVm);
            }
            var newTarget = new AisTargetViewModel(target.Target);
            VesselVMs.Add(newTarget);
            // A later add for the same MMSI in this batch replaces the row recorded here.
            newVMs[target.Target.Mmsi] = newTarget;
          }
          else
          {
            // A remove drops the pre-existing row if there is one, otherwise the row this batch
            // added; with add 9 then remove 9 queued and no earlier row, the new row is removed
            // again.
            if (existingVMs.TryGetValue(target.Target.Mmsi, out AisTargetViewModel existingTargetVm))
            {
              VesselVMs.Remove(existingTargetVm);
            }
            else if (newVMs.TryGetValue(target.Target.Mmsi, out AisTargetViewModel newVm))
            {
              VesselVMs.Remove(newVm);
            }
          }
        }

        // Rows are refreshed from a snapshot after all adds and removes, so each remaining row
        // gets one Update per run.
        foreach (var v in VesselVMs.ToArray())
        {
          v.Update();
        }
      }
      catch (Exception ex)
      {
        // Any exception is written to the trace and swallowed, and changes applied before the
        // failure remain in the list.
        Trace.WriteLine("Error in updating ais targets display: " + ex.ToString());
      }
    }
  }
}
