/*
 * Log pane view model. It collects traced messages, writes them to a daily log file and shows the
 * newest ones first in the UI. Callers on any thread only enqueue items. A loop running once a
 * second drains the queue, writes each item to the file, then hands the batch to the UI thread.
 * The displayed list starts with the last lines of today's file and is capped at MaxSize.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Collections;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.TraceListener.Models;

namespace ElleVo.TraceListener.ViewModels
{
    internal class TraceListenerViewModel : Tool, IDisposable
    {
        const int MaxSize = 250;
        readonly Listener listener;
        readonly TraceLogFile traceLogFile;
        readonly ConcurrentQueue<LogItem> itemsToProcess;
        readonly AsyncProcessingLoop periodicAsync;
        bool _isPaused;
        RelayCommand clearAllCommand;

        public TraceListenerViewModel(string logFileDirectory)
        {
            DisplayName = "Log Items";

            itemsToProcess = new FixedSizedConcurrentQueue<LogItem>(100);
            traceLogFile = new TraceLogFile(logFileDirectory);
            // Loading from the file happens before the listener is registered, so old entries are
            // in place before new ones arrive.
            LogItems = CreateFromFile(traceLogFile);

            listener = new Listener(this);

            periodicAsync = new AsyncProcessingLoop { Interval = TimeSpan.FromSeconds(1) };
            periodicAsync.Start(ProcessLogItems);
        }

        /// <summary>
        /// Hiding or closing the pane clears the pause so updates resume next time.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            IsPaused = false;
            base.OnDeactivate(close);
        }

        static ObservableLinkedList<LogItem> CreateFromFile(TraceLogFile traceLogFile)
        {
            try
            {
                var items = traceLogFile.GetLastLogItems(MaxSize);
                if (items != null)
                    return new ObservableLinkedList<LogItem>(items.FastReverse());
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            return new ObservableLinkedList<LogItem>();
        }

        public bool IsPaused
        {
            get => _isPaused;
            set
            {
                if (value == _isPaused)
                    return;

                _isPaused = value;
                NotifyOfPropertyChange(nameof(IsPaused));
            }
        }

        public ObservableLinkedList<LogItem> LogItems { get; }

        public override PaneLocation PreferredLocation => PaneLocation.Bottom;

        /// <summary>
        /// The timestamp is taken at the trace call, not when the loop processes it. Any exception
        /// is swallowed so tracing never throws back into the caller.
        /// </summary>
        public void AddLogItem(string message, string category = "")
        {
            try
            {
                var item = new LogItem(DateTime.UtcNow, category, message);
                itemsToProcess.Enqueue(item);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Each item is written to the file before the UI update, so file logging continues while
        /// the pane is paused.
        /// </summary>
        Task ProcessLogItems()
        {
            try
            {
                var processed = new List<LogItem>();

                while (itemsToProcess.TryDequeue(out var item))
                {
                    traceLogFile.Log(item);
                    processed.Add(item);
                }

                UpdateUi(processed);
            }
            catch
            {
                /* Suppress all exceptions since this is a background thread */
            }

            return Task.CompletedTask;
        }

        void UpdateUi(IReadOnlyList<LogItem> items)
        {
            if (!items.Any())
                return;

            // While paused, the batch is dropped from the display and not kept for later; it is
            // only in the file.
            if (IsPaused)
                return;

            var application = Application.Current;
            if (application == null)
                return;

            application.Dispatcher.InvokeWithoutBlocking(() =>
            {
                try
                {
                    foreach (var item in items)
                    {
                        LogItems.AddFirst(item);

                        // Trims the oldest entries after each insert. Example: at 250 items,
                        // adding a batch of 3 adds and pops once per item, so the count stays 250.
                        while (LogItems.Count > MaxSize)
                            LogItems.PopLast();
                    }
                }
                catch
                {
                }
            });
        }

        void CloseFiles()
        {
            traceLogFile.Close();
        }

        public ICommand ClearAllCommand => clearAllCommand ?? (clearAllCommand = new RelayCommand(param => ClearAll()));

        void ClearAll()
        {
            LogItems.Clear();
        }

        /// <summary>
        /// The loop is stopped first so no batch writes after the file closes. The listener is
        /// removed next so no new trace calls arrive.
        /// </summary>
        public void Dispose()
        {
            periodicAsync.Stop();
            listener?.Dispose();
            CloseFiles();
        }
    }
}
