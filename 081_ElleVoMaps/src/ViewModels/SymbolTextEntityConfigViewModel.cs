/*
 * Edits a SymbolTextEntityConfig as one unit. The setter builds nested symbol and text view models
 * from the config's Symbol and Text parts. AssignFrom, HasChanges, SaveChanges and RevertChanges
 * each forward to both nested models as well as to the base, so the three parts move together.
 */
using System;

namespace ElleVo.Maps.ViewModels
{
    public class SymbolTextEntityConfigViewModel : EntityConfigViewModel
    {
        public SymbolTextEntityConfigViewModel(SymbolTextEntityConfig symbolTextEntityConfig)
            : base(symbolTextEntityConfig)
        {
            // This runs after the base constructor has already received the argument; it stops the
            // setter below from dereferencing null.
            if (symbolTextEntityConfig == null)
                throw new ArgumentNullException();

            SymbolTextEntityConfig = symbolTextEntityConfig;
        }

        private SymbolTextEntityConfig symbolTextEntityConfig;
        public SymbolTextEntityConfig SymbolTextEntityConfig
        {
            get { return symbolTextEntityConfig; }
            // A different config replaces both nested view models, so references to the old nested
            // models held elsewhere no longer track this entity. Assigning the same instance is a
            // no-op.
            protected set
            {
                if (symbolTextEntityConfig != value)
                {
                    symbolTextEntityConfig = value;
                    SymbolConfigViewModel = new SymbolConfigViewModel(symbolTextEntityConfig.Symbol);
                    TextConfigViewModel = new TextConfigViewModel(symbolTextEntityConfig.Text);
                    // Reverts the nested models and the base part, so every value shown matches
                    // the newly assigned config.
                    RevertChanges();
                }
            }
        }

        public SymbolConfigViewModel SymbolConfigViewModel { get; private set; }
        public TextConfigViewModel TextConfigViewModel { get; private set; }

        public override void AssignFrom(EntityConfigViewModel source)
        {
            base.AssignFrom(source);
            // Symbol and text settings are copied only from a source of the same type; any other
            // source updates just the base part.
            if (source is SymbolTextEntityConfigViewModel)
            {
                SymbolConfigViewModel.AssignFrom((source as SymbolTextEntityConfigViewModel).SymbolConfigViewModel);
                TextConfigViewModel.AssignFrom((source as SymbolTextEntityConfigViewModel).TextConfigViewModel);
            }
        }

        public override bool HasChanges()
        {
            // Evaluation stops at the first part found changed; none of the checks write anything.
            return base.HasChanges() || SymbolConfigViewModel.HasChanges() || TextConfigViewModel.HasChanges();
        }

        public override void SaveChanges()
        {
            // Nothing is written when no part has changed. When something has, the symbol is saved
            // first, then the text, then the base part.
            if (HasChanges())
            {
                SymbolConfigViewModel.SaveChanges();
                TextConfigViewModel.SaveChanges();
                base.SaveChanges();
            }
        }

        public override void RevertChanges()
        {
            SymbolConfigViewModel.RevertChanges();
            TextConfigViewModel.RevertChanges();
            base.RevertChanges();
        }
    }
}
