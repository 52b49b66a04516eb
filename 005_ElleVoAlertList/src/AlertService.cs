/*
 * Keeps a size-capped set of alert events keyed by Id, sends Added and Removed notices to
 * subscribed observers, can show a toast, and drives alert sounds. AddAlert is the entry point: it
 * stores and trims the set, then passes sound work to two threading timers. One timer merges a
 * burst of alerts into a single delayed sound; the other replays a reminder while unacknowledged,
 * uncleared alerts remain. AddAlert and both timer callbacks share the sound timestamps and the
 * pending flag.
 */
using ElleVo.AppCore.Alerts.Models;
using ElleVo.Framework.Results;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Media;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;


namespace ElleVo.AlertList
{
    [Export(typeof(IAlertService))]
    internal class AlertService : IAlertService, IObservable<AlertUpdateItem>
    {
        private readonly IToastNotificationManager _toastNotificationManager;
        private static string AlertServiceConfigPath => System.IO.Path.Combine(Common.Config.LocalConfigProjectFolder, "AlertListConfig.json");

        /// <summary>
        /// Play a Sound
        /// </summary>
        /// <param name="szSound">File path</param>
        /// <param name="hMod">Pointer to play from memory (for resources instead of files) </param>
        /// <param name="flags">Flags to control playback</param>
        /// <returns></returns>
        [DllImport("winmm.DLL", SetLastError = true, CharSet = CharSet.Unicode, ThrowOnUnmappableChar = true)]
        private static extern bool PlaySound(string szSound, IntPtr hMod, PlaySoundFlags flags);


        private readonly ILogger<AlertService> logger;
        private readonly List<IObserver<AlertUpdateItem>> observers;
        private readonly ConcurrentDictionary<Guid, IAlertEvent> alerts;
        private readonly Timer soundTimer;
        private readonly Timer periodicTimer;
        private readonly int SoundDelayMS = 1500; // Delay in milliseconds before playing sound
        /// <summary>
        /// Measured from the first alert of a burst; once it is reached, ScheduleDelayedSound plays
        /// at once instead of pushing the 1500 ms delay back again.
        /// </summary>
        private readonly int MaxSoundDelayMS = 10000; // Maximum time to delay sound
        /// <summary>
        /// Set by every played sound and by every ResetSoundTimer; PeriodicSoundCheck stays silent
        /// until 30 seconds have passed since this time.
        /// </summary>
        private DateTime lastSoundPlayTime = DateTime.MinValue;
        /// <summary>
        /// Time the current burst's first unplayed alert was scheduled, or MinValue when no sound
        /// is pending.
        /// </summary>
        private DateTime firstPendingSoundTime = DateTime.MinValue;
        private bool hasPendingSound = false;
        private readonly int PeriodicTimerIntervalMS = 3000;

        [ImportingConstructor]
        public AlertService(ILoggerFactory loggerFactory, IToastNotificationManager toastNotificationManager)
        {
            _toastNotificationManager = toastNotificationManager;
            // These defaults (100 events, Alarm sound, toasts on, IsEnabled false) hold until
            // LoadConfig or UpdateConfig replaces them.
            Config = new AlertServiceConfig();

            logger = loggerFactory.CreateLogger<AlertService>();
            alerts = new ConcurrentDictionary<Guid, IAlertEvent>();
            observers = new List<IObserver<AlertUpdateItem>>();
            // Created with an Infinite due time, so it does nothing until ScheduleDelayedSound
            // arms it; it fires at most once per arming.
            soundTimer = new Timer(PlayPendingSound, null, Timeout.Infinite, Timeout.Infinite);
            // First fires 3000 ms after construction, then repeats every 3000 ms.
            periodicTimer = new Timer(PeriodicSoundCheck, null, PeriodicTimerIntervalMS, PeriodicTimerIntervalMS);
        }

        public AlertServiceConfig Config { get; private set; }

        public bool IsEnabled => Config.IsEnabled;

