/*
 * Tracks whether data sentences keep arriving and passes each new one to listeners. Publish stores
 * the sentence, resets the publisher's age watchdog and raises NewDataSentence. Each
 * VerifyDataPresent call advances the watchdog counter, so the watchdog turns inactive after ten
 * checks with no publish in between. Both watchdog classes count the same way.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.IO.Lodestar.Models
{
    /// <summary>
    /// Utility class to track data being present prior to publishing it.
    /// </summary>
    internal class WatchDog
    {
        /// <summary>
        /// Number of checks since the last pet. It is changed only through Interlocked, so pets and
        /// checks on different threads do not lose updates.
        /// </summary>
        private int dataPresentWatchdog;
        public bool IsActive { get; private set; }

        public void PetTheDog()
        {
            IsActive = true;
            System.Threading.Interlocked.Exchange(ref dataPresentWatchdog, 0);
        }

        public void CheckTheDog(int maxCount = 10)
        {
            // Example: after a pet the counter is 0, and with maxCount 10 the tenth check reaches
            // 10 and clears IsActive; a pet before that restarts the count.
            if (System.Threading.Interlocked.Increment(ref dataPresentWatchdog) >= maxCount) IsActive = false;
        }
    }

    internal class AgeWatchDog
    {
        private int watchdog;

        public AgeWatchDog()
        {
            WarningAge = TimeSpan.FromSeconds(10);
            ErrorAge = TimeSpan.FromSeconds(30);
        }

        public TimeSpan WarningAge { get; set; }
        public TimeSpan ErrorAge { get; set; }
        public bool IsActive { get; private set; }

        public void PetTheDog()
        {
            IsActive = true;
            System.Threading.Interlocked.Exchange(ref watchdog, 0);
        }

        public void CheckTheDog(int maxCount = 10)
        {
            if (System.Threading.Interlocked.Increment(ref watchdog) >= maxCount) IsActive = false;
        }
    }

    internal class DataSentencePublisher<T> where T : DataSentence
    {
        private readonly AgeWatchDog watchDog;

        public DataSentencePublisher()
        {
            watchDog = new AgeWatchDog();
        }

        public T DataSentence { get; private set; }

        public TimeSpan MaxAge { get; set; }

        public event EventHandler<DataSentenceEventArgs<T>> NewDataSentence;

        public void Publish(T dataSentence)
        {
            DataSentence = dataSentence;
            watchDog.PetTheDog();
            NewDataSentence?.Invoke(this, dataSentence);
        }

        protected virtual void ProcessDataSentence(T dataSentence){}


        public void VerifyDataPresent()
        {
            watchDog.CheckTheDog(10);
        }
    }
}
