/*
 * Checks that a custom telegram with two double fields, tagged A and B, decodes a comma-separated
 * line into one compound observation keyed by tag. It also checks that a line with too few fields
 * is rejected. CreateStrategy adds the field definitions before calling UpdateDataSource, so the
 * data source reflects them.
 */
using System;
using System.Linq;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.IO.ConfigurableInput;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.ConfigurableInput.Tests;

public class CustomTelegramStrategyTests
{
    private static CustomTelegramStrategy CreateStrategy()
    {
        var strategy = new CustomTelegramStrategy(new UniqueName("Input", Guid.NewGuid()), "Telegram 1", typeof(CustomTelegram));
        strategy.TelegramImportSettings.AddFieldDefinition(new DelimitedFieldDefinition(FieldType.Double) { Tag = "A" });
        strategy.TelegramImportSettings.AddFieldDefinition(new DelimitedFieldDefinition(FieldType.Double) { Tag = "B" });
        strategy.UpdateDataSource();
        return strategy;
    }

    [Fact]
    public void Decode_PublishesOneValuePerField()
    {
        var strategy = CreateStrategy();
        CompoundObservation compound = null;
        // The compound source is the child whose ObservationType is CompoundObservation. Single
        // fails unless there is exactly one such child.
        var compoundSource = (DataSource<CompoundObservation>)strategy.DataSource.Children.Single(s => s.ObservationType == typeof(CompoundObservation));
        compoundSource.NewObservation += (s, e) => compound = e.Observation;

        Assert.True(strategy.Decode(TimeSpan.FromSeconds(1), "12.5,-3.25"));

        Assert.NotNull(compound);
        // Values are looked up by the Tag given in CreateStrategy, in field order: 12.5 goes to A
        // and -3.25 to B.
        Assert.Equal(12.5, ((DoubleObservation)compound.Compound["A"]).Value);
        Assert.Equal(-3.25, ((DoubleObservation)compound.Compound["B"]).Value);
    }

    [Fact]
    public void Decode_LineWithTooFewFields_IsRejected()
    {
        var strategy = CreateStrategy();

        Assert.False(strategy.Decode(TimeSpan.FromSeconds(1), "12.5"));
    }
}
