/*
 * Edits one simulated elevation model. Name, enable flag, rate, start elevation, auto-ascend flag
 * and standard deviation are local copies that Save writes and Revert reloads. The live Elevation
 * is read from the model and refreshed by a property observer. The increment and decrement
 * commands change the model's elevation at once through ToggledElevation, which also records that
 * value as the last applied start elevation. CanSave and Revert work from that record rather than
 * from the model's elevation, which can move on its own. Save uses the record to decide whether to
 * push the start elevation, ask the user, or adopt the model's value.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Simulation.Models;
using ElleVo.Simulation.LocalizedResources;

namespace ElleVo.Simulation.ViewModels
{
  class SimulatedElevationViewModel : BaseSimulationViewModel
  {
    PropertyObserver<SimulatedElevation> elevationObserver;
    private Speed            rate;
    private Length startElevation;
    /// <summary>
    /// Start elevation most recently pushed to the model, either by Save or by ToggledElevation.
    /// </summary>
    private Length lastAppliedElevation;
    private bool autoAscend;
    private Length           stdDev;

    private SimulatedElevation simStrategy;

    public SimulatedElevationViewModel( SimulatedElevation simStrategy, SimulationsViewModel parent )
    : base(parent)
    {
      this.simStrategy = simStrategy;

      elevationObserver = new PropertyObserver<SimulatedElevation>(simStrategy)
        .RegisterHandler(n => n.Elevation, n =>
        {
          Update();

        });

      TypeName         = simStrategy.TypeName;
      Name             = simStrategy.Name;
      IsEnabled        = simStrategy.IsEnabled;
      Rate             = simStrategy.Rate;
      StartElevation   = simStrategy.Elevation;
      // Seeds the record with the model's elevation, so a freshly built editor has nothing to
      // save.
      lastAppliedElevation = simStrategy.Elevation; 
      AutoAscend       = simStrategy.AutoAscend;
      StdDev          = simStrategy.StdDev;
    }

    protected override void OnDispose()
    {
      elevationObserver.UnregisterHandler(n => n.Elevation);
    }

    // The rate changes when the rate is edited.
    // Note that the rate doesn't update from the strategy unless
    // the form is recreated.
    public Speed Rate
    {
      get { return rate; }
      set
      {
        rate = value;
        OnPropertyChanged("Rate");
      }
    }

    public Length StartElevation
    {
      get { return startElevation; }
      set
      {
        startElevation = value;
        OnPropertyChanged("StartElevation");
      }
    }

    public String ElevationLabel
    {
      get { return AutoAscend ? Strings.StartElevation : Strings.Elevation; }
    }

    public Length ToggledElevation
    {
      set
      {
        // Updates the edited start, the model and lastAppliedElevation together, so a button step
        // leaves CanSave false.
        if (value != simStrategy.Elevation)
        {
          StartElevation          = value;
          simStrategy.Elevation = value;
          lastAppliedElevation = value;
        }
      }
    }

    public Length Elevation
    {
      get { return simStrategy.Elevation; }
    }

    public bool AutoAscend
    {
      get { return autoAscend; }
      set
      {
        if (autoAscend != value)
        {
          autoAscend = value;
          OnPropertyChanged("AutoAscend");
          OnPropertyChanged("AutoAscendToolTip");
          OnPropertyChanged("ElevationLabel");
        }
      }
    }

    public String AutoAscendToolTip
    {
      get { return AutoAscend ? Strings.DeactivateAutoAscendToolTip : Strings.ActivateAutoAscendToolTip; }
    }

    public Length StdDev
    {
      get { return stdDev; }
      set
      {
        stdDev = value;
        OnPropertyChanged("StdDev");
      }
    }


    public ICommand IncrementCommand
    {
      get
      {
        // Enabled only while auto-ascend is off; each click steps the model's current elevation by
        // one increment.
        return new RelayCommand(param => ToggledElevation = simStrategy.Elevation.Increment(), param => !AutoAscend);
      }
    }

    public ICommand DecrementCommand
    {
      get
      {
        return new RelayCommand(param => ToggledElevation = simStrategy.Elevation.Decrement(), param => !AutoAscend);
      }
    }

    private void Update()
    {
      OnPropertyChanged("Elevation");
    }

    public override ISimulationStrategy BaseSimStrategy
    {
      get { return simStrategy; }
    }

    public override void Save()
    {
      simStrategy.Name = name;
      simStrategy.IsEnabled = IsEnabled;
      simStrategy.Rate = rate;
      simStrategy.StdDev = stdDev;
      // Captured before the model's flag is overwritten, so the branch below can tell that this
      // save switches auto-ascend off.
      bool oldAutoAscend = simStrategy.AutoAscend;
      simStrategy.AutoAscend = autoAscend;
      // A changed start elevation is always pushed. Otherwise, if auto-ascend goes off and the
      // model has drifted, the user decides. Example: 100 m was applied, the model climbed to 130
      // m, and auto-ascend is unticked. Yes sets the model back to 100 m; No sets the start
      // elevation to 130 m.
      if (lastAppliedElevation != StartElevation) {
        simStrategy.Elevation = StartElevation;
      } else if (!simStrategy.AutoAscend && oldAutoAscend && simStrategy.Elevation != startElevation)
      {
        if (MessageBox.Show(
          String.Format("{0} {1}", Strings.ResetValueMessageBase, startElevation),
          Strings.ResetValueCaption, MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
          simStrategy.Elevation = StartElevation;
        } else {
          StartElevation = simStrategy.Elevation; // Update displayed start elevation to match the strategy             
        }
      }
      lastAppliedElevation = StartElevation; // Either the new value passed, or the previous start elevation
      // Raised because the branches above may have changed the model's elevation.
      OnPropertyChanged("Elevation");
    }

    public override bool CanSave
    {
      get
      {
        // Compares the start elevation with lastAppliedElevation rather than with the model's
        // Elevation, which the commands and the model change outside the edit cycle.
        return IsExpanded && (name != simStrategy.Name || IsEnabled != simStrategy.IsEnabled ||
          startElevation != lastAppliedElevation || rate != simStrategy.Rate || stdDev != simStrategy.StdDev || autoAscend != simStrategy.AutoAscend);
      }
    }

    public override void Revert()
    {
      base.Revert();
      
      Name = simStrategy.Name;
      Rate = simStrategy.Rate;
      StdDev = simStrategy.StdDev;
      // Restores the last applied start elevation, not the model's current elevation.
      StartElevation = lastAppliedElevation;
      AutoAscend = simStrategy.AutoAscend;
    }
  }
}
