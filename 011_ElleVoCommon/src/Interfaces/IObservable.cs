using System;

namespace ElleVo.Common.Interfaces
{
    /// <summary>
    /// A source observed per key: an observer subscribes to one key and hears only of that key.
    /// Disposing the returned token ends the subscription.
    /// </summary>
    public interface IObservable<in TKey, out T>
    {
        IDisposable Subscribe(TKey key, IObserver<T> observer);
    }
}
