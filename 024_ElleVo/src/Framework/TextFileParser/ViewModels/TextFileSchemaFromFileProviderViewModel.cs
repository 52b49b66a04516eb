/*
 * A dialog screen that edits the provider's schema through a TextFileSchemaViewModel and passes
 * import, export and save to the provider. On initialize it wraps the current schema and
 * subscribes to SchemaChanged, building a fresh editor each time the provider swaps schemas. The
 * subscription is removed when the screen closes.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.Framework.TextFileParser.ViewModels
{
    internal sealed class TextFileSchemaFromFileProviderViewModel : SaveableScreen
    {
        private readonly TextFileSchemaFromFileProvider provider;
        private TextFileSchemaViewModel schema;

        public TextFileSchemaFromFileProviderViewModel(TextFileSchemaFromFileProvider provider, DialogButtons buttons = DialogButtons.OKCancel) :
            base(buttons)
        {
            DisplayName = "Input File Format";
            this.provider = provider;
        }

        public string Path => provider.Path;

        public TextFileSchemaViewModel Schema
        {
            get => schema;
            set
            {
                if (Equals(schema, value)) return;
                schema = value;
                NotifyOfPropertyChange(nameof(Schema));
                // Path is re-notified along with Schema because Import changes the provider's path
                // just before it raises SchemaChanged.
                NotifyOfPropertyChange(nameof(Path));
            }
        }

        protected override void OnInitialize()
        {
            Schema = new TextFileSchemaViewModel(provider.Schema);
            provider.SchemaChanged += OnSchemaChanged;

            base.OnInitialize();
        }

        private void OnSchemaChanged(object sender, EventArgs e)
        {
            Schema = new TextFileSchemaViewModel(provider.Schema);
        }

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                // Unsubscribing on close stops the provider's event from keeping this screen
                // referenced and rebuilding editors for it after it closes.
                provider.SchemaChanged -= OnSchemaChanged;
            }

            base.OnDeactivate(close);
        }

        public IEnumerable<Caliburn.Micro.IResult> Import() => provider.Import();

        public IEnumerable<Caliburn.Micro.IResult> Export() => provider.Export();

        /// <summary>
        /// This always reports changes, so any save request for this screen reaches provider.Save
        /// and rewrites the file.
        /// </summary>
        public override bool HasChanges() => true;

        public override void SaveChanges() => provider.Save();

        public override void RevertChanges()
        {
        }
    }
}
