/*
 * Edits the line and symbol display settings of several pipelines together. Both editors are
 * seeded from the first pipeline's PipelineGraphics. SaveChanges commits both editors, then copies
 * their configs into every pipeline's graphics, marks each pipeline updated and raises change
 * notifications on the pipeline and its graphics. HasChanges always reports true, and
 * RevertChanges does nothing.
 */
using ElleVo.Pipelines.Models;
using ElleVo.Maps.ViewModels;
using ElleVo.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Pipelines.ViewModels
{
    public class MultiPipelineViewModel : BindableObject, IPipelineViewModel
    {
        public MultiPipelineViewModel(IEnumerable<Pipeline> pipelines)
        {
            // A null sequence throws. An empty sequence is accepted and leaves both editors null.
            if (pipelines == null)
                throw new ArgumentNullException();

            Pipelines = pipelines;

            var pipeline = pipelines.FirstOrDefault();

            // If the first pipeline has no PipelineGraphics, the editors stay null and SaveChanges
            // does nothing.
            if (pipeline?.Graphics is PipelineGraphics graphics)
            {
                LineViewModel = new PolylineEntityConfigViewModel(graphics.LineConfig);
                SymbolViewModel = new SymbolTextEntityConfigViewModel(graphics.SymbolConfig);
            }
        }

        public IEnumerable<Pipeline> Pipelines { get; private set; }

        /// <summary>
        /// Returns the first pipeline, or null when the sequence is empty.
        /// </summary>
        public Pipeline Pipeline => Pipelines.FirstOrDefault();

        public PolylineEntityConfigViewModel LineViewModel { get; private set; }

        public SymbolTextEntityConfigViewModel SymbolViewModel { get; private set; }

        public void SaveChanges()
        {
            if (LineViewModel == null || SymbolViewModel == null)
                return;

            // The editors are saved first so that their configs hold the edits before they are
            // copied.
            LineViewModel.SaveChanges();
            SymbolViewModel.SaveChanges();

            foreach (var pipeline in Pipelines)
            {
                // Every pipeline's config, including the first one's, receives the edited values
                // through AssignFrom.
                pipeline.Graphics.LineConfig.AssignFrom(LineViewModel.PolylineEntityConfig);
                pipeline.Graphics.SymbolConfig.AssignFrom(SymbolViewModel.SymbolTextEntityConfig);

                pipeline.IsUpdated = true;
                pipeline.NotifyChanged();
                pipeline.Graphics.NotifyChanged();
            }
        }

        public bool HasChanges()
        {
            return true;
        }

        public void RevertChanges()
        {
        }
    }
}
