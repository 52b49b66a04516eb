using System;
using System.ComponentModel;
using ElleVo.Common.ViewModel;

namespace ElleVo.Common.Units
{
  /// <summary>
  /// Edits an angle as text: <see cref="CurrentValue"/> holds the text shown and typed, and
  /// <see cref="SaveChanges"/> parses it back into <see cref="Angle"/>.
  /// </summary>
  public class AngleViewModel : BindableObject, IDataErrorInfo
  {
    private Angle angle;
    private string format;
    private string currentValue;

    /// <summary>
    /// Starts at zero degrees with the default display format; derived types set Format and
    /// Angle afterwards.
    /// </summary>
    protected AngleViewModel()
      : this(Angle.Empty)
    {
    }

    /// <summary>
    /// A null format uses <see cref="Angle.DefaultDisplayFormat"/>.
    /// </summary>
    public AngleViewModel(Angle value, string format = null)
    {
      this.format = format ?? Angle.DefaultDisplayFormat;
      this.angle = value;
      this.currentValue = FormatAngle(value);
    }

    /// <summary>
    /// Gets or sets the angle. Setting it also refreshes <see cref="CurrentValue"/>.
    /// </summary>
    public Angle Angle
    {
      get => angle;
      set
      {
        angle = value;
        NotifyOfPropertyChange(nameof(Angle));
        CurrentValue = FormatAngle(value);
      }
    }

    /// <summary>
    /// Gets or sets the format the angle is shown with. Setting it refreshes <see cref="CurrentValue"/>.
    /// </summary>
    public string Format
    {
      get => format;
      set
      {
        format = value ?? Angle.DefaultDisplayFormat;
        NotifyOfPropertyChange(nameof(Format));
        CurrentValue = FormatAngle(angle);
      }
    }

    /// <summary>
    /// Gets or sets the text being edited.
    /// </summary>
    public string CurrentValue
    {
      get => currentValue;
      set
      {
        if (currentValue == value)
          return;
        currentValue = value;
        NotifyOfPropertyChange(nameof(CurrentValue));
        NotifyOfPropertyChange(nameof(IsValid));
      }
    }

    /// <summary>
    /// True when <see cref="CurrentValue"/> can be read as an angle.
    /// </summary>
    public bool IsValid => this[nameof(CurrentValue)] == null;

    /// <summary>
    /// Parses <see cref="CurrentValue"/> into <see cref="Angle"/>.
    /// </summary>
    /// <exception cref="ArgumentException">The text is not an angle.</exception>
    public virtual void SaveChanges()
    {
      this.Angle = Angle.Parse(CurrentValue);
    }

    /// <summary>
    /// Puts the text back to the current angle.
    /// </summary>
    public virtual void CancelChanges()
    {
      CurrentValue = FormatAngle(angle);
    }

    public string Error => this[nameof(CurrentValue)];

    public string this[string columnName]
    {
      get
      {
        if (columnName != nameof(CurrentValue))
          return null;
        try
        {
          Angle.Parse(CurrentValue);
          return null;
        }
        catch (ArgumentException)
        {
          return "Invalid angle";
        }
      }
    }

    public override string ToString()
    {
      return FormatAngle(angle);
    }

    private string FormatAngle(Angle value)
    {
      return value.ToString(format ?? Angle.DefaultDisplayFormat);
    }
  }
}
