/*
 * Adds a nested SymbolConfigViewModel, built over the config's Symbol part, to the entity config
 * view model. AssignFrom, HasChanges, SaveChanges and RevertChanges each fold that nested model
 * in, so the entity settings and its symbol are copied, checked, saved and reverted together.
 */
using System;
using System.Windows.Controls;

namespace ElleVo.Maps.ViewModels
{
    public class SymbolEntityConfigViewModel : EntityConfigViewModel
    {
        public SymbolEntityConfigViewModel(SymbolEntityConfig symbolEntityConfig)
            : base(symbolEntityConfig)
        {
            // This runs only after the base constructor has already received the argument; it
            // guards the Symbol access below.
            if (symbolEntityConfig == null)            
                throw new ArgumentNullException();

            SymbolConfigViewModel = new SymbolConfigViewModel(symbolEntityConfig.Symbol);
        }

        public SymbolConfigViewModel SymbolConfigViewModel { get; private set; }

        public override void AssignFrom(EntityConfigViewModel source)
        {
            base.AssignFrom(source);
            // Symbol settings are copied only from a source of this same type; any other source
            // updates just the base part.
            if (source is SymbolEntityConfigViewModel)
            {
                SymbolConfigViewModel.AssignFrom((source as SymbolEntityConfigViewModel).SymbolConfigViewModel);
            }
        }

        public override bool HasChanges()
        {
            return base.HasChanges() || SymbolConfigViewModel.HasChanges();
        }

        public override void SaveChanges()
        {
            // Nothing is written unless the base part or the symbol has changes. When something
            // has changed, the nested symbol is saved first, then the base part.
            if (HasChanges())
            {
                SymbolConfigViewModel.SaveChanges();
                base.SaveChanges();
            }
        }

        public override void RevertChanges()
        {
            SymbolConfigViewModel.RevertChanges();
            base.RevertChanges();
        }
    }
}
