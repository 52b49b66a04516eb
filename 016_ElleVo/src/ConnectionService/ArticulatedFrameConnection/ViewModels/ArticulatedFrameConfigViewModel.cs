/*
 * Dialog that edits an articulated frame's configuration on a working Config rebuilt from the
 * model by UpdateFromModel. Edits made through Name and the frames view model stay in that working
 * object until SaveChanges pushes it to the model. HasChanges compares the working object with the
 * model's config. Each ConfigChanged from the model rebuilds the working object on the UI
 * dispatcher, which discards unsaved edits. The handler is attached in OnInitialize and detached
 * only when the screen closes.
 */
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.ConnectionService.ArticulatedFrameConnection.Models;
using ElleVo.Framework;
using System;
using System.Windows.Threading;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.ViewModels
{
  internal class ArticulatedFrameConfigViewModel : SaveableScreen
  {
    #region Members

    private readonly Dispatcher dispatcher;

    #endregion

    #region Constructors

    public ArticulatedFrameConfigViewModel(ArticulatedFrame articulatedFrame, DialogButtons dialogButtons) :
      base(dialogButtons)
    {
      this.ArticulatedFrame = articulatedFrame ?? throw new ArgumentNullException(nameof(articulatedFrame));

      DisplayName = "Configure Articulated Frame";
      // Captures the constructing thread's dispatcher so that model events can be marshalled back
      // to it.
      dispatcher = Dispatcher.CurrentDispatcher;

      this.Items = new BindableCollection<Screen>();
    }

    #endregion

    #region Properties

    public ArticulatedFrame ArticulatedFrame { get; }

    /// <summary>
    /// Null until UpdateFromModel runs during OnInitialize, so Name cannot be read before the
    /// screen initializes.
    /// </summary>
    public Config Config { get; private set; }

    public string Name
    {
      get => Config.Name;
      set
      {
        if (Config.Name == value)
        {
          return;
        }

        Config.Name = value;
        NotifyOfPropertyChange();
      }
    }

    private ConfigureFramesViewModel framesViewModel;

    public BindableCollection<Screen> Items { get; }

    public ConfigureFramesViewModel FramesViewModel
    {
      get => framesViewModel;
      set
      {
        if (framesViewModel == value)
        {
          return;
        }

        framesViewModel = value;
        NotifyOfPropertyChange();
      }
    }

    #endregion

    #region Events handlers

    private void OnConfigChanged(object sender, EventArgs e)
    {
      // Queues the rebuild on the dispatcher without waiting, so the event raiser is not blocked.
      dispatcher.InvokeWithoutBlocking(UpdateFromModel);
    }

    #endregion

    protected override void OnInitialize()
    {
      ArticulatedFrame.ConfigChanged += OnConfigChanged;

      base.OnInitialize();

      UpdateFromModel();
    }

    protected override void OnDeactivate(bool close)
    {
      if (close)
      {
        ArticulatedFrame.ConfigChanged -= OnConfigChanged;
      }

      base.OnDeactivate(close);
    }

    public virtual void UpdateFromModel()
    {
      Config = new Config(ArticulatedFrame.Config);
      NotifyOfPropertyChange(nameof(Name));

      // The existing frames view model is kept and handed the new config, so the bound child
      // screen stays the same object.
      if (FramesViewModel == null)
      {
        FramesViewModel = new ConfigureFramesViewModel(Config);
      }
      else
      {
        FramesViewModel.UpdateConfig(Config);
      }

      // After this, Items holds exactly one entry, the frames view model.
      this.Items.Clear();
      this.Items.Add(FramesViewModel);
    }

    public override bool HasChanges()
    {
      // Relies on Config.Equals to tell whether the working copy differs from the model.
      return !Config.Equals(ArticulatedFrame.Config);
    }

    public override void SaveChanges()
    {
      ArticulatedFrame.UpdateConfig(Config, false);
    }

    public override void RevertChanges()
    {
      // Reverting throws away edits by rebuilding the working config from the model.
      UpdateFromModel();
    }
  }
}
