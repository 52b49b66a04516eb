/*
 * Edits the AIS persistent configuration through a working AisServiceConfig built from the
 * service's config. Its per-MMSI target graphics appear as Items rows and its default layer config
 * as AisLayerConfig. Add and Remove change Config.TargetGraphics and Items together, so rows and
 * model entries stay paired. HasChanges compares the working config with the service's;
 * SaveChanges hands it to UpdateConfig and rebuilds, while RevertChanges only rebuilds from the
 * service. The constructor subscribes to the service's ConfigChanged, and closing the screen
 * unsubscribes.
 */
using Caliburn.Micro;
using ElleVo.Ais.Models;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxImage = ElleVo.Framework.MessageBoxImage;
using MessageBoxResult = ElleVo.Framework.MessageBoxResult;

namespace ElleVo.Ais.ViewModels
{
  partial class AisDisplayServiceViewModel : SaveableScreen, IAddRemove
  {
    private readonly IAisService aisService;
    private IAisTarget selectedAvailableTarget;
    private uint newMmsi;
    private AisLayerConfigViewModel aisLayerConfig;
    private AisTargetGraphicConfigViewModel selectedItem;

    public AisDisplayServiceViewModel(IAisService aisService, DialogButtons buttons = DialogButtons.None)
        : base(buttons)
    {
      DisplayName = "AIS Persistent Configuration";
      this.aisService = aisService;
      // Items must exist before UpdateFromModel below, which clears and refills it.
      Items = new BindableCollection<AisTargetGraphicConfigViewModel>();
      NewMMSI = 0;
      // The buttons view model receives this instance as its IAddRemove target, so its buttons go
      // through CanAdd, Add, CanRemove and Remove here.
      AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this);
      UpdateFromModel();
      aisService.ConfigChanged += OnServiceConfigChanged;
    }

    public AisServiceConfig Config { get; private set; }

    protected override void OnDeactivate(bool close)
    {
      base.OnDeactivate(close);
      if (close)
      {
        SelectedItem = null;
        // Closing unsubscribes so the service's event no longer references this view model; a
        // deactivation without close keeps the subscription.
        aisService.ConfigChanged -= OnServiceConfigChanged;
      }
    }

    public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; }
    public IEnumerable<IAisTarget> AvailableTargets => aisService.Items;

    public IAisTarget SelectedAvailableTarget
    {
      get { return selectedAvailableTarget; }
      set
      {
        if (Equals(value, selectedAvailableTarget))
        {
          return;
        }

        selectedAvailableTarget = value;
        // Picking a live target fills NewMMSI with its MMSI, and clearing the pick resets NewMMSI
        // to 0.
        NewMMSI = selectedAvailableTarget?.Mmsi ?? 0;
        NotifyOfPropertyChange("SelectedAvailableTarget");
      }
    }

    public uint NewMMSI
    {
      get { return newMmsi; }
      set
      {
        if (value == newMmsi)
        {
          return;
        }

        newMmsi = value;
        NotifyOfPropertyChange("NewMMSI");
      }
    }

    public AisLayerConfigViewModel AisLayerConfig
    {
      get { return aisLayerConfig; }
      private set
      {
        if (aisLayerConfig == value)
        {
          return;
        }

        aisLayerConfig = value;
        NotifyOfPropertyChange("AisLayerConfig");
      }
    }

    public BindableCollection<AisTargetGraphicConfigViewModel> Items { get; }

    public AisTargetGraphicConfigViewModel SelectedItem
    {
      get { return selectedItem; }
      set
      {
        if (selectedItem == value)
        {
          return;
        }

        selectedItem = value;

        NotifyOfPropertyChange("SelectedItem");
        // SelectedItemVisibility is derived from selectedItem, so it is announced whenever the
        // selection changes.
        NotifyOfPropertyChange("SelectedItemVisibility");
      }
    }

    public Visibility SelectedItemVisibility
    {
      get
      {
        if (selectedItem != null)
        {
          return Visibility.Visible;
        }

        return Visibility.Collapsed;
      }
    }

    public bool CanRemove()
    {
      return selectedItem != null;
    }

    public void Remove()
    {
      if (SelectedItem == null)
      {
        return;
      }

      // Any answer but Yes leaves both the config and the rows untouched.
      if (MessageBox.Show($"Are you sure you wish to remove graphics config for {selectedItem.MMSI}?", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
      {
        return;
      }

      var removeItem = this.SelectedItem.Config;

      Config.TargetGraphics.Remove(removeItem);
      Items.Remove(SelectedItem);
    }

    public bool CanAdd()
    {
      // Adding is blocked while any row already has the MMSI in NewMMSI; with rows for 111 and
      // 222, NewMMSI 222 gives false and 333 gives true.
      var val = Items.Any((s) => s.MMSI == newMmsi);
      if (val)
      {
        return false;
      }

      return true;
    }

    public void Add()
    {
      if (!CanAdd())
      {
        return;
      }

      var newItem = new AisTargetGraphicConfig { MMSI = newMmsi };
      Config.TargetGraphics.Add(newItem);

      // The row is linked to whichever live target is currently picked in the available list,
      // which may be null.
      var newItemVm = new AisTargetGraphicConfigViewModel(newItem, aisService.FileService)
                              .WithAisTarget(SelectedAvailableTarget);

      Items.Add(newItemVm);
      SelectedItem = newItemVm;
    }

    private void UpdateFromModel()
    {
      Config = new AisServiceConfig(aisService.Config);
      AisLayerConfig = new AisLayerConfigViewModel(Config.DefaultAisLayerConfig);

      // The selection is remembered by position because the rows are rebuilt as new objects; if
      // row 3 was selected and only 2 rows remain after the rebuild, the index is clamped to 1 and
      // the last row is selected.
      var selectedIndex = Items.IndexOf(SelectedItem);

      Items.Clear();
      // Each row is linked to the live target that the service finds for its MMSI.
      Items.AddRange(Config.TargetGraphics.Select((i) => new AisTargetGraphicConfigViewModel(i, aisService.FileService)
                                                                .WithAisTarget(aisService.Find(i.MMSI))));

      if (selectedIndex >= Items.Count)
      {
        selectedIndex = Items.Count - 1;
      }

      if (selectedIndex >= 0)
      {
        SelectedItem = Items[selectedIndex];
      }
    }

    public override bool HasChanges()
    {
      // Any difference between the working config and the service's, as judged by
      // AisServiceConfig.Equals, counts as unsaved changes.
      return !Config.Equals(aisService.Config);
    }

    public override void SaveChanges()
    {
      // After saving, the working config is rebuilt from the service, so later HasChanges calls
      // compare against what was stored.
      aisService.UpdateConfig(Config, false);
      UpdateFromModel();
    }

    public override void RevertChanges()
    {
      UpdateFromModel();
    }
  }
}
