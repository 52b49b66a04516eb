/*
 * Runs a callback when a target file is present or later reported as changed. The constructor
 * checks right away: if the file exists, the callback fires immediately and no subscription is
 * made. Otherwise the instance subscribes itself to the file sync service as an observer, and
 * OnNext fires the callback for notifications naming the same path.
 */
using System;

namespace ElleVo.Framework.Framework
{
    public class FileSubscriber : IDisposable, IObserver<string>
    {
        private readonly string targetFileName;
        private IDisposable? fileSubscription;
        private readonly Action? onFileChanged;
        private readonly IFileSyncService fileSyncService;


        public FileSubscriber(string targetFileName,
            IFileSyncService fileSyncService, Action? onFileChanged)
        {
            this.targetFileName = targetFileName;
            this.onFileChanged = onFileChanged;
            this.fileSyncService = fileSyncService;
            FindFile();
        }

        /// <summary>
        /// Returns true when the file already exists and the callback has run, and false when it
        /// instead waited by subscribing.
        /// </summary>
        public bool FindFile()
        {
            if (System.IO.File.Exists(targetFileName))
            {
                onFileChanged?.Invoke();
                return true;
            }
            // Subscribe to FSW, in case the file is added or updated in the future
            fileSubscription = fileSyncService.Subscribe(targetFileName, this);
            return false;
        }

        private void CleanupSubscription()
        {
            fileSubscription?.Dispose();
            fileSubscription = null;
        }

        public void OnNext(string? updatedFileName)
        {
            if (updatedFileName == null)
                return;

            // This is an exact, case-sensitive string comparison, so the notified path must match
            // targetFileName character for character.
            if (updatedFileName == targetFileName)
                onFileChanged?.Invoke();
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }

        /// <summary>
        /// Ends the file sync subscription, if one was made.
        /// </summary>
        public void Dispose()
        {
            fileSubscription?.Dispose();
        }
    }
}
