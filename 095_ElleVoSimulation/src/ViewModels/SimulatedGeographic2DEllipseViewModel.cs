/*
 * Edits one simulated ellipse model. Name, enable flag, centre, elevation and both standard
 * deviations are local copies that Save writes and Revert restores. Semi-major axis, semi-minor
 * axis, rotation and speed instead read and write the model directly, so their properties and step
 * commands take effect at once. Their fields keep only the values last loaded or saved, which lets
 * CanSave notice those live edits until the next Save. No property observer is attached here;
 * Update raises the four live values only while the panel is collapsed.
 */
using System.Linq.Expressions;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Simulation.Models;

namespace ElleVo.Simulation.ViewModels
{
  public class SimulatedGeographic2DEllipseViewModel : BaseSimulationViewModel
  {
    /// <summary>
    /// Step sizes for the commands: 0.1 m/s of speed, 1 m of axis length and 5 degrees of rotation
    /// per click.
    /// </summary>
    static private Speed  SpeedInc    = Speed.FromMetersPerSecond(0.1);
    static private Length AxisIncrease = Length.FromMetres( 1.0 );
    static private Angle  RotationInc = Angle.FromDegrees(5.0);
    
    private Geographic2D   center;
    private Length elevation;
    private Length stdDev;
    private Length elevStdDev;

    /// <summary>
    /// Last loaded or saved axis values. The properties below never touch them, so they serve only
    /// as CanSave's baseline.
    /// </summary>
    private Length semiMajorAxis;
    private Length semiMinorAxis;
    private Angle  rotation;
    private Speed  speed;

    private SimulatedGeographic2DEllipse simulatedGeographic2DEllipse;

    public SimulatedGeographic2DEllipseViewModel(SimulatedGeographic2DEllipse simulatedGeographic2DEllipse, SimulationsViewModel parent)
      : base(parent)
    {
      SimulatedGeographic2DEllipse = simulatedGeographic2DEllipse;
      TypeName                     = SimulatedGeographic2DEllipse.TypeName;
    }

    public override ISimulationStrategy BaseSimStrategy
    {
      get { return simulatedGeographic2DEllipse; }
    }

    public SimulatedGeographic2DEllipse SimulatedGeographic2DEllipse
    {
      get { return simulatedGeographic2DEllipse; }
      protected set
      {
        // Setting the same instance again does not reload the fields.
        if (value != simulatedGeographic2DEllipse)
        {
          simulatedGeographic2DEllipse = value;

          // Fills the fields directly from the model, bypassing the notifying setters.
          IsEnabled    = simulatedGeographic2DEllipse.IsEnabled;
          center       = simulatedGeographic2DEllipse.Center;
          name         = simulatedGeographic2DEllipse.Name;
          elevation    = simulatedGeographic2DEllipse.Elevation;
          rotation     = simulatedGeographic2DEllipse.Rotation;
          semiMajorAxis = simulatedGeographic2DEllipse.SemiMajorAxis;
          semiMinorAxis = simulatedGeographic2DEllipse.SemiMinorAxis;
          speed        = simulatedGeographic2DEllipse.Speed;
          stdDev       = simulatedGeographic2DEllipse.StdDev;
          elevStdDev   = simulatedGeographic2DEllipse.ElevStdDev;
        }
      }
    }

    public Geographic2D Center
    {
      get
      {
        return center;
      }
      set
      {
        center = value;
        OnPropertyChanged("Center");
      }
    }

    public Length SemiMajorAxis
    {
      get
      {
        return simulatedGeographic2DEllipse.SemiMajorAxis;
      }
      set
      {
        // Goes straight to the model, so the change is live before Save. For example, after one
        // IncreaseSemiMajorCommand from 50 m, the model holds 51 m while the field still holds 50
        // m, and CanSave turns true.
        simulatedGeographic2DEllipse.SemiMajorAxis = value;
        OnPropertyChanged("SemiMajorAxis");
      }
    }

    public Length SemiMinorAxis
    {
      get
      {
        return simulatedGeographic2DEllipse.SemiMinorAxis;
      }
      set
      {
        simulatedGeographic2DEllipse.SemiMinorAxis = value;
        OnPropertyChanged("SemiMinorAxis");
      }
    }

    public Angle Rotation
    {
      get
      {
        return simulatedGeographic2DEllipse.Rotation;
      }
      set
      {
        simulatedGeographic2DEllipse.Rotation = value;
        OnPropertyChanged("Rotation");
      }
    }

    public Speed Speed
    {
      get
      {
        return simulatedGeographic2DEllipse.Speed;
      }
      set
      {
        simulatedGeographic2DEllipse.Speed = value;
        OnPropertyChanged("Speed");
      }
    }

    public Length Elevation
    {
      get { return elevation; }
      set
      {
        elevation = value;
        OnPropertyChanged("Elevation");
      }
    }

    public Length StdDev
    {
      get { return stdDev; }
      set { stdDev = value; OnPropertyChanged("StdDev"); }
    }

    public Length ElevStdDev
    {
      get { return elevStdDev; }
      set { elevStdDev = value; OnPropertyChanged("ElevStdDev"); }
    }

