using System;

namespace ElleVo.Video.Models
{
    /// <summary>
    /// Interface for observer that has access to the data
    /// before subscribers to the data have seen it. It
    /// is also passed by reference, so changes to the 
    /// data are reflected
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IRefObserver<T>
    {
        void OnCompleted();
        void OnError(Exception error);
        /// <summary>
        /// value is passed by ref, so an observer may replace the frame seen by later observers and
        /// by plain subscribers.
        /// </summary>
        void OnNext(ref T value);
    }
}
