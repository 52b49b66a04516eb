/*
 * Shows the most recent publish status of the JSON publisher. It subscribes as an observer when
 * initialized, stores each status on the UI dispatcher, refreshes all bindings, and drops the
 * subscription when closed.
 */
namespace ElleVo.NetworkService.Json.ViewModels
{
    using System;
    using System.Windows.Threading;

    using Caliburn.Micro;

    using ElleVo.Common.Extensions;
    using ElleVo.NetworkService.Json.Models;

    internal sealed class JsonPublisherStatusViewModel : Screen, IObserver<PublishStatus>
    {
        private IDisposable publishStatusSubscriber;
        private readonly Dispatcher dispatcher;
        private PublishStatus publishStatus;

        public JsonPublisherStatusViewModel(JsonPublisher jsonPublisher)
        {
            this.JsonPublisher = jsonPublisher ?? throw new ArgumentNullException();
            this.DisplayName = "Shared JSON Status";
            // Captured on the creating thread so that statuses arriving from the publishing loop
            // can be moved onto it.
            this.dispatcher = Dispatcher.CurrentDispatcher;
        }

        public JsonPublisher JsonPublisher { get; }

        public string Timestamp => this.publishStatus?.Timestamp.ToString() ?? string.Empty;

        public string Content => this.publishStatus?.Content ?? string.Empty;

        public string Response => this.publishStatus?.Response ?? string.Empty;

        protected override void OnInitialize()
        {
            this.publishStatusSubscriber = this.JsonPublisher.Subscribe(this);
        }

        protected override void OnDeactivate(bool close)
        {
            // Only a real close unsubscribes; a deactivation that keeps the screen still receives
            // statuses.
            if (close)
            {
                this.publishStatusSubscriber?.Dispose();
            }
        }

        public void OnNext(PublishStatus value)
        {
            // Queued without waiting, so the publisher is not held up by the UI. Refresh then
            // raises change notification for every property.
            this.dispatcher.InvokeWithoutBlocking(() =>
            {
                this.publishStatus = value;
                this.Refresh();
            });
        }

        public void OnError(Exception error)
        {
        }

        /// <summary>
        /// Completion leaves the last status on screen.
        /// </summary>
        public void OnCompleted()
        {
        }

        public void Close()
        {
            this.TryClose();
        }
    }
}
