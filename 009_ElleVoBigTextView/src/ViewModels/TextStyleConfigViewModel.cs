namespace ElleVo.BigTextView.ViewModels
{
    using ElleVo.Common.Commands;
    using ElleVo.Common.Helpers;
    using ElleVo.Framework;
    using System.Windows.Input;
    using System.Xml.Linq;

    /// <seealso cref="ElleVo.Framework.SaveableScreen" />
    internal class TextStyleConfigViewModel : SaveableScreen
    {
        private TextDisplayViewModel textDisplayViewModel;
        private RelayCommand importCommand;
        private RelayCommand exportCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextStyleConfigViewModel"/> class.
        /// </summary>
        /// <param name="textDisplayViewModel">The text display view model.</param>
        public TextStyleConfigViewModel(TextDisplayViewModel textDisplayViewModel)
            : base(DialogButtons.ApplyClose)
        {
            DisplayName = "Configure Style";
            this.textDisplayViewModel = textDisplayViewModel;
            // The three text sections and the background editor each wrap a config object owned by
            // the display view model and are built with no buttons of their own, so this dialog's
            // Apply and Close drive all four through the overrides below.
            this.HeaderConfigVM = new TextConfigViewModel(textDisplayViewModel.HeaderConfig, DialogButtons.None);
            // Only the label section exposes the hide option, since only labels are expected to be
            // hidden from the display.
            this.LabelConfigVM = new TextConfigViewModel(textDisplayViewModel.LabelConfig, DialogButtons.None) { HideOptionVisibility = System.Windows.Visibility.Visible };
            this.ValueConfigVM = new ValueTextConfigViewModel(textDisplayViewModel.ValueConfig, DialogButtons.None);
            this.BackgroundConfigVM = new ConfigureBackgroundViewModel(textDisplayViewModel, DialogButtons.None);
        }

        /// <summary>
        /// Gets the header configuration vm.
        /// </summary>
        /// <value>The header configuration vm.</value>
        public TextConfigViewModel HeaderConfigVM { get; }

        /// <summary>
        /// Gets the label configuration vm.
        /// </summary>
        /// <value>The label configuration vm.</value>
        public TextConfigViewModel LabelConfigVM { get; }

        /// <summary>
        /// Gets the value configuration vm.
        /// </summary>
        /// <value>The value configuration vm.</value>
        public ValueTextConfigViewModel ValueConfigVM { get; }

        /// <summary>
        /// Gets the configure background vm.
        /// </summary>
        /// <value>The configure background vm.</value>
        public ConfigureBackgroundViewModel BackgroundConfigVM { get; }

        /// <summary>
        /// Gets the import command.
        /// </summary>
        /// <value>The import command.</value>
        public ICommand ImportCommand
        {
            get
            {
                if (this.importCommand == null)
                {
                    // Created lazily on first read, so the view binds to one command instance for
                    // the life of this view model.
                    this.importCommand = new RelayCommand(param => this.Import(), param => this.CanImport());
                }

                return this.importCommand;
            }
        }

        /// <summary>
        /// Imports this instance.
        /// </summary>
        private void Import()
        {
            string path = FileHelpers.GetOpenFileName("XML Files (*.xml)|*.xml", "Open File", "");
            if (!string.IsNullOrWhiteSpace(path))
            {
                // The loaded style is written straight into the display view model and then
                // persisted with SaveConfig. This skips the four section editors, which still hold
                // the values they had before the import.
                XDocumentHelper.LoadDocument(path, "StyleConfig", this.textDisplayViewModel.StyleFromXElement);
                this.textDisplayViewModel.SaveConfig(null);
            }

            // Runs even when the file dialog is cancelled. Reverting reloads each section editor
            // from the configs it wraps, so after an import they show the imported style. Any
            // unapplied edits in the dialog are dropped in either case.
            this.RevertChanges();
        }

        /// <summary>
        /// Determines whether this instance can import.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can import; otherwise, <c>false</c>.
        /// </returns>
        public bool CanImport()
        {
            return true;
        }

        /// <summary>
        /// Gets the export command.
        /// </summary>
        /// <value>The export command.</value>
        public ICommand ExportCommand
        {
            get
            {
                if (this.exportCommand == null)
                {
                    this.exportCommand = new RelayCommand(param => this.Export(), param => this.CanExport());
                }

                return this.exportCommand;
            }
        }

        /// <summary>
        /// Exports this instance.
        /// </summary>
        private void Export()
        {
            // A null or blank path means the save dialog was cancelled, and nothing is written.
            string path = FileHelpers.GetSaveFileName("XML Files (*.xml)|*.xml", null, "Save File");
            if (!string.IsNullOrWhiteSpace(path))
            {
                // Exports the style as currently held by the display view model, so edits not yet
                // applied in this dialog are left out. The root name matches the one Import asks
                // for, so an exported file can be imported again.
                XElement xStyleConfig = this.textDisplayViewModel.StyleToXElement("StyleConfig");
                XDocumentHelper.SaveDocument(path, new XComment("Text Windows Style"), xStyleConfig);
            }
        }

        /// <summary>
        /// Determines whether this instance can export.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can export; otherwise, <c>false</c>.
        /// </returns>
        public bool CanExport()
        {
            return true;
        }

        /// <summary>
        /// Determines whether this instance has changes.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance has changes; otherwise, <c>false</c>.
        /// </returns>
        public override bool HasChanges()
        {
            // Returns true as soon as any section reports a change, so later sections are not
            // queried once one is dirty.
            if (this.HeaderConfigVM.HasChanges())
            {
                return true;
            }

            if (this.LabelConfigVM.HasChanges())
            {
                return true;
            }

            if (this.ValueConfigVM.HasChanges())
            {
                return true;
            }

            if (this.BackgroundConfigVM.HasChanges())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Saves the changes.
        /// </summary>
        public override void SaveChanges()
        {
            // Each section commits to its own config object, and the sections share no state, so
            // the order of these calls carries no meaning.
            this.HeaderConfigVM.SaveChanges();
            this.LabelConfigVM.SaveChanges();
            this.ValueConfigVM.SaveChanges();
            this.BackgroundConfigVM.SaveChanges();
        }

        /// <summary>
        /// Reverts the changes.
        /// </summary>
        public override void RevertChanges()
        {
            this.HeaderConfigVM.RevertChanges();
            this.LabelConfigVM.RevertChanges();
            this.ValueConfigVM.RevertChanges();
            this.BackgroundConfigVM.RevertChanges();
        }
    }
}
