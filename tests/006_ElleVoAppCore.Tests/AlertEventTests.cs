/*
 * Checks the life of one alert: it starts triggered, ClearEvent stores the clear time and AckEvent
 * marks it acknowledged, and each of these raises PropertyChanged with an empty name. ToString
 * builds the state from the event name, then Triggered or Cleared, then Acknowledged or nothing. A
 * second test ties the three display texts back to the UTC times they show.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ElleVo.AppCore.Alerts.Models;
using Xunit;

namespace ElleVo.AppCore.Tests
{
    public class AlertEventTests
    {
        [Fact]
        public void AlertIsRaisedThenClearedAndAcknowledged()
        {
            var alert = new AlertEvent { Event = "Pump", UtcTime = new DateTime(2024, 3, 1, 12, 0, 0, DateTimeKind.Utc), Type = AlertType.Warning };
            var changed = new List<string>();
            alert.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            Assert.False(alert.IsCleared);
            Assert.False(alert.IsAcknowledged);
            Assert.Equal("--", alert.DisplayTimeCleared);
            // Until the alert is acknowledged, the text ends in the space that comes before the
            // acknowledgement word.
            Assert.Equal("Pump Triggered ", alert.ToString());

            var cleared = new DateTime(2024, 3, 1, 12, 5, 0, DateTimeKind.Utc);
            alert.ClearEvent(cleared);

            Assert.True(alert.IsCleared);
            Assert.Equal(cleared, alert.UtcTimeCleared);
            Assert.Equal("Pump Cleared ", alert.ToString());
            // An empty name tells bindings that every property may have changed.
            Assert.Contains(string.Empty, changed);

            // Emptied so that the next check sees only the notifications raised by AckEvent.
            changed.Clear();
            alert.AckEvent(cleared.AddMinutes(1));

            Assert.True(alert.IsAcknowledged);
            Assert.Equal("Pump Cleared Acknowledged", alert.ToString());
            Assert.Contains(string.Empty, changed);
        }

        [Fact]
        public void DisplayedTimesAreTheAlertTimesInTheLocalZone()
        {
            var alert = new AlertEvent { Event = "Pump", UtcTime = new DateTime(2024, 3, 1, 12, 0, 0, DateTimeKind.Utc) };
            alert.ClearEvent(new DateTime(2024, 3, 1, 12, 5, 0, DateTimeKind.Utc));
            // The acknowledgement falls in another part of the year than the other two times, so
            // in a zone with daylight saving its text must use the offset of its own instant, not
            // a single shared offset.
            alert.AckEvent(new DateTime(2024, 7, 1, 12, 6, 0, DateTimeKind.Utc));

            // Whatever the machine's zone, each text names the same instant as the stored UTC time.
            Assert.Equal(new DateTimeOffset(alert.UtcTime), DateTimeOffset.Parse(alert.DisplayTime, CultureInfo.InvariantCulture));
            // DateTimeOffset equality compares instants, not offsets, so the parsed local text
            // matches the UTC value (offset zero) exactly when both name the same moment.
            Assert.Equal(new DateTimeOffset(alert.UtcTimeCleared.Value), DateTimeOffset.Parse(alert.DisplayTimeCleared, CultureInfo.InvariantCulture));
            Assert.Equal(new DateTimeOffset(alert.UtcTimeAcknowledged.Value), DateTimeOffset.Parse(alert.DisplayTimeAcknowledged, CultureInfo.InvariantCulture));
        }
    }
}
