/*
 * Edits one simulated distance model while also driving it live. Name, enable flag, start rate,
 * start distance, auto-payout mode and standard deviation are held as local copies. Save writes
 * these copies back and Revert reloads them, and CanSave reports a difference only while the panel
 * is expanded. The mini-button commands and the header toggle bypass that cycle and change the
 * model at once. Payout and pull-in step the rate when auto-payout is on and the distance
 * otherwise. A property observer turns each model Distance change into Distance and Rate
 * notifications, because both are read straight from the model.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Simulation.Models;
using ElleVo.Simulation.LocalizedResources;

namespace ElleVo.Simulation.ViewModels
{
  class SimulatedDistanceViewModel : BaseSimulationViewModel
  {
    private PropertyObserver<SimulatedDistance> distanceObserver;

    private SimulatedDistance simStrategy;
    private Speed startRate;
    private Length startDistance;
    private bool autoPayout;
    private Length stdDev;

    public SimulatedDistanceViewModel(SimulatedDistance simStrategy, SimulationsViewModel parent)
    : base(parent)
    {
      this.simStrategy = simStrategy;

      // Registered after simStrategy is stored; OnDispose removes it with the same Distance
      // selector.
      distanceObserver = new PropertyObserver<SimulatedDistance>(simStrategy)
        .RegisterHandler(n => n.Distance, n =>
        {
          Update();
        });

      TypeName = simStrategy.TypeName;
      Name     = simStrategy.Name;
      IsEnabled = simStrategy.IsEnabled;
      StartRate    = simStrategy.Rate;
      StartDistance = simStrategy.StartDistance;
      AutoPayout = simStrategy.AutoPayout;
      StdDev    = simStrategy.StdDev;
    }

    protected override void OnDispose()
    {
      distanceObserver.UnregisterHandler(n => n.Distance);
    }

    public Speed StartRate
    {
      get { return startRate; }
      set
      {
        startRate = value;
        RaisePropertyChanged("StartRate");
      }
    }

    public Speed Rate
    {
      get { return simStrategy.Rate; }
    }

    /// <summary>
    /// Write-only entry used by the mini-buttons. It changes the model's rate at once and also sets
    /// StartRate to the same value, so the start rate that Save writes follows the live one.
    /// </summary>
    public Speed ToggledRate
    {
      set
      {
        if (value != simStrategy.Rate)
        {
          StartRate          = value;
          simStrategy.Rate = value;
          RaisePropertyChanged("Rate");
        }
      }
    }

    public Length StartDistance
    {
      get { return startDistance; }
      set
      {
        if (value != startDistance)
        {
          startDistance = value;
          RaisePropertyChanged("StartDistance");
        }
      }
    }

    public String DistanceLabel
    {
      get { return AutoPayout ? Strings.StartDistance : Strings.Distance; }
    }

    public Length Distance
    {
      get { return simStrategy.Distance; }
    }

    public bool AutoPayout
    {
      get { return autoPayout; }
      set
      {
        // Raises a notification for every label and tooltip whose text depends on the mode, then
        // mirrors the value to HeaderAutoPayout. By then the field already holds the value, so
        // that call only raises HeaderAutoPayout.
        if (autoPayout != value)
        {
          autoPayout = value;
          RaisePropertyChanged("AutoPayout");
          RaisePropertyChanged("AutoPayoutToolTip");
          RaisePropertyChanged("UpButtonToolTip");
          RaisePropertyChanged("DownButtonToolTip");
          RaisePropertyChanged("DistanceLabel");
          HeaderAutoPayout = value;
        }
      }
    }

    public bool HeaderAutoPayout
    {
      get { return autoPayout; }
      set
      {
        // Trace from the header, false to true: the field differs, so AutoPayout stores true and
        // raises its notifications, and then the model is switched at once. A plain AutoPayout
        // edit, by contrast, reaches the model only on Save. HeaderAutoPayout is raised in every
        // case.
        if (autoPayout != value)
        {
          AutoPayout = value;
          simStrategy.AutoPayout = AutoPayout;
        }
        RaisePropertyChanged("HeaderAutoPayout");
      }
    }
    public String AutoPayoutToolTip
    {
      get { return AutoPayout ? Strings.DeactivateAutoPayoutToolTip : Strings.ActivateAutoPayoutToolTip; }
    }
    public String UpButtonToolTip
    {
      get { return AutoPayout ? Strings.IncreaseRate : Strings.IncreaseDistance; }
    }
    public String DownButtonToolTip
    {
      get { return AutoPayout ? Strings.DecreaseRate : Strings.DecreaseDistance; }
    }
    
    public Length StdDev
    {
      get { return stdDev; }
      set
      {
        stdDev = value;
        RaisePropertyChanged("StdDev");
      }
    }

    // Mini-buttons
    public ICommand PayoutCommand
    {
      // Each read of the property builds a new command whose can-execute check always returns
      // true.
      get { return new RelayCommand(param => Payout(), param => true); }
    }

    private void Payout()
    {
      // In auto-payout mode, payout raises the rate one step through ToggledRate; otherwise it
      // steps the model's distance itself.
      if (AutoPayout)
        ToggledRate = simStrategy.Rate.Increment();
      else
        simStrategy.Distance = simStrategy.Distance.Increment();
    }

    public ICommand PullinCommand
    {
      get { return new RelayCommand(param => Pullin(), param => true); }
    }

    private void Pullin()
    {
      if (AutoPayout)
        ToggledRate = simStrategy.Rate.Decrement();
      else
        simStrategy.Distance = simStrategy.Distance.Decrement();
    }

    public ICommand ResetToStartCommand
    {
      get { return new RelayCommand(param => simStrategy.ResetToStart()); }
    }

    private void Update()
    {
      RaisePropertyChanged("Distance");
      RaisePropertyChanged("Rate");
    }

    public override ISimulationStrategy BaseSimStrategy
    {
      get { return simStrategy; }
    }

    public override void Save()
    {
      simStrategy.Name = name;
      simStrategy.IsEnabled = IsEnabled;
      // The edited start rate is written to the model's Rate, the same value the mini-buttons
      // change live.
      simStrategy.Rate = startRate;
      simStrategy.StdDev = stdDev;

      simStrategy.StartDistance = StartDistance;
      simStrategy.AutoPayout = autoPayout;
    }

    public override bool CanSave
    {
      get
      {
        // A collapsed panel never reports pending edits, whatever the fields hold.
        return IsExpanded && (name != simStrategy.Name || IsEnabled != simStrategy.IsEnabled ||
          startDistance != simStrategy.StartDistance || startRate != simStrategy.Rate ||
          stdDev != simStrategy.StdDev || autoPayout != simStrategy.AutoPayout);
      }
    }

    public override void Revert()
    {
      // The base revert runs first. The local copies are then reloaded through their notifying
      // setters, and AutoPayout also refreshes its dependent labels when it changes.
      base.Revert();
      Name = simStrategy.Name;
      StartRate = simStrategy.Rate;
      StdDev = simStrategy.StdDev;
      StartDistance = simStrategy.StartDistance;
      AutoPayout = simStrategy.AutoPayout;
    }
  }
}
