/*
 * Reads a text file into FileText and lets the user mark where the data starts. Picking a start
 * index or a first line keeps the two in step and guesses the delimiter from that line. Changing
 * the nominal temperature or salinity recomputes a model sound velocity at MaximumDepth.
 * Interpolate uses that value's offset from MaximumDepthSV to extend the profile in one-metre
 * steps down to NewMaximumDepth. Finish then refills SoundVelocityProfile with the decoded rows
 * followed by the extended rows.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.SeaWaterCalcs;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using Xceed.Wpf.Toolkit;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace ElleVo.Acoustics.ViewModels;

/// <summary>
/// Sound velocity import view model.
/// </summary>
public class ImportSoundVelocityViewModel : ViewModelBase
{
  /// <summary>
  /// Temperature is set first, so the first CalculatedSV uses salinity 0 from the field default;
  /// setting salinity to 38 then recomputes it.
  /// </summary>
  public ImportSoundVelocityViewModel(string fileName)
  {
    Name = Path.GetFileNameWithoutExtension(fileName);
    NominalTemperature = 4.25;
    NominalSalinity = 38;

    // A failed read shows a message and keeps whatever lines were read before the failure, and
    // construction still completes.
    try
    {
      using (var reader = File.OpenText(fileName))
      {
        string line;
        while ((line = reader.ReadLine()) != null)
        {
          FileText.Add(line);
        }
      }
    }
    catch
    {
      MessageBox.Show("Unable to Read File");
    }
  }

  #region Properties

  /// <summary>
  /// Gets or sets the file text.
  /// </summary>
  public ObservableCollection<string> FileText { get; set; } = [];

  /// <summary>
  /// Gets or sets the start line number.
  /// </summary>
  public int StartLineNumber
  {
    get => startLineNumber;
    set
    {
      if (startLineNumber != value)
      {
        startLineNumber = value;

        // An index past the end is stored but leaves FirstLine unchanged.
        if (FileText.Count > startLineNumber)
        {
          FirstLine = FileText.ElementAt(startLineNumber);
        }
      }
      RaisePropertyChanged();
    }
  }

  /// <summary>
  /// Gets or sets the first line.
  /// </summary>
  public string FirstLine
  {
    get => firstLine;
    set
    {
      if (firstLine != value)
      {
        firstLine = value;

        // Text that matches no line leaves StartLineNumber as it was.
        if (FileText.Contains(firstLine))
        {
          var inx = FileText.IndexOf(firstLine);

          StartLineNumber = inx;
        }

        RaisePropertyChanged();

        // The delimiter is guessed only when the text changes: tab beats comma and comma beats
        // space, so 10,1500.2 picks comma and 10 1500.2 falls back to space.
        if (firstLine.Contains('\t'))
        {
          IsDelimiterTab = true;
        }
        else if (firstLine.Contains(','))
        {
          IsDelimiterComma = true;
        }
        else
        {
          IsDelimiterSpace = true;
        }
      }
    }
  }

  /// <summary>
  /// Gets or sets the name.
  /// </summary>
  public string Name
  {
    get => name;
    set
    {
      name = value;
      RaisePropertyChanged();
    }
  }

  /// <summary>
  /// Gets or sets a value indicating whether this instance is delimited by a space.
  /// </summary>
  public bool IsDelimiterSpace
  {
    get => delimiter == Delimiters.Space;
    set
    {
      // The three flags share one field and act as a radio group: setting false does nothing, and
      // the sibling flags are announced so that bound controls clear.
      if (value)
      {
        delimiter = Delimiters.Space;
        RaisePropertyChanged();
        OnPropertyChanged("IsDelimiterComma");
        OnPropertyChanged("IsDelimiterTab");
      }
    }
  }

  /// <summary>
  /// Gets or sets a value indicating whether this instance is delimited by a comma.
  /// </summary>
  public bool IsDelimiterComma
  {
    get => delimiter == Delimiters.Comma;
    set
    {
      if (value)
      {
        delimiter = Delimiters.Comma;
        OnPropertyChanged("IsDelimiterSpace");
        RaisePropertyChanged();
        OnPropertyChanged("IsDelimiterTab");
      }
    }
  }

  /// <summary>
  /// Gets or sets a value indicating whether this instance is delimited by a tab.
  /// </summary>
  public bool IsDelimiterTab
  {
    get => delimiter == Delimiters.Tab;
    set
    {
      if (value)
      {
        delimiter = Delimiters.Tab;
        OnPropertyChanged("IsDelimiterSpace");
        OnPropertyChanged("IsDelimiterComma");
        RaisePropertyChanged();
      }
    }
  }

  /// <summary>
  /// Gets or sets the split field.
  /// </summary>
  public ObservableCollection<string> SplitField { get; set; } = [];

  /// <summary>
  /// Gets or sets the field definitions.
  /// </summary>
  public ObservableCollection<NameAndFieldType> FieldDefinitions { get; set; } = [];

  /// <summary>
  /// Gets or sets the decoded fields.
  /// </summary>
  public ObservableCollection<DecodedFields> DecodedFields { get; set; } = [];
  /// <summary>
  /// Gets or sets the interpolated sound velocities.
  /// </summary>
  public ObservableCollection<DecodedFields> InterpolatedSVs { get; set; } = [];

  /// <summary>
  /// Gets or sets the maximum depth.
  /// </summary>
  public Length MaximumDepth
  {
    get => maximumDepth;
    set
    {
      maximumDepth = value;
      RaisePropertyChanged();
      // Resetting the target disables InterpolateCommand until a different target is entered; a
      // depth change does not refresh CalculatedSV.
      NewMaximumDepth = maximumDepth;
    }
  }

  public Length NewMaximumDepth
  {
    get => newMaximumDepth;
    set
    {
      newMaximumDepth = value;
      RaisePropertyChanged();
    }
  }

  public Speed MaximumDepthSV
  {
    get => maximumDepthSV;
    set
    {
      maximumDepthSV = value;
      RaisePropertyChanged();
    }
  }

  public Speed CalculatedSV
  {
    get => calculatedSV;
    set
    {
      calculatedSV = value;
      RaisePropertyChanged();
    }
  }

  public double NominalTemperature
  {
    get => nominalTemperature;
    set
    {
      nominalTemperature = value;
      RaisePropertyChanged();

      // Pressure at MaximumDepth uses a fixed 45 degree latitude and is passed to the Del Grasso
      // calculation in decibars.
      var pressure = SeaWaterCalcs.DepthToPressure(MaximumDepth, Latitude.FromDegrees(45)).Decibars;

      var soundVelocity = SoundVelocity.ComputeFromDelGrasso(NominalTemperature, pressure, NominalSalinity);

      CalculatedSV = soundVelocity.Velocity.ToFeetPerSecond();
    }
  }

  public double NominalSalinity
  {
    get => nominalSalinity;
    set
    {
      nominalSalinity = value;
      RaisePropertyChanged();

      var pressure = SeaWaterCalcs.DepthToPressure(MaximumDepth, Latitude.FromDegrees(45)).Decibars;

      var soundVelocity = SoundVelocity.ComputeFromDelGrasso(NominalTemperature, pressure, NominalSalinity);

      CalculatedSV = soundVelocity.Velocity.ToFeetPerSecond();
    }
  }

  public SoundVelocityProfile SoundVelocityProfile
  {
    get => soundVelocityProfile;
    set => soundVelocityProfile = value;
  }

  /// <summary>
  /// The command can run only while the target differs from MaximumDepth.
  /// </summary>
  public ICommand InterpolateCommand => interpolateCommand ??= new RelayCommand(param => Interpolate(), param => MaximumDepth != NewMaximumDepth);

  private void Interpolate()
  {
    InterpolatedSVs.Clear();

    // Shifts the model onto the measured value at MaximumDepth: a model value of 1500.0 and a
    // measured value of 1498.5 m/s give 1.5, which is subtracted from each new velocity.
    var sVOffset = CalculatedSV.MetresPerSecond - MaximumDepthSV.MetresPerSecond;

    // The variable pressure holds a depth in metres, stepped by 1 from one metre below
    // MaximumDepth to NewMaximumDepth inclusive. A range of 100 to 103 gives rows at 101, 102 and
    // 103, while a target no deeper than MaximumDepth leaves the list empty after the Clear above.
    for (var pressure = MaximumDepth.Metres + 1; pressure <= NewMaximumDepth.Metres; pressure++)
    {
      var testPressure = SeaWaterCalcs.DepthToPressure(Length.FromMetres(pressure), Latitude.FromDegrees(45)).Decibars;

      var soundVelocity =
        SoundVelocity.ComputeFromDelGrasso(NominalTemperature, testPressure, NominalSalinity);

      InterpolatedSVs.Add(new DecodedFields
      {
        Depth = Math.Round(soundVelocity.Depth.Metres, 1),
        HasDepth = true,
        SoundVelocity = Math.Round(soundVelocity.Velocity.MetresPerSecond - sVOffset, 2),
        HasSoundVelocity = true
      });
    }
  }

  /// <summary>
  /// Replaces the profile's contents rather than merging, so it belongs after decoding and any
  /// Interpolate run.
  /// </summary>
  public void Finish()
  {
    soundVelocityProfile.Name = Name;
    soundVelocityProfile.Clear();

    var soundVelocities = new SoundVelocityProfile();

    // Has flags are not checked; depths in metres become elevations and velocities become feet per
    // second.
    foreach (var fields in DecodedFields)
    {
      var soundVelocity = new SoundVelocity
      {
        Depth = new Length(fields.Depth, LengthUnit.Metre).ToElevation(),
        Velocity = new Speed(fields.SoundVelocity, SpeedUnit.MetersPerSecond).ToFeetPerSecond()
      };

      soundVelocities.Add(soundVelocity);
    }

    foreach (var fields in InterpolatedSVs)
    {
      var soundVelocity = new SoundVelocity
      {
        Depth = new Length(fields.Depth, LengthUnit.Metre).ToElevation(),
        Velocity = new Speed(fields.SoundVelocity, SpeedUnit.MetersPerSecond).ToFeetPerSecond()
      };

      soundVelocities.Add(soundVelocity);
    }

    foreach (var soundVelocity in soundVelocities)
    {
      soundVelocityProfile.Add(soundVelocity);
    }
  }

  #endregion

  #region Fields

  private int startLineNumber;
  private string firstLine;
  private string name;
  private Delimiters delimiter;
  private Length maximumDepth;
  private Length newMaximumDepth;
  private Speed maximumDepthSV;
  private Speed calculatedSV;
  private double nominalTemperature;
  private double nominalSalinity;

  /// <summary>
  /// Gives Finish a profile to fill even when SoundVelocityProfile is never assigned.
  /// </summary>
  private SoundVelocityProfile soundVelocityProfile = new SoundVelocityProfile();

  private RelayCommand interpolateCommand;
  #endregion

  /// <summary>
  /// Enum determining available Delimiters.
  /// </summary>
  private enum Delimiters
  {
    Space,
    Comma,
    Tab
  };
}
