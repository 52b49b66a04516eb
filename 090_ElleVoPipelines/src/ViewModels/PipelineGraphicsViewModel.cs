/*
 * Wraps a pipeline's 2D graphics with two editors, one for the line config and one for the symbol
 * and text config. HasChanges, SaveChanges and RevertChanges each delegate to both editors. The
 * graphics object is notified only after a save that found changes.
 */
using ElleVo.Pipelines.Models;
using ElleVo.Maps.ViewModels;
using ElleVo.Common.ViewModel;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipelineGraphicsViewModel: BindableObject
    {
        private PipelineGraphics pipelineGraphics;

        public PipelineGraphicsViewModel(PipelineGraphics pipelineGraphics)
        {
            // Null is rejected because the setter reads the graphics' configs.
            if (pipelineGraphics == null)
                throw new System.ArgumentNullException();

            PipelineGraphics = pipelineGraphics;
        }

        public PipelineGraphics PipelineGraphics
        {
            get => pipelineGraphics;

            protected set
            {
                // The editors are rebuilt only for a different graphics object. Rebuilding
                // discards any unsaved edits.
                if (pipelineGraphics != value)
                {
                    pipelineGraphics = value;

                    LineViewModel = new PolylineEntityConfigViewModel(pipelineGraphics.LineConfig);
                    SymbolViewModel = new SymbolTextEntityConfigViewModel(pipelineGraphics.SymbolConfig);
                }
            }
        }

        public PolylineEntityConfigViewModel LineViewModel { get; private set; }

        public SymbolTextEntityConfigViewModel SymbolViewModel { get; private set; }

        public bool HasChanges()
        {
            return LineViewModel.HasChanges() || SymbolViewModel.HasChanges();
        }

        public void SaveChanges()
        {
            // Both editors are saved when either one has changes.
            if (HasChanges())
            {
                LineViewModel.SaveChanges();
                SymbolViewModel.SaveChanges();

                pipelineGraphics.NotifyChanged();
            }
        }
        
        public void RevertChanges()
        {
            LineViewModel.RevertChanges();
            SymbolViewModel.RevertChanges();
        }
    }
}
