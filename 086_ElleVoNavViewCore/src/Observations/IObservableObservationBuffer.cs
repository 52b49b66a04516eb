/*
 * Disposable buffer of system-timed items kept in a Caliburn.Micro bindable collection, with add
 * and clear.
 */
using System;
using Caliburn.Micro;
using ElleVo.Common.Time;

namespace ElleVo.NavViewCore.Observations {
    public interface IObservableObservationBuffer<T> : IDisposable 
        where T : ISystemTime {
        BindableCollection<T> Items { get; }

        void AddItem(T value);
        void Clear();
    }
}
