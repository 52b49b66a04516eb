/*
 * Backs the R2Sonic settings dialog with four properties that read and write straight through to
 * the Config passed in, so edits land in that object immediately. Callers that want cancel to
 * leave settings untouched must pass a copy. The setters raise no change notifications.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Caliburn.Micro;
using ElleVo.IO.R2Sonic.Models;


namespace ElleVo.IO.R2Sonic.ViewModels
{
    internal class ConfigureViewModel : Screen
    {
        public ConfigureViewModel(Config config)
        {
            DisplayName = "R2Sonic Configuration";
            // The same instance is exposed and edited; no copy is made here.
            Config = config;
        }

        public Config Config { get; private set; }

        public bool TruePixEnabled
        {
            get => Config.TruePixEnabled;
            set => Config.TruePixEnabled = value;
        }

        public bool AcousticImageEnabled
        {
            get => Config.AcousticImageEnabled;
            set => Config.AcousticImageEnabled = value;
        }

        public bool WaterColumnEnabled
        {
            get => Config.WaterColumnEnabled;
            set => Config.WaterColumnEnabled = value;
        }

        public bool SnippetsEnabled
        {
            get => Config.SnippetsEnabled;
            set => Config.SnippetsEnabled = value;
        }

        /// <summary>
        /// Tells the dialog to pass the state of the UI back as true.
        /// </summary>
        public void Ok() => TryClose(true);
    }
}
