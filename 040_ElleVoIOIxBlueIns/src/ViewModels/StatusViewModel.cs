/*
 * Base class for status panels that show a name, a text message and a three-state error flag.
 * Subclasses set both values through Update from a pair of status sentences.
 */
using ElleVo.Common.ViewModel;
using ElleVo.IO.IxBlueIns.DataSentences;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    public abstract class StatusViewModel : BindableObject
    {
        /// <summary>
        /// The three states are: false for no issue, null for a condition that is not a hard error,
        /// and true for an error.
        /// </summary>
        private bool? hasAnyError;

        private string statusMessage; 
    
        public abstract string Name { get; }

        public bool? HasAnyError
        {
            get
            {
                return this.hasAnyError;
            }

            set
            {
                this.hasAnyError = value;
                this.NotifyOfPropertyChange("HasAnyError");
            }
        }

        public string StatusMessage
        {
            get
            {
                return this.statusMessage;
            }

            set
            {
                this.statusMessage = value;
                this.NotifyOfPropertyChange("StatusMessage");
            }
        }

        /// <summary>
        /// Implementations must handle either argument being null.
        /// </summary>
        public abstract void Update(AlgorithmStatusDataSentence algo, SensorStatusDataSentence sensor);
    }
}
