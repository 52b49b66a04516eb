/*
 * Runs a wizard that gathers naming, file-format and processing options for a sound velocity file,
 * then reads the file into a SoundVelocityProfile. Import builds the screens over one shared
 * SvImportSettings and a ProcessingSpec, then shows them in a modal dialog. Only after the user
 * confirms does it save each screen and the settings and call GetProfileAsync. GetProfileAsync
 * skips header lines, turns each later line into a SoundVelocity via ParseSvLine, can replace
 * depth with a pressure-derived value, and can bin the samples. Any exception along the way,
 * including one from the awaited parse, is shown in a message box and yields null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.SeaWaterCalcs;
using ElleVo.Framework;
using ElleVo.Acoustics.ViewModels;

namespace ElleVo.Acoustics.Models
{
  /// <summary>
  /// Used to import Sound Velocity Wizard
  /// </summary>
  public static class ImportSoundVelocityWizard
  {
    /// <summary>
    /// Returns null when the dialog is cancelled or anything throws, so callers must check for
    /// null.
    /// </summary>
    public static async Task<SoundVelocityProfile> Import(string filePath)
    {
      try
      {
        var wizard = IoC.Get<WizardWindow>();
        wizard.DisplayName = "Import Sound Velocity";
        var screens = new List<IWizardScreen>();

        // Settings
        var settings = new SvImportSettings();
        // Previously saved settings are loaded first, but name, location and time are overwritten
        // below on every import.
        settings.TryLoad();

        // Profile Settings (new screen)
        var fileName = Path.GetFileNameWithoutExtension(filePath);
        settings.Name = fileName;
        settings.Location = Geographic2D.Default;
        settings.TimeStampUtc = TimeController.UtcNow;
        var profileSettings = new ProfileSettingsWizardScreenViewModel(settings);
        screens.Add(profileSettings);

        // Import file settings
        var importFileSettingsVm = new ImportFileSettingsWizardScreenViewModel(settings, filePath) { Parent = wizard };
        importFileSettingsVm.ActivateWith(wizard);
        importFileSettingsVm.DeactivateWith(wizard);
        screens.Add(importFileSettingsVm);

        // Processing Settings
        var processingSettings = new ProcessingSpec();
        var processingSettingsViewModel = new ProfileImportProcessingWizardScreenViewModel(processingSettings);
        processingSettingsViewModel.ActivateWith(wizard);
        processingSettingsViewModel.DeactivateWith(wizard);
        screens.Add(processingSettingsViewModel);

        // Pages appear ordered by Priority, while the screens list keeps insertion order for the
        // save loop.
        wizard.AddPages(screens.OrderBy(p => p.Priority));
        var dialogSettings = new Dictionary<string, object>
        {
          { "ShowInTaskbar", false },
          { "ResizeMode", System.Windows.ResizeMode.CanResize },
          { "SizeToContent", System.Windows.SizeToContent.Manual },
          { "Width", 800 },
          { "Height", 800 }
        };
        // ShowDialog returns a nullable bool, and both false and null count as a cancel.
        var result = IoC.Get<IWindowManager>().ShowDialog(wizard, null, dialogSettings);
        if (result != true)
          return null;

        foreach (var item in screens)
        {
          // Each screen writes its edits into the shared settings or processing object here, which
          // must happen before TrySave so the stored settings include them.
          item.Save();
        }
        settings.TrySave();


        // This is awaited inside the try, so parse and binning failures reach the catch below.
        return await GetProfileAsync(filePath, settings, processingSettings);
      }
      catch (Exception e)
      {
        MessageBox.Show(e.Message);
        System.Diagnostics.Trace.WriteLine(e.Source + " " + e.Message);
        return null;
      }
    }

    private static async Task<SoundVelocityProfile> GetProfileAsync(
      string filePath,
      SvImportSettings settings,
      ProcessingSpec processingSettings)
    {
      var result = new SoundVelocityProfile();
      result.Name = settings.Name;
      result.Geographic2D = settings.Location;
      result.Time = settings.TimeStampUtc;
      result.ProcessingSettings = processingSettings;
      using (var reader = new StreamReader(filePath))
      {
        int lineNumber = 0;
        while (!reader.EndOfStream)
        {
          // Lines before the start line are skipped
          // Subsequent lines are data
          string line = await reader.ReadLineAsync();
          if (lineNumber < settings.StartLine)
          {
            lineNumber++;
          }
          else
          {
            var fd = ImportHelpers.ParseLine(line, settings.Settings);
            result.Add(ParseSvLine(fd, settings.Location.Lat));
            lineNumber++;
          }
        }
      }

      // Compute Depth from Pressure
      var first = result.FirstOrDefault();
      // Only the first sample decides whether the pressure step runs for the whole profile.
      if (first != null && first.Pressure.IsValid)
      {
        // Each sample's density and pressure pair is gathered once and passed to every depth
        // calculation.
        var pressureDepthValues = result
          .Select(s => new SeaWaterCalcs.PressureDensityValue() { Density = s.Density, Pressure = s.Pressure })
          .ToList();
        if (processingSettings.ConvertPressureToDepth)
        {
          foreach (var svd in result)
          {
            svd.Depth = SeaWaterCalcs.UnescoTrueDepth(processingSettings.Lat, svd.Pressure,
              pressureDepthValues,
              processingSettings.GravityEquation,
              processingSettings.GravityGradient,
              processingSettings.GeopotentialCtdMethod,
              out _, out _);
            // Pressure to Depth can also be used with standard ocean water
            // standard ocean water could be used to check the accuracy of the sensors
            // by comparing the depth computed from the sensor reading with the
            // actual ocean depth.
            svd.StandardOceanDepth = SeaWaterCalcs.PressureToDepthUnesco(svd.Pressure, processingSettings.Lat,
              processingSettings.GravityEquation, processingSettings.GravityGradient);
            // The value is positive when the standard-ocean depth is deeper; for example, 1002 m
            // minus 1000 m gives 2 m.
            svd.DepthDeviation = svd.StandardOceanDepth - svd.Depth;
          }
        }
      }

      if (!processingSettings.ApplyBinningOnImport)
        return result;

      // None falls through to return the unbinned result at the end.
      switch (processingSettings.BinningOption)
      {
        case BinningOption.None:
          break;

        case BinningOption.Pressure:
          // Apply binning
          var summaried = SoundVelocityBinningService.ApplyBinning(
            result, processingSettings.PressureBinInterval);
          return summaried;

        case BinningOption.Depth:
          // Apply binning
          var summaried2 = SoundVelocityBinningService.ApplyBinning(
             result, processingSettings.DepthBinInterval);
          return summaried2;

        default:
          // An unrecognised option throws, which Import catches and reports.
          throw new ArgumentOutOfRangeException();
      }

      return result;
    }

    /// <summary>
    /// Fields are matched by exact name, and a missing field or null value becomes Invalid or NaN.
    /// A value of another type makes the cast throw.
    /// </summary>
    private static SoundVelocity ParseSvLine(List<FieldDefinition> fd, Latitude lat)
    {
      var result = new SoundVelocity();
      var pressure = (Pressure?)fd.FirstOrDefault(s => s.Name == "Pressure")?.Field.GetObjectValue();
      result.Pressure = pressure ?? Pressure.Invalid;
      var depth = (Length?)fd.FirstOrDefault(s => s.Name == "Depth")?.Field.GetObjectValue();
      result.Depth = depth ?? Length.Invalid;
      var cond = (Conductivity?)fd.FirstOrDefault(s => s.Name == "Conductivity")?.Field.GetObjectValue();
      result.Conductivity = cond ?? Conductivity.Invalid;
      var obs = (Speed?)fd.FirstOrDefault(s => s.Name == "Obs Sound Velocity")?.Field.GetObjectValue();
      result.Velocity = obs ?? Speed.Invalid;
      var calc = (Speed?)fd.FirstOrDefault(s => s.Name == "Calc Sound Velocity")?.Field.GetObjectValue();
      result.CalculatedVelocity = calc ?? Speed.Invalid;
      var densityDef = fd.FirstOrDefault(s => s.Name == "Density");
      var density = (Density?)densityDef?.Field.GetObjectValue();
      result.Density = density ?? Density.Invalid;
      var sal = (double?)fd.FirstOrDefault(s => s.Name == "Salinity")?.Field.GetObjectValue();
      result.Salinity = sal ?? double.NaN;

      // Densities < 100, probably anomaly.  add to sw
      if (densityDef != null && density.HasValue && density.Value < Density.FromKilogramsPerCubicMetre(100))
        result.Density = Density.FromKilogramsPerCubicMetre(1000) + density.Value;

      var temp = (Temperature?)fd.FirstOrDefault(s => s.Name == "Temperature")?.Field.GetObjectValue();
      result.Temperature = temp ?? Temperature.Invalid;

      // Pressure is derived from depth and latitude only when the file has depth but no pressure,
      // so such files can still reach the pressure-to-depth step.
      if (depth.HasValue && !pressure.HasValue)
      {
        result.Pressure = SeaWaterCalcs.DepthToPressure(depth.Value, lat);
      }

      // If salinity and temperature exist but density doesn't, compute density
      if (sal.HasValue && temp.HasValue)
      {
        // Density is computed only when the file gave none, using the pressure that was read or
        // the one derived from depth.
        if (result.Pressure.IsValid && !density.HasValue)
        {
          result.Density = SeaWaterCalcs.CalcDensity(sal.Value, temp.Value, result.Pressure);
        }
      }

      return result;
    }
  }
}
