/*
 * Checks that SimpleTimeSeriesData and its TimeSeriesData base expose one and the same series
 * collection, both for items added after it is assigned and after it is replaced.
 */
using System;
using System.Collections.ObjectModel;
using Xunit;

namespace ElleVo.Common.Charts.Tests
{
    public class SimpleTimeSeriesDataTests
    {
        [Fact]
        public void SamplesAddedToTheSeriesReachTheTimeSeriesData()
        {
            var samples = new ObservableCollection<TimeSeriesItem>();
            var data = new SimpleTimeSeriesData { SeriesData = samples };
            // Reading through the base-typed reference checks what the base class reports for
            // SeriesData, which could differ from the derived property if that property hides it.
            TimeSeriesData asBase = data;

            // Samples are added only after the collection is assigned, so the test passes only if
            // the object keeps the collection itself rather than a copy taken at assignment.
            samples.Add(new TimeSeriesItem { TimeStamp = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc), Value = 1.5 });
            samples.Add(new TimeSeriesItem { TimeStamp = new DateTime(2024, 1, 1, 0, 0, 1, DateTimeKind.Utc), Value = 2.5 });

            // The chart binds the observable collection; the base class reads the same points.
            Assert.Same(samples, asBase.SeriesData);
            Assert.Equal(new[] { 1.5, 2.5 }, new[] { asBase.SeriesData[0].Value, asBase.SeriesData[1].Value });
        }

        [Fact]
        public void ReplacingTheSeriesReplacesItForTheBaseToo()
        {
            var data = new SimpleTimeSeriesData { SeriesData = new ObservableCollection<TimeSeriesItem>() };
            var replacement = new ObservableCollection<TimeSeriesItem> { new TimeSeriesItem { Value = 7 } };

            // A second assignment must also reach the base, so a value set only on the first
            // assignment would fail here.
            data.SeriesData = replacement;

            Assert.Same(replacement, ((TimeSeriesData)data).SeriesData);
        }
    }
}
