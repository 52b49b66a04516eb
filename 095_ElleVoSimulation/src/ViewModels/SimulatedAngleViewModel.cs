/*
 * Presents one simulated angle model for editing. The SimulatedAngle setter copies the model's
 * name, angle, peak, standard deviation and period into local fields, and the editor changes only
 * those copies. Save writes the copies back to the model, and Revert reloads them by running the
 * same setter again. The model's CurrentValue is never copied: a property observer relays each
 * change as a CurrentValue notification, and the view then reads the live value straight from the
 * model.
 */
using System;
using System.Linq.Expressions;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Simulation.Models;
using ElleVo.Simulation.LocalizedResources;

namespace ElleVo.Simulation.ViewModels
{
  class SimulatedAngleViewModel : BaseSimulationViewModel
  {
    private SimulatedAngle simStrategy;

    private PropertyObserver<SimulatedAngle> angleObserver;

    private Angle angle;
    private Angle peak;
    private TimeSpan period;
    private Angle stdDev;   

    public SimulatedAngleViewModel(SimulatedAngle simulatedAngle, SimulationsViewModel parent)
    : base(parent)
    {
      SimulatedAngle = simulatedAngle;

      // The observer is built from the simStrategy field, so the SimulatedAngle assignment above
      // must come first or the observer would receive an unset field.
      angleObserver = new PropertyObserver<SimulatedAngle>(simStrategy)
        .RegisterHandler(n => n.CurrentValue, n =>
        {
          Update();

        });
    
      TypeName = SimulatedAngle.TypeName;
    }

    protected override void OnDispose()
    {
      // Removes the CurrentValue handler that the constructor registered, using the same property
      // selector.
      angleObserver.UnregisterHandler(n => n.CurrentValue);
    }

    public override ISimulationStrategy BaseSimStrategy
    {
      get { return SimulatedAngle; }
    }

    public SimulatedAngle SimulatedAngle
    {
      get { return simStrategy; }
      // Reassigning loads every editable field from the model in one pass, and Revert relies on
      // this to discard edits.
      protected set
      {
        simStrategy = value;

        Name = simStrategy.Name;
        Angle = simStrategy.Angle;
        Peak = simStrategy.Peak;
        StdDev = simStrategy.StdDev;
        Period = simStrategy.Period;
      }
    }

    public Angle Angle
    {
      get { return angle; }
      set
      {
        if (value != angle)
        {
          // Stores the angle in normalized form, so Save hands the normalized value to the model.
          angle = value.Normalize();

          RaisePropertyChanged("Angle");
        }
      }
    }

    public Angle Peak
    {
      get { return peak; }
      set
      {
        if (value != peak)
        {
          peak = value.Normalize();

          RaisePropertyChanged("Peak");
        }
      }
    }

    public TimeSpan Period
    {
      get { return period; }
      set
      {
        if (value != period)
        {
          period = value;

          RaisePropertyChanged("Period");
        }
      }
    }

    public Angle StdDev
    {
      get { return stdDev; }
      set
      {
        // Unlike the other setters, this one raises StdDev even when the value is unchanged.
        stdDev = value;
        RaisePropertyChanged("StdDev");
      }
    }
    
    public Angle CurrentValue
    {
      get { return simStrategy.CurrentValue; }
    }

    public void Update()
    {
      OnPropertyChanged("CurrentValue");
    }

    public override void Save()
    {
      simStrategy.Name = Name;
      simStrategy.Angle = angle;
      simStrategy.Peak = peak;
      simStrategy.Period = period;
      simStrategy.StdDev = stdDev;
    }

    public override bool CanSave
    {
      get
      {
        // True once any one of the five edited fields differs from the model; after Save or Revert
        // all five match again and it returns false.
        return name != simStrategy.Name || angle != simStrategy.Angle || peak != simStrategy.Peak ||
               period != simStrategy.Period || stdDev != simStrategy.StdDev;
      }
    }

    public override void Revert()
    {
      SimulatedAngle = simStrategy;
    }
  }
}
