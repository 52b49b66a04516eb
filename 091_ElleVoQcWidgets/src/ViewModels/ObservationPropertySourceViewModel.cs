/*
 * Generic base for view models built on an ObservationPropertySource, keeping that typed source in
 * ObservationPropertySourceTtu for subclasses. Its configuration, observation and update overrides
 * do nothing, so a subclass overrides only the ones it needs.
 */
using ElleVo.Common.Events;
using ElleVo.NavViewCore.Observations;
using ElleVo.QcWidgets.Models;

namespace ElleVo.QcWidgets.ViewModels
{
    internal class ObservationPropertySourceViewModel<T,TU> : QcObservationSourceViewModel<T> where T :Observation
    {
        protected ObservationPropertySourceViewModel(Models.ObservationPropertySource<T, TU> observationSource) : base(observationSource)
        {
            ObservationPropertySourceTtu = observationSource;
        }

        public Models.ObservationPropertySource<T, TU> ObservationPropertySourceTtu { get; private set; }

        protected override void OnConfigChanged(object sender, System.EventArgs e)
        {
        }

        protected override void OnNewObservation(object sender, EventArgs<T> e)
        {
        }

        public override void Update()
        {
        }
    }
}
