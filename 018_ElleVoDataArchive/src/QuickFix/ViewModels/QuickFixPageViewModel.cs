/*
 * Page for editing one QuickFixConfig: its name, description, trigger key with modifiers, and
 * maximum observation age. Each property reads from and writes directly to the config object
 * passed in. Edits therefore land in that shared config as soon as a setter runs, and the setter
 * then raises a change notification for the bound view. The key and modifier choices are copied
 * from QuickFixConfig's static lists when the page is built.
 */
using System;
using Caliburn.Micro;
using ElleVo.DataArchive.QuickFix.Models;
using System.Windows.Input;


namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    class QuickFixPageViewModel : Screen
    {
        public QuickFixPageViewModel(QuickFixConfig config)
        {
            this.config = config ;
            this.DisplayName = "Fix Configuration";

            // These are snapshots of the static lists taken at construction. Later changes to
            // QuickFixConfig.AvailableKeys or AvailableModifierKeys do not reach an existing page.
            AvailableKeys = new BindableCollection<Key>(QuickFixConfig.AvailableKeys);
            AvailableModifierKeys = new BindableCollection<ModifierKeys>(QuickFixConfig.AvailableModifierKeys);
        }

        #region Properties

        /// <summary>
        /// No value is checked or trimmed here. Whatever the view sends, including null or empty
        /// text, is stored on the config.
        /// </summary>
        public string Name
        {
            get { return config.Name; }
            set
            {
                config.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public string FixDescription
        {
            get { return config.Description; }
            set
            {
                config.Description = value;
                NotifyOfPropertyChange(nameof(FixDescription));
            }
        }

        /// <summary>
        /// Key and ModifierKeys are stored separately. Together they form the combination held in
        /// the config.
        /// </summary>
        public Key Key
        {
            get { return config.Key; }
            set
            {
                config.Key = value;
                NotifyOfPropertyChange(nameof(Key));
            }
        }

        public BindableCollection<Key> AvailableKeys { get; }

        public ModifierKeys ModifierKeys
        {
            get { return config.ModifierKeys; }
            set
            {
                config.ModifierKeys = value;
                NotifyOfPropertyChange(nameof(ModifierKeys));
            }
        }

        public BindableCollection<ModifierKeys> AvailableModifierKeys { get; }

        /// <summary>
        /// The TimeSpan is passed through unchanged, so any range limit must come from the view or
        /// from the config.
        /// </summary>
        public TimeSpan ObsMaxAge
        {
            get { return config.ObsMaxAge; }
            set
            {
                config.ObsMaxAge = value;
                NotifyOfPropertyChange(nameof(ObsMaxAge));
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// This is the caller's own QuickFixConfig instance, not a copy. Anyone else holding it
        /// sees every edit made through this page immediately.
        /// </summary>
        private QuickFixConfig config;

        #endregion
    }
}
