using System.Collections.Generic;
using ElleVo.Common.Units;
using ElleVo.Pipelines.Models;
using Caliburn.Micro;

namespace ElleVo.Pipelines.ViewModels
{
    /// <summary>
    /// Dialog that asks for an external distance before an alignment is created. The distance
    /// defaults to 1 m.
    /// </summary>
    internal class CreateAlignmentViewModel : Screen
    {
        public CreateAlignmentViewModel()
        {
            DisplayName = "Create Alignment";

            ExternalDistance = Length.FromMetres(1);
        }

        public Length ExternalDistance { get; set; }

        /// <summary>
        /// The pipeline the alignment is made from.
        /// </summary>
        public Pipeline SelectedPipeline { get; set; }

        /// <summary>
        /// The pipelines there are to choose from.
        /// </summary>
        public IEnumerable<Pipeline> Pipelines { get; set; }

        public void Ok()
        {
            // true means the caller should go ahead with the entered distance; false means cancel.
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }
    }
}
