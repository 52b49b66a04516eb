/*
 * The calculation's NewCalculationResult handler keeps only the newest result for each beacon Code
 * in a concurrent dictionary and raises a flag. UpdateData runs on the real-time UI tick; it
 * rebuilds Results only when that flag is set, so the bound list is touched at most once per tick
 * however many results arrive. The constructor subscribes to the event and OnDispose unsubscribes.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Calculations.Usbl.Models;
using ElleVo.Common.Events;
using ElleVo.Common.ViewModel;

namespace ElleVo.Calculations.Usbl.ViewModels
{
    /// <summary>
    /// Shows the latest fix of each beacon that the USBL calculation has positioned, ordered by
    /// beacon code and refreshed on the UI timer.
    /// </summary>
    internal class UsblCalculationStatusViewModel : RealTimeUIViewModelBase
    {
        private readonly UsblCalculation calculation;
        /// <summary>
        /// Keyed by beacon Code. Being concurrent lets the event handler write while UpdateData
        /// enumerates Values without a lock.
        /// </summary>
        private readonly ConcurrentDictionary<string, UsblCalculationResult> latestResults = new ConcurrentDictionary<string, UsblCalculationResult>();
        private bool hasNewResults;

        public UsblCalculationStatusViewModel(UsblCalculation calculation)
        {
            this.calculation = calculation ?? throw new ArgumentNullException(nameof(calculation));
            DisplayName = calculation.Name;
            calculation.NewCalculationResult += OnNewCalculationResult;
        }

        public string Name => calculation.Name;

        public BindableCollection<UsblCalculationResult> Results { get; } = new BindableCollection<UsblCalculationResult>();

        private void OnNewCalculationResult(object sender, EventArgs<UsblCalculationResult> e)
        {
            // A newer result with the same Code overwrites the earlier one, so each beacon shows
            // up in the list only once.
            latestResults[e.Value.Code] = e.Value;
            hasNewResults = true;
        }

        protected override void UpdateData()
        {
            if (!hasNewResults) return;
            // The flag is cleared before the snapshot is taken. A result that arrives during the
            // rebuild sets it again and is picked up on the next tick instead of being lost.
            hasNewResults = false;
            Results.Clear();
            // The list is rebuilt in full and sorted by Code, so each beacon keeps a stable
            // position from one tick to the next.
            Results.AddRange(latestResults.Values.OrderBy(i => i.Code));
        }

        protected override void OnDispose()
        {
            // Unsubscribing stops the calculation's event from keeping this view model reachable
            // after disposal.
            calculation.NewCalculationResult -= OnNewCalculationResult;
            base.OnDispose();
        }
    }
}