    public void Update()
    {
      // Raised only while collapsed; when the panel is expanded, the step commands raise their own
      // notifications.
      if (!IsExpanded)
      {
        OnPropertyChanged("Speed");
        OnPropertyChanged("Rotation");
        OnPropertyChanged("SemiMajorAxis");
        OnPropertyChanged("SemiMinorAxis");
      }
    }
    // Event Handler Properties

    public ICommand SpeedUpCommand
    {
      get
      {
        return new RelayCommand(param =>
          {
            // Adds 0.1 m/s through the property, which writes the model; three clicks from 1.0 m/s
            // give 1.3 m/s.
            Speed += SpeedInc;
            OnPropertyChanged("Speed");
          },
          param => true);
      }
    }

    public ICommand SpeedDownCommand
    {
      get
      {
        return new RelayCommand(param =>
        {
          Speed -= SpeedInc;
          OnPropertyChanged("Speed");
        },
          param => true);
      }
    }

    public ICommand IncreaseSemiMajorCommand
    {
      get
      {
        return new RelayCommand(param =>
          {
            SemiMajorAxis += AxisIncrease;
            OnPropertyChanged("SemiMajorAxis");
          },
          param => true);
      }
    }

    public ICommand DecreaseSemiMajorCommand
    {
      get
      {
        return new RelayCommand(param =>
        {
            // Each click takes 1 m off the model's semi-major axis, for example 51 m to 50 m.
            SemiMajorAxis -= AxisIncrease;
            OnPropertyChanged("SemiMajorAxis");
          },
          param => true);
      }
    }

    public ICommand IncreaseSemiMinorCommand
    {
      get
      {
        return new RelayCommand(param =>
        {
            SemiMinorAxis += AxisIncrease;
            OnPropertyChanged("SemiMinorAxis");
          },
          param => true);
      }
    }

    public ICommand DecreaseSemiMinorCommand
    {
      get
      {
        return new RelayCommand(param =>
          {
            SemiMinorAxis -= AxisIncrease;
            OnPropertyChanged("SemiMinorAxis");
          },
          param => true);
      }
    }

    public ICommand RotateUpCommand
    {
      get
      {
        return new RelayCommand(param =>
          {
            // Each click turns the ellipse by 5 degrees in the model, for example from 30 to 35
            // degrees.
            Rotation += RotationInc;
            OnPropertyChanged("Rotation");
          },
          param => true);
      }
    }

    public ICommand RotateDownCommand
    {
      get
      {
        return new RelayCommand(param =>
          {
            Rotation -= RotationInc;
            OnPropertyChanged("Rotation");
          },
          param => true);
      }
    }

    public override void Save()
    {
      simulatedGeographic2DEllipse.Name          = name;
      simulatedGeographic2DEllipse.IsEnabled     = IsEnabled;
      // Passes a newly constructed Geographic2D made from the edited centre rather than the field
      // itself.
      simulatedGeographic2DEllipse.Center        = new Geographic2D(center);
      simulatedGeographic2DEllipse.Elevation     = elevation;
      simulatedGeographic2DEllipse.StdDev        = stdDev;
      simulatedGeographic2DEllipse.ElevStdDev    = elevStdDev;
      // The live values are read back from the model, not written to it. They become the new
      // baseline, so CanSave returns false for them.
      semiMajorAxis                              = simulatedGeographic2DEllipse.SemiMajorAxis;
      semiMinorAxis                              = simulatedGeographic2DEllipse.SemiMinorAxis;
      rotation                                   = simulatedGeographic2DEllipse.Rotation;
      speed                                      = simulatedGeographic2DEllipse.Speed;
    }

    public override bool CanSave
    {
      get
      {
        // True when any of the ten tracked values differs; the four live ones differ right after a
        // step command until Save copies them back.
        return name != simulatedGeographic2DEllipse.Name || IsEnabled != simulatedGeographic2DEllipse.IsEnabled || center != simulatedGeographic2DEllipse.Center ||
              semiMajorAxis != simulatedGeographic2DEllipse.SemiMajorAxis || semiMinorAxis != simulatedGeographic2DEllipse.SemiMinorAxis ||
              rotation != simulatedGeographic2DEllipse.Rotation || elevation != simulatedGeographic2DEllipse.Elevation ||
              speed != simulatedGeographic2DEllipse.Speed || stdDev != simulatedGeographic2DEllipse.StdDev || elevStdDev != simulatedGeographic2DEllipse.ElevStdDev;
      }
    }

    public override void Revert()
    {
      // Reloads only the deferred values through their notifying setters; axes, rotation and speed
      // already live in the model and are left as they are.
      IsEnabled  = simulatedGeographic2DEllipse.IsEnabled;
      Name       = simulatedGeographic2DEllipse.Name;
      Center     = simulatedGeographic2DEllipse.Center;
      Elevation  = simulatedGeographic2DEllipse.Elevation;
      StdDev     = simulatedGeographic2DEllipse.StdDev;
      ElevStdDev = simulatedGeographic2DEllipse.ElevStdDev;
    }
  }
}