        public void AddAlert(IAlertEvent alertEvent)
        {
            logger.LogError("Event: {event}. Sender:{sender}, Type:{type}, Cleared:{cleared}", alertEvent.Event, alertEvent.Sender, alertEvent.Type, alertEvent.IsCleared);

            // Only a new Id is stored, trimmed and toasted; sound scheduling and PublishAdd still
            // run when an Id repeats.
            if (!alerts.ContainsKey(alertEvent.Id))
            {
                alerts.TryAdd(alertEvent.Id, alertEvent);

                // Check if we have more events then allowed
                RemoveAlertsIfTooMany();

                if (Config.EnableToastNotifications)
                    _toastNotificationManager.ShowToast(alertEvent);
            }


            // Handle sound in another thread
            if (CanPlaySound())
            {
                // Each qualifying alert restarts the delay, so a burst gives one sound; nothing is
                // scheduled when CanPlaySound is false.
                ScheduleDelayedSound(alertEvent);
            }


            // Publish to the external objects as well
            PublishAdd(alertEvent);
        }

        /// <summary>
        /// Evicts alerts one at a time, oldest UtcTime first, until the count is within
        /// MaxEventCount, and publishes each eviction as Removed. With the default of 100, the
        /// 101st alert drops the single oldest one. The loop stops if TryRemove fails.
        /// </summary>
        private void RemoveAlertsIfTooMany()
        {
            while (alerts.Values.Count() > Config.MaxEventCount)
            {
                var toRemove = alerts.Values.OrderBy(s => s.UtcTime).FirstOrDefault();
                if (toRemove != null)
                {
                    if (alerts.TryRemove(toRemove.Id, out IAlertEvent res))
                        PublishRemove(res);
                    else
                        break;
                }
            }
        }

        /// <summary>
        /// Exposes the live dictionary rather than a copy, so readers see later additions and
        /// evictions.
        /// </summary>
        public IReadOnlyDictionary<Guid, IAlertEvent> Alerts => alerts;

        public void UpdateConfig(AlertServiceConfig config)
        {
            // Stores a copy so later edits to the caller's object leave the running service
            // unchanged, then writes it to disk.
            Config = new(config);
            Config.Save(AlertServiceConfigPath);
        }


        /// <summary>
        /// Notifies observers in list order; an exception from one observer is swallowed and the
        /// rest in that pass are skipped.
        /// </summary>
        public void PublishAdd(IAlertEvent result)
        {
            try
            {
                foreach (var observer in observers)
                    observer.OnNext(new AlertUpdateItem(result, AlertEventAction.Added));
            }
            catch
            {
            }
        }
        public void PublishRemove(IAlertEvent result)
        {
            try
            {
                foreach (var observer in observers)
                    observer.OnNext(new AlertUpdateItem(result, AlertEventAction.Removed));
            }
            catch
            {
            }
        }

        /// <summary>
        /// The snapshot is taken first, so the caller can fill its view from existingAlerts and
        /// then apply updates.
        /// </summary>
        public IDisposable SubscribeWithExisting(IObserver<AlertUpdateItem> observer, out IAlertEvent[] existingAlerts)
        {
            existingAlerts= alerts.Values.ToArray();
            return Subscribe(observer);
        }
        public IDisposable Subscribe(IObserver<AlertUpdateItem> observer)
        {
            // An observer already in the list is not added twice, but a new unsubscribe handle is
            // still returned.
            lock (observers)
            {
                if (!observers.Contains(observer))
                    observers.Add(observer);

                return new Common.UnSubscriber<AlertUpdateItem>(observers, observer);
            }
        }

        /// <summary>
        /// Empties the store without publishing Removed and without changing the pending-sound
        /// state.
        /// </summary>
        public void Clear()
        {
            alerts.Clear();
        }
        public void Cleanup()
        {
            Clear();
        }

