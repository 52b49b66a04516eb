/*
 * Wraps a tally's graphics settings for editing. Edits are held in a symbol config view model
 * built over the graphics' SymbolConfig. Saving writes through only when there are changes, and
 * then calls NotifyChanged on the graphics so listeners can react.
 */
using System;
using ElleVo.Common.ViewModel;
using ElleVo.Maps.ViewModels;
using ElleVo.Pipelines.Models;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipeTallyGraphicsViewModel : BindableObject
    {
        private PipeTallyGraphics pipeTallyGraphics;

        public PipeTallyGraphicsViewModel(PipeTallyGraphics pipeTallyGraphics)
        {
            // Null is rejected here because the setter reads SymbolConfig from the value it is
            // given.
            if (pipeTallyGraphics == null) throw new ArgumentNullException();

            PipeTallyGraphics = pipeTallyGraphics;
        }

        public PipeTallyGraphics PipeTallyGraphics
        {
            get
            {
                return pipeTallyGraphics;
            }
            protected set
            {
                // A new symbol view model is built only when a different graphics instance is
                // assigned. Assigning the same one keeps any pending edits.
                if (pipeTallyGraphics != value)
                {
                    pipeTallyGraphics = value;
                    SymbolViewModel = new SymbolTextEntityConfigViewModel(pipeTallyGraphics.SymbolConfig);
                }
            }
        }

        public SymbolTextEntityConfigViewModel SymbolViewModel { get; private set; }

        public bool HasChanges()
        {
            return SymbolViewModel.HasChanges();
        }

        public void SaveChanges()
        {
            if (HasChanges())
            {
                SymbolViewModel.SaveChanges();

                // Listeners are notified only after a save that actually changed something.
                pipeTallyGraphics.NotifyChanged();
            }
        }

        public void RevertChanges()
        {
            SymbolViewModel.RevertChanges();
        }
    }
}
