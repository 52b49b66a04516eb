/*
 * Displays a DictionaryObservation's string-to-string map under the display name "Generic" and the
 * category "Dictionary".
 */
using System.ComponentModel;
using System.Collections.Generic;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Generic")]
    public class DictionaryObservationViewModel : ObservationViewModel
    {
        public DictionaryObservationViewModel(DictionaryObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Typed view of the base observation; it returns null if the held object is not a
        /// DictionaryObservation, and Dictionary would then throw.
        /// </summary>
        private DictionaryObservation DictionaryObservation =>
            observation as DictionaryObservation;

        [Category("Dictionary")]
        public Dictionary<string, string> Dictionary => DictionaryObservation.Dictionary;

        /// <summary>
        /// Replaces the held observation only with another DictionaryObservation; null is ignored.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is DictionaryObservation dict)
            {
                this.Observation = dict;
            }
        }
    }
}
