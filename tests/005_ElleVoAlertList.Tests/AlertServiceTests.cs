/*
 * Tests AlertService through its public members. An alert given to AddAlert is stored in Alerts
 * under its Id, passed to the injected IToastNotificationManager, and published as an
 * AlertUpdateItem to each IObserver subscriber. RecordingToasts and RecordingObserver record those
 * calls in lists. ThrowingObserver shows that a faulting subscriber does not stop an add. Each
 * test builds its service with CreateService and then changes Config before adding alerts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.AppCore.Alerts.Models;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace ElleVo.AlertList.Tests
{
    // The alert list view model and the toast manager are WPF classes (Tool's icon is an
    // ImageSource, the toast manager places a Window), so they do not load under Mono; these tests
    // go through the alert service that feeds them, with a recording toast manager.
    public class AlertServiceTests
    {
        /// <summary>
        /// Shown keeps every alert passed to ShowToast in call order, and ClearAllToasts empties
        /// it.
        /// </summary>
        private class RecordingToasts : IToastNotificationManager
        {
            public readonly List<IAlertEvent> Shown = new List<IAlertEvent>();
            public void ShowToast(IAlertEvent alertEvent) => Shown.Add(alertEvent);
            public void ClearAllToasts() => Shown.Clear();
        }

        /// <summary>
        /// OnError and OnCompleted do nothing because the tests only check what arrives through
        /// OnNext.
        /// </summary>
        private class RecordingObserver : IObserver<AlertUpdateItem>
        {
            public readonly List<AlertUpdateItem> Updates = new List<AlertUpdateItem>();
            public void OnNext(AlertUpdateItem value) => Updates.Add(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        private static AlertService CreateService(RecordingToasts toasts)
        {
            // NullLoggerFactory discards the service's log output.
            var service = new AlertService(NullLoggerFactory.Instance, toasts);
            // No sound, so no timer plays anything during the test.
            service.Config.SoundOption = AlertSound.None;
            return service;
        }

        /// <summary>
        /// Each alert has the same sender and a UtcTime on the given minute of one hour, so the
        /// minute decides which alert is oldest.
        /// </summary>
        private static AlertEvent Alert(string name, int minute, AlertType type = AlertType.Warning)
        {
            return new AlertEvent { Event = name, Sender = "Pump room", Type = type, UtcTime = new DateTime(2024, 3, 1, 12, minute, 0, DateTimeKind.Utc) };
        }

        [Fact]
        public void AlertIsAddedAcknowledgedClearedByItsSenderAndListCleared()
        {
            var toasts = new RecordingToasts();
            var service = CreateService(toasts);
            var observer = new RecordingObserver();
            // SubscribeWithExisting hands back the alerts already stored at subscription time,
            // which is none for a new service.
            service.SubscribeWithExisting(observer, out var existing);
            Assert.Empty(existing);

            var alert = Alert("Bilge level high", 0);
            service.AddAlert(alert);

            Assert.Same(alert, service.Alerts[alert.Id]);
            // The first add gives exactly one toast and one Added update.
            Assert.Same(alert, toasts.Shown.Single());
            Assert.Equal(AlertEventAction.Added, observer.Updates.Single().Action);

            // The operator acknowledges it; the sender later clears it and adds it again.
            service.Alerts[alert.Id].AckEvent(new DateTime(2024, 3, 1, 12, 1, 0, DateTimeKind.Utc));
            // The same instance, with the same Id, is cleared and added again.
            alert.ClearEvent(new DateTime(2024, 3, 1, 12, 2, 0, DateTimeKind.Utc));
            service.AddAlert(alert);

            // Still one stored alert and one toast; the repeat is published as Added again.
            var stored = Assert.Single(service.Alerts.Values);
            // The acknowledgement made through Alerts and the clear made on the local reference
            // are both seen, because the stored alert is that same instance.
            Assert.True(stored.IsAcknowledged);
            Assert.True(stored.IsCleared);
            Assert.Single(toasts.Shown);
            Assert.Equal(2, observer.Updates.Count(u => u.Action == AlertEventAction.Added));

            // Clearing the list empties the service without publishing removals.
            service.Clear();
            Assert.Empty(service.Alerts);
            Assert.DoesNotContain(observer.Updates, u => u.Action == AlertEventAction.Removed);

            // A new subscriber after Clear gets nothing back as existing.
            service.SubscribeWithExisting(new RecordingObserver(), out existing);
            Assert.Empty(existing);
        }

        [Fact]
        public void OldestAlertIsDroppedWhenOverTheCap()
        {
            var service = CreateService(new RecordingToasts());
            // With a cap of 2, the third add must drop one alert.
            service.Config.MaxEventCount = 2;
            var observer = new RecordingObserver();
            service.Subscribe(observer);

            // Added out of time order: the oldest by UtcTime goes, not the first added.
            var middle = Alert("B", 5);
            var oldest = Alert("A", 1);
            var newest = Alert("C", 9);
            service.AddAlert(middle);
            service.AddAlert(oldest);
            service.AddAlert(newest);

            // The keys are sorted on both sides, so the order of the dictionary does not matter.
            // The alert at minute 1 goes even though it was added second.
            Assert.Equal(new[] { middle.Id, newest.Id }.OrderBy(g => g), service.Alerts.Keys.OrderBy(g => g));
            // Exactly one Removed update is published, and it carries the dropped object itself.
            var removed = Assert.Single(observer.Updates, u => u.Action == AlertEventAction.Removed);
            Assert.Same(oldest, removed.AlertEvent);
        }

        [Fact]
        public void NoToastWhenToastsAreOff()
        {
            var toasts = new RecordingToasts();
            var service = CreateService(toasts);
            // Toasts are turned off after creation; the alert must still be stored.
            service.Config.EnableToastNotifications = false;

            service.AddAlert(Alert("Door open", 0));

            Assert.Single(service.Alerts);
            Assert.Empty(toasts.Shown);
        }

        [Fact]
        public void ThrowingObserverDoesNotStopTheAdd()
        {
            var service = CreateService(new RecordingToasts());
            var thrower = new ThrowingObserver();
            service.Subscribe(thrower);

            var alert = Alert("Power fail", 0, AlertType.Error);
            service.AddAlert(alert);

            // The observer was reached and threw, yet AddAlert returned and the alert is stored,
            // so the exception did not escape the add.
            Assert.True(thrower.Called);
            Assert.Same(alert, service.Alerts[alert.Id]);
        }

        private class ThrowingObserver : IObserver<AlertUpdateItem>
        {
            public bool Called;
            public void OnNext(AlertUpdateItem value) { Called = true; throw new InvalidOperationException(); }
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        [Fact]
        public void UnsubscribedObserverGetsNoMoreUpdates()
        {
            var service = CreateService(new RecordingToasts());
            var observer = new RecordingObserver();
            // Disposing the returned subscription must stop updates: only the update for A is
            // recorded, not the one for B.
            var subscription = service.SubscribeWithExisting(observer, out _);
            service.AddAlert(Alert("A", 0));

            subscription.Dispose();
            service.AddAlert(Alert("B", 1));

            Assert.Single(observer.Updates);
        }
    }
}
