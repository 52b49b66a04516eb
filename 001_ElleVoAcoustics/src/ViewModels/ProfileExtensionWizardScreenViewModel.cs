/*
 * A wizard step that collects the inputs for extending a sound velocity profile below its deepest
 * point. These are the depth and measured velocity there, a target depth, and a nominal
 * temperature and salinity. Changing the temperature or salinity recomputes a model velocity at
 * MaximumDepth, and Save copies every value into the shared SvImportSettings.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Common.SeaWaterCalcs;
using ElleVo.Common.Units;
using ElleVo.Framework;

namespace ElleVo.Acoustics.ViewModels;

internal class ProfileExtensionWizardScreenViewModel : WizardScreen
{
    public ProfileExtensionWizardScreenViewModel(SvImportSettings settings)
    {
        DisplayName = "Profile Extension";
        this.settings = settings;
    }

    public Length MaximumDepth
    {
        get => maximumDepth;
        set
        {
            maximumDepth = value;
            NotifyOfPropertyChange();
            // Each new depth resets the target to match it; a depth change does not refresh
            // CalculatedSV.
            NewMaximumDepth = maximumDepth;
        }
    }

    public Length NewMaximumDepth
    {
        get => newMaximumDepth;
        set
        {
            newMaximumDepth = value;
            NotifyOfPropertyChange();
        }
    }

    public Speed MaximumDepthSV
    {
        get => maximumDepthSV;
        set
        {
            maximumDepthSV = value;
            NotifyOfPropertyChange();
        }
    }

    public Speed CalculatedSV
    {
        get => calculatedSV;
        set
        {
            calculatedSV = value;
            NotifyOfPropertyChange();
        }
    }

    public Temperature NominalTemperature
    {
        get => nominalTemperature;
        set
        {
            nominalTemperature = value;
            NotifyOfPropertyChange();

            // Uses a fixed 45 degree latitude; temperature goes in as Celcius, and salinity comes
            // from its field, which is 0 until assigned.
            var pressure = SeaWaterCalcs.DepthToPressure(MaximumDepth, Latitude.FromDegrees(45)).Decibars;

            var soundVelocity = SoundVelocity.ComputeFromDelGrasso(NominalTemperature.Celcius, pressure, NominalSalinity);

            CalculatedSV = soundVelocity.Velocity.ToFeetPerSecond();
        }
    }

    public double NominalSalinity
    {
        get => nominalSalinity;
        set
        {
            nominalSalinity = value;
            NotifyOfPropertyChange();

            var pressure = SeaWaterCalcs.DepthToPressure(MaximumDepth, Latitude.FromDegrees(45)).Decibars;

            var soundVelocity = SoundVelocity.ComputeFromDelGrasso(NominalTemperature.Celcius, pressure, NominalSalinity);

            CalculatedSV = soundVelocity.Velocity.ToFeetPerSecond();
        }
    }

    public override void Save()
    {
        // Copies the values as they stand and recomputes nothing, so CalculatedSV reflects the
        // last temperature or salinity change.
        settings.NominalSalinity = NominalSalinity;
        settings.CalculatedSv = CalculatedSV;
        settings.NominalTemperature = NominalTemperature;
        settings.MaximumDepthSv = MaximumDepthSV;
        settings.MaximumDepth = MaximumDepth;
        settings.NewMaximumDepth = NewMaximumDepth;
    }

    private SvImportSettings settings;
    private Length maximumDepth;
    private Length newMaximumDepth;
    private Speed maximumDepthSV;
    private Speed calculatedSV;
    private Temperature nominalTemperature;
    private double nominalSalinity;
}
