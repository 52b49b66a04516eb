/*
 * Edits one simulated force model using a mix of deferred and immediate writes. The SimStrategy
 * setter loads the name, the rate, a force snapshot and the auto-payout flag from the model. Name
 * and rate wait for Save, while Force, the auto-payout toggle and the two step commands write to
 * the model at once. A property observer raises Force on model changes only while the panel is
 * collapsed. CanSave is false whenever the panel is collapsed.
 */
using System.Linq.Expressions;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Simulation.Models;

namespace ElleVo.Simulation.ViewModels
{
  class SimulatedForceViewModel : BaseSimulationViewModel
  {
    PropertyObserver<SimulatedForce> forceObserver;

    private SimulatedForce simStrategy;
    private Force          rate;
    private Force          force;
    private bool           autoPayout;
    
    public SimulatedForceViewModel(SimulatedForce simStrategy, SimulationsViewModel parent)
    : base(parent)
    {
      SimStrategy    = simStrategy;
      forceObserver = new PropertyObserver<SimulatedForce>(simStrategy)
        .RegisterHandler(n => n.Force, n =>
        {
          Update();

        });

      TypeName       = SimStrategy.TypeName;
    }

    protected override void OnDispose()
    {
      forceObserver.UnregisterHandler( n => n.Force );
    }

    public override ISimulationStrategy BaseSimStrategy
    {
      get { return SimStrategy; }
    }

    public SimulatedForce SimStrategy
    {
      get { return simStrategy; }
      protected set
      {
        simStrategy = value;

        Name       = simStrategy.Name;
        Rate       = simStrategy.Rate;
        // Writes the field directly. The Force property always reads and writes the model, so this
        // snapshot serves only as CanSave's baseline.
        force      = simStrategy.Force;
        AutoPayout = simStrategy.AutoPayout;
      }
    }

    public Force Rate
    {
      get { return rate; }
      set
      {
        if (value != rate)
        {
          rate = value;
          OnPropertyChanged("Rate");
        }
      }
    }

    public Force Force
    {
      get
      {
          return simStrategy.Force;
      }
      set
      {
        simStrategy.Force = value;
      }
    }

    public bool AutoPayout
    {
      get { return autoPayout; }
      set
      {
        if (value != autoPayout)
        {
          autoPayout = value;

          // On load the flag equals the model's, so nothing is written back; a later toggle goes
          // straight to the model.
          if (autoPayout != simStrategy.AutoPayout)
          {
            simStrategy.AutoPayout = autoPayout;
          }

          OnPropertyChanged("AutoPayout");
          OnPropertyChanged("NotAutoPayout");
        }
      }
    }

    public bool NotAutoPayout
    {
      get { return !autoPayout; }
    }

    public ICommand IncreaseForceCommand
    {
      get
      {
        // Enabled only while auto-payout is off. The notification is raised here because the
        // observer stays silent while the panel is expanded.
        return new RelayCommand(param => { simStrategy.Force = simStrategy.Force.Increment(); OnPropertyChanged("Force"); }, param => !AutoPayout);
      }
    }

    public ICommand DecreaseForceCommand
    {
      get
      {
        return new RelayCommand(param => { simStrategy.Force = simStrategy.Force.Decrement(); OnPropertyChanged("Force"); }, param => !AutoPayout);
      }
    }

    private void Update()
    {
      if (!isExpanded)
      {
        OnPropertyChanged("Force");
      }
    }

    public override void Save()
    {
      simStrategy.Name = name;
      // Takes the model's current force as the new snapshot, so CanSave stops reporting the force
      // as changed.
      force            = simStrategy.Force;

      simStrategy.Rate       = rate;
      simStrategy.AutoPayout = autoPayout;

      OnPropertyChanged( "Force" );
    }

    public override bool CanSave
    {
      get
      {
        if (!IsExpanded)
        {
          return false;
        }

        return (name != simStrategy.Name || force != simStrategy.Force || rate != simStrategy.Rate || autoPayout != simStrategy.AutoPayout);
      }
    }

    public override void Revert()
    {
      // Reassigning the same model reloads every field through the setter.
      SimStrategy = simStrategy;
    }
  }
}