        /// <summary>
        /// Plays one reminder when sound is on, at least 30 seconds have passed since
        /// lastSoundPlayTime, and some alert is neither acknowledged nor cleared. It uses the error
        /// sound if any such alert is an Error. Example: an unacknowledged warning last heard at
        /// t=0 s sounds again on the first 3-second tick at or after t=30 s.
        /// </summary>
        private void PeriodicSoundCheck(object state)
        {
            try
            {
                if (Config.SoundOption == AlertSound.None)
                    return;

                // Only check if we haven't played sound recently
                if ((DateTime.UtcNow - lastSoundPlayTime).TotalSeconds < 30)
                    return;

                // Check if there are any active alerts that need attention
                if (alerts.Values.Any(s => !s.IsAcknowledged && !s.IsCleared))
                {
                    // Determine sound type based on active alerts
                    bool isError = alerts.Values.Any(s => !s.IsAcknowledged && !s.IsCleared && s.Type == AlertType.Error);
                    PlaySound(isError);
                    lastSoundPlayTime = DateTime.UtcNow;
                    logger.LogDebug("Played periodic reminder sound");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error in periodic sound check");
            }
        }

        /// <summary>
        /// Trace with one alert per second: t=0 records firstPendingSoundTime and arms the timer
        /// for 1500 ms, and t=1 to t=9 each push it back. At t=10 the 10000 ms limit is met, so the
        /// sound plays at once and the state is reset.
        /// </summary>
        private void ScheduleDelayedSound(IAlertEvent alertEvent)
        {
            var now = DateTime.UtcNow;

            // If we've been waiting too long, play immediately
            if (hasPendingSound && (now - firstPendingSoundTime).TotalMilliseconds >= MaxSoundDelayMS)
            {
                logger.LogInformation("Forcing sound play due to max delay reached");
                // Uses only this alert's severity, unlike the timer path, which checks all active
                // alerts.
                PlaySoundForAlert(alertEvent);
                ResetSoundTimer();
                return;
            }

            // Schedule or reschedule the sound
            if (!hasPendingSound)
            {
                firstPendingSoundTime = now;
                hasPendingSound = true;
            }

            soundTimer.Change(SoundDelayMS, Timeout.Infinite);
            logger.LogDebug("Scheduled delayed sound in {delay}ms", SoundDelayMS);
        }

        /// <summary>
        /// Runs when the delay expires. It re-checks that sound is possible and pending, then plays
        /// once for all alerts still neither acknowledged nor cleared, using the error sound if any
        /// is an Error. If all were acknowledged or cleared during the wait, nothing plays; finally
        /// always resets the pending state.
        /// </summary>
        private void PlayPendingSound(object state)
        {
            try
            {
                if (!CanPlaySound() || !hasPendingSound)
                {
                    ResetSoundTimer();
                    return;
                }

                // Check if we still have active alerts that need sound
                var activeAlerts = alerts.Values.Where(a => !a.IsAcknowledged && !a.IsCleared).ToList();

                if (activeAlerts.Any())
                {
                    // Play sound based on highest severity alert
                    bool isError = activeAlerts.Any(a => a.Type == AlertType.Error);
                    PlaySound(isError);

                    logger.LogInformation("Played delayed sound for {count} pending alerts (Error: {isError})",
                        activeAlerts.Count, isError);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error playing pending sound");
            }
            finally
            {
                ResetSoundTimer();
            }
        }

        /// <summary>
        /// Disarms the delay timer and clears the pending state. It stamps lastSoundPlayTime even
        /// when nothing played, which holds off the periodic reminder for another 30 seconds.
        /// </summary>
        private void ResetSoundTimer()
        {
            soundTimer.Change(Timeout.Infinite, Timeout.Infinite);
            hasPendingSound = false;
            firstPendingSoundTime = DateTime.MinValue;
            lastSoundPlayTime = DateTime.UtcNow;
        }

        private void PlaySoundForAlert(IAlertEvent alertEvent)
        {
            try
            {
                bool isError = alertEvent.Type == AlertType.Error;
                PlaySound(isError);
                lastSoundPlayTime = DateTime.UtcNow;
                logger.LogInformation("Played immediate sound for alert: {event} (Error: {isError})",
                    alertEvent.Event, isError);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error playing immediate sound");
            }
        }

        /// <summary>
        /// Alarm picks the error or info WAV by isError; any other option except None plays that
        /// system sound and ignores isError.
        /// </summary>
        private void PlaySound(bool isError)
        {
            try
            {
                switch (Config.SoundOption)
                {
                    case AlertSound.None:
                        return;
                    case AlertSound.Alarm:
                        PlayCustomSound(isError);
                        break;
                    default:
                        PlaySystemSound(Config.SoundOption);
                        break;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Failed to Play Alarm Sound: " + ex.Message);
            }
        }

        private string GetCustomFileName(bool isError)
        {
            if (isError)
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sounds/IndustrialAlarm-SoundBible.com-1012301296.wav");
            else
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sounds/Store_Door_Chime-Mike_Koenig-570742973.wav");
        }

        /// <summary>
        /// Plays the WAV through winmm without blocking. A missing file, a false return from
        /// PlaySound, or an exception each fall back to Hand for errors and Exclamation otherwise.
        /// </summary>
        private void PlayCustomSound(bool isError)
        {
            try
            {
                string soundFile = GetCustomFileName(isError);

                if (!File.Exists(soundFile))
                {
                    logger.LogWarning("Sound file not found: {fileName}", soundFile);
                    PlaySystemSound(isError ? AlertSound.Hand : AlertSound.Exclamation);
                    return;
                }

                // Use async playback to avoid blocking
                var flags = PlaySoundFlags.SND_ASYNC | PlaySoundFlags.SND_NODEFAULT | PlaySoundFlags.System;
                if (isError)
                    flags |= PlaySoundFlags.Sentry;

                //stop any currently playing sounds first
                PlaySound(null, IntPtr.Zero, PlaySoundFlags.SND_ASYNC);
                if (!PlaySound(soundFile, IntPtr.Zero, flags))
                {
                    int error = Marshal.GetLastWin32Error();
                    logger.LogWarning("Failed to play sound file: {fileName}. Win32 Error: {error}", soundFile, error);
                    PlaySystemSound(isError ? AlertSound.Hand : AlertSound.Exclamation);
                }
                else
                {
                    // IsPlaying reads true for a fixed three seconds after a successful start,
                    // whatever the file's length.
                    IsPlayingCustom = true;
                    Task.Delay(TimeSpan.FromSeconds(3)).ContinueWith(_ => IsPlayingCustom = false);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception in PlayCustomSound");
                try
                {
                    PlaySystemSound(isError ? AlertSound.Hand : AlertSound.Exclamation);
                }
                catch (Exception ex2)
                {
                    logger.LogError(ex2, "Fallback system sound also failed");
                }
            }
        }

        public bool IsPlaying => IsPlayingCustom;
        /// <summary>
        /// Alarm needs both WAV files present because either severity may be asked for; every
        /// system-sound option counts as playable.
        /// </summary>
        public bool CanPlaySound()
        {
            if (Config.SoundOption == AlertSound.None)
                return false;

            if (Config.SoundOption == AlertSound.Alarm)
            {
                string soundFileError = GetCustomFileName(true);
                string soundFileInfo = GetCustomFileName(false);

                return File.Exists(soundFileError) && File.Exists(soundFileInfo);
            }

            return true;
        }
        private bool IsPlayingCustom { get; set; }

        /// <summary>
        /// Any value without its own case, including None or Alarm, plays Beep.
        /// </summary>
        private void PlaySystemSound(AlertSound sound)
        {
            try
            {
                switch (sound)
                {
                    case AlertSound.Asterisk:
                        SystemSounds.Asterisk.Play();
                        break;
                    case AlertSound.Beep:
                        SystemSounds.Beep.Play();
                        break;
                    case AlertSound.Exclamation:
                        SystemSounds.Exclamation.Play();
                        break;
                    case AlertSound.Hand:
                        SystemSounds.Hand.Play();
                        break;
                    case AlertSound.Question:
                        SystemSounds.Question.Play();
                        break;
                    default:
                        SystemSounds.Beep.Play();
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to play system sound: {sound}", sound);
            }
        }

        /// <summary>
        /// A missing file gives null and the defaults stay; otherwise the settings pass through
        /// UpdateConfig, which also rewrites the file.
        /// </summary>
        internal void LoadConfig()
        {
            var cfg = AlertServiceConfig.CreateFromFile(AlertServiceConfigPath);
            if (cfg != null)
                UpdateConfig(cfg);
        }
    }
}
