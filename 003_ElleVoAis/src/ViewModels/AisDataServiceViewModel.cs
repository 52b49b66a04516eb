/*
 * Backs the AIS configuration screen. It edits a copy of the data service's config, not the live
 * object. Each bound property writes straight into that copy. The two data-source selections are
 * stored as their Ids, with Guid.Empty written when the selection is null. HasChanges compares the
 * copy with the live config, SaveChanges hands the copy to the data service, and RevertChanges
 * discards edits by taking a fresh copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Ais.Models;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Ais.ViewModels;

internal sealed class AisDataServiceViewModel : SaveableScreen
{
    /// <summary>
    /// The live service: its Config is what the working copy is compared against and replaced into.
    /// </summary>
    private readonly AisDataService dataService;

    /// <summary>
    /// The selected entry from MessageSourceItems. Its Id is mirrored into Config.DataSourceId by
    /// the setter.
    /// </summary>
    private DataSource messageDataSource;

    private DataSource<Geographic2DObservation> positionDataSource;

    public AisDataServiceViewModel(
        AisDataService dataService,
        DialogButtons buttons = DialogButtons.None)
        : base(buttons)
    {
        DisplayName = "AIS Configuration";
        this.dataService = dataService;

        // Config is assigned here, so the property getters can rely on it being non-null after
        // construction.
        UpdateFromModel();
    }

    public AisDataServiceConfig Config { get; private set; }

    public bool IsPublisher
    {
        get => Config.IsPublisher;
        set
        {
            // The equality guard skips redundant change notifications; RestrictRange, MaxTargets
            // and MaxRange have no guard and notify on every set.
            if (Config.IsPublisher == value)
                return;

            Config.IsPublisher = value;
            NotifyOfPropertyChange("IsPublisher");
        }
    }

    public IEnumerable<DataSource> MessageSourceItems => AisDataService.AisDataSentenceSources;

    public DataSource MessageDataSource
    {
        get => messageDataSource;
        set
        {
            if (messageDataSource == value)
                return;

            messageDataSource = value;
            // A null selection stores Guid.Empty, so clearing the combo box clears the saved
            // source.
            Config.DataSourceId = messageDataSource?.Id ?? Guid.Empty;
            NotifyOfPropertyChange("MessageDataSource");
        }
    }

    public bool RestrictRange
    {
        get => Config.RestrictRange;
        set
        {
            Config.RestrictRange = value;
            NotifyOfPropertyChange("RestrictRange");
        }
    }

    public uint MaxTargets
    {
        get => Config.MaxTargets;
        set
        {
            Config.MaxTargets = value;
            NotifyOfPropertyChange("MaxTargets");
        }
    }

    public Length MaxRange
    {
        get => Config.MaxRange;
        set
        {
            Config.MaxRange = value;
            NotifyOfPropertyChange("MaxRange");
        }
    }

    public IEnumerable<DataSource<Geographic2DObservation>> PositionSources
    {
        get
        {
            // DataSource.None is listed first so the user can choose no position source ahead of
            // the real ones.
            yield return DataSource<Geographic2DObservation>.None;

            foreach (var positionDataSource in AisDataService.Geographic2DSources)
                yield return positionDataSource;
        }
    }

    public DataSource<Geographic2DObservation> PositionDataSource
    {
        get => positionDataSource;
        set
        {
            if (positionDataSource == value)
                return;

            positionDataSource = value;
            Config.PositionId = positionDataSource?.Id ?? Guid.Empty;
            NotifyOfPropertyChange("PositionDataSource");
        }
    }

    private void UpdateFromModel()
    {
        Config = new AisDataServiceConfig(dataService.Config);

        // If no source matches the stored Id, FirstOrDefault yields null and the setter writes
        // Guid.Empty into the copy. For example, a saved source no longer offered by
        // AisDataSentenceSources ends up as Guid.Empty here.
        MessageDataSource = MessageSourceItems.FirstOrDefault(s => s.Id == Config.DataSourceId);
        PositionDataSource = PositionSources.FirstOrDefault(s => s.Id == Config.PositionId);
    }

    public override bool HasChanges()
    {
        // Config.Equals decides whether the screen is dirty, so every edited field must take part
        // in that comparison to be detected.
        return !Config.Equals(dataService.Config);
    }

    public override void SaveChanges()
    {
        dataService.UpdateConfig(Config);
    }

    public override void RevertChanges()
    {
        // Rebuilds the copy from dataService.Config and re-resolves both selections against it.
        UpdateFromModel();
    }
}
