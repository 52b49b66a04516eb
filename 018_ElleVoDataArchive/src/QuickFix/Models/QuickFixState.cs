/*
 * Holds the current fixes, keyed by Id, and pushes changes to observers. AddOrUpdate stores or
 * replaces each incoming fix, moves DataLastModifiedUtc to the newest timestamp seen and sends
 * observers just that batch. TriggerRefresh sends every stored fix instead. Access to the observer
 * list is serialized by locking the list.
 */
using ElleVo.Common;
using ElleVo.DataArchive.DataAccess;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace ElleVo.DataArchive.QuickFix.Models
{
    class QuickFixState : IQuickFixState, IObservable<IReadOnlyList<FixDataDto>>
    {
        private readonly ConcurrentDictionary<int, FixDataDto> fixes = new ConcurrentDictionary<int, FixDataDto>();

        public IReadOnlyDictionary<int, FixDataDto> Fixes => fixes;

        /// <summary>
        /// Starts at the Unix epoch, so the first fix with any later timestamp moves it forward. It
        /// is never moved back.
        /// </summary>
        public DateTimeOffset DataLastModifiedUtc { get; private set; } = DateTimeOffset.FromUnixTimeMilliseconds(0);

        private readonly List<IObserver<IReadOnlyList<FixDataDto>>> dataObservers = new List<IObserver<IReadOnlyList<FixDataDto>>>();


        public IDisposable Subscribe(IObserver<IReadOnlyList<FixDataDto>> observer)
        {
            lock (dataObservers)
            {
                // A repeated subscription is not added twice, but each call still returns a new
                // unsubscriber.
                if (!dataObservers.Contains(observer))
                    dataObservers.Add(observer);
                return new UnSubscriber<IReadOnlyList<FixDataDto>>(dataObservers, observer);
            }
        }

        public void AddOrUpdate(List<FixDataDto> items)
        {
            // Null or empty input returns before publishing, so observers never receive an empty
            // batch from here.
            if (items == null || items.Count == 0)
            {
                return;
            }

            foreach (var fx in items)
            {
                // Either branch leaves fx stored under its Id. If one batch repeats an Id, the
                // later item wins.
                if (!Fixes.ContainsKey(fx.Id))
                {
                    fixes.TryAdd(fx.Id, fx);
                }
                else
                {
                    fixes[fx.Id] = fx;
                }

                if (fx.LastModifiedUtc > DataLastModifiedUtc)
                {
                    this.DataLastModifiedUtc = fx.LastModifiedUtc;
                }
            }

            // Observers receive only this batch, not the whole state.
            this.PublishDataChanged(items);
        }

        /// <summary>
        /// Publishes every fix held, so observers rebuild from the whole state.
        /// </summary>
        public void TriggerRefresh()
        {
            this.PublishDataChanged(fixes.Values.ToList());
        }

        private void PublishDataChanged(IReadOnlyList<FixDataDto> items)
        {
            lock (dataObservers)
            {
                // OnNext runs under the lock, so publishing to observers and adding subscribers
                // never interleave.
                foreach (var f in dataObservers)
                {
                    f.OnNext(items);
                }
            }
        }
        private void PublishDataChanged(Exception ex)
        {
            lock (dataObservers)
            {
                foreach (var f in dataObservers)
                    f.OnError(ex);
            }
        }
    }
}
