/*
 * Backs an edit dialog for a lever-arm calculation's settings by editing a copy of the
 * calculation's LeverArmConfig rather than the live one. OnInitialize and RevertChanges both
 * rebuild that copy from the calculation and look up the selected data sources by their stored
 * ids. Each property setter then writes the chosen value or source id back into the copy.
 * HasChanges compares the copy with the calculation's config, and SaveChanges hands over a further
 * copy and notifies listeners, showing any exception's message in a message box. Users who are not
 * supervisors start in read-only mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Calculations.RelativeLeverArm.Models;
using ElleVo.Calculations.ViewModels;
using ElleVo.Common;
using ElleVo.NavViewCore.Observations;
using DialogButtons = ElleVo.Framework.DialogButtons;
using SaveableScreen = ElleVo.Framework.SaveableScreen;

namespace ElleVo.Calculations.RelativeLeverArm.ViewModels;

internal class ConfigureLeverArmCalculationViewModel : SaveableScreen
{
    #region fields

    /// <summary>
    /// The calculation being edited; its Config is only read here until SaveChanges replaces it.
    /// </summary>
    private readonly LeverArmCalculation calculation;

    private string name;
    private bool isReadOnly;

    private BodyStateDataSource referenceBodyDataSource;
    private DataSource<Geographic2DObservation> measuredGeographic2DDataSource;
    private DataSource<ElevationObservation> measuredElevationDataSource;

    #endregion

    #region constructor

    public ConfigureLeverArmCalculationViewModel(LeverArmCalculation calculation, DialogButtons buttons)
        : base(buttons)
    {
        this.calculation = calculation;
        // Editing starts off for non-supervisors; IsEnabled is the inverse of this flag, for
        // bindings.
        isReadOnly = !Security.IsSupervisor;
    }

    #endregion

    #region properties

    public string Name
    {
        get => name;
        set
        {
            if (value != name)
            {
                name = value;
                // A blank or whitespace name is kept for display but not written to Config, so
                // Config keeps its last non-blank name.
                if(!string.IsNullOrWhiteSpace(name))
                {
                    Config.Name = name;
                }

                NotifyOfPropertyChange(nameof(Name));
            }
        }
    }

    public bool IsReadOnly
    {
        get => isReadOnly;
        set
        {
            if (value != isReadOnly)
            {
                isReadOnly = value;
                NotifyOfPropertyChange(nameof(IsReadOnly));
                // IsEnabled is derived from isReadOnly, so it must be announced too or views bound
                // to it would not update.
                NotifyOfPropertyChange(nameof(IsEnabled));
            }
        }
    }

    public bool IsEnabled => !isReadOnly;

    public LeverArmConfig Config { get; private set; }

    public IEnumerable<BodyStateDataSource> BodyStateDataSources =>
        RealTimeObservationService.Instance.AllDataSources.OfType<BodyStateDataSource>();

    public DataSource ReferenceBodyDataSource
    {
        get => referenceBodyDataSource;
        set
        {
            if (referenceBodyDataSource != value)
            {
                // The setter accepts any DataSource but keeps only a BodyStateDataSource; any
                // other value leaves the field null and Config's stored id unchanged.
                referenceBodyDataSource = value as BodyStateDataSource;

                if (referenceBodyDataSource is not null)
                {
                    Config.ReferenceBodyDataSourceId = referenceBodyDataSource.Id;
                }

                NotifyOfPropertyChange(nameof(ReferenceBodyDataSource));
            }
        }
    }

    public IEnumerable<DataSource<Geographic2DObservation>> Geographic2DDataSources =>
        RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<Geographic2DObservation>>();

    public DataSource MeasuredGeographic2DDataSource
    {
        get => measuredGeographic2DDataSource;
        set
        {
            if (measuredGeographic2DDataSource != value)
            {
                measuredGeographic2DDataSource = value as DataSource<Geographic2DObservation>;

                if (measuredGeographic2DDataSource is not null)
                {
                    Config.MeasuredGeographic2DDataSourceId = measuredGeographic2DDataSource.Id;
                }

                NotifyOfPropertyChange(nameof(MeasuredGeographic2DDataSource));
            }
        }
    }

    public IEnumerable<DataSource<ElevationObservation>> ElevationDataSources =>
        RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<ElevationObservation>>();

    public DataSource MeasuredElevationDataSource
    {
        get => measuredElevationDataSource;
        set
        {
            if (measuredElevationDataSource != value)
            {
                measuredElevationDataSource = value as DataSource<ElevationObservation>;

                if (measuredElevationDataSource is not null)
                {
                    Config.MeasuredElevationDataSourceId = measuredElevationDataSource.Id;
                }

                NotifyOfPropertyChange(nameof(MeasuredElevationDataSource));
            }
        }
    }

    #endregion

    #region methods

    protected override void OnInitialize()
    {
        UpdateFromModel();
        base.OnInitialize();
    }

    private void UpdateFromModel()
    {
        // The copy keeps edits away from calculation.Config until saving; it must exist before the
        // assignments below, because each setter writes into it.
        Config = new LeverArmConfig(calculation.Config);
        Name = Config.Name;
        ReferenceBodyDataSource =
            RealTimeObservationService.FindBodyStateDataSource(Config.ReferenceBodyDataSourceId);
        MeasuredGeographic2DDataSource =
            RealTimeObservationService.FindDataSource<Geographic2DObservation>(Config
                .MeasuredGeographic2DDataSourceId);
        MeasuredElevationDataSource =
            RealTimeObservationService.FindDataSource<ElevationObservation>(Config.MeasuredElevationDataSourceId);
        // Raises change notifications for all properties so views pick up the reloaded values.
        Refresh();
    }

    public override bool HasChanges()
    {
        // Relies on LeverArmConfig equality, so any edited value that differs from the model
        // reports a change.
        return !Config.Equals(calculation.Config);
    }

    public override void SaveChanges()
    {
        try
        {
            // A further copy is handed over so that later edits in this dialog do not reach the
            // saved config.
            calculation.UpdateConfig(new LeverArmConfig(Config));
            calculation.NotifyConfigChanged();
        }
        catch (Exception ex)
        {
            Framework.MessageBox.Show(ex.Message);
        }
    }

    public override void RevertChanges()
    {
        UpdateFromModel();
    }

    #endregion
}
