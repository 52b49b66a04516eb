using System;

namespace ElleVo.Video.Models
{
    /// <summary>
    /// Interface for classes which hold a list of observers to remove safetly.
    /// </summary>
    /// <typeparam name="T">Type of observer list</typeparam>
    internal interface IHaveObservers<T>
    {
        /// <summary>
        /// Remove the given observer when safe.
        /// </summary>
        /// <param name="observer">The object subscribed to the host</param>
        void Remove(IObserver<T> observer);
    }

    /// <summary>
    /// Interface for classes which hold a list of ref observers to remove safetly.
    /// </summary>
    /// <typeparam name="T">Type of observer list</typeparam>
    internal interface IHaveRefObservers<T>
    {
        /// <summary>
        /// Same removal rule as IObserver, for ref observers.
        /// </summary>
        void Remove(IRefObserver<T> observer);
    }
}
