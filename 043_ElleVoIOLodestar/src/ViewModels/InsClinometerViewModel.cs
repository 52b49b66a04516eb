using System.Threading;
using Caliburn.Micro;

namespace ElleVo.IO.Lodestar.ViewModels
{
    /// <summary>
    /// Pitch and roll of the INS, drawn as a clinometer. UpdateState may be called from any
    /// thread; Update shows the newest state when the screen's timer ticks.
    /// </summary>
    internal sealed class InsClinometerViewModel : Screen
    {
        private InsState stateRef;

        /// <summary>
        /// Pitch in decimal degrees.
        /// </summary>
        public double Pitch { get; private set; }

        /// <summary>
        /// Roll in decimal degrees.
        /// </summary>
        public double Roll { get; private set; }

        public void UpdateState(InsState newState)
        {
            Interlocked.Exchange(ref stateRef, newState);
        }

        public void Update()
        {
            var state = Interlocked.Exchange(ref stateRef, null);
            if (state == null) return;

            Pitch = state.Pitch.DecimalDegrees;
            Roll = state.Roll.DecimalDegrees;
            NotifyOfPropertyChange(nameof(Pitch));
            NotifyOfPropertyChange(nameof(Roll));
        }
    }
}
