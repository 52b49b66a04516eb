/*
 * Wraps one ReceiveReportConfig for editing. Descriptor writes straight into the config, and a
 * nested generic data editor works on the config's GenericStrategyConfig. Saving is delegated to
 * that nested editor, and HasChanges reports changes unconditionally so a save is never skipped
 * for lack of them.
 */
namespace ElleVo.IO.ImcaTelemetry.ViewModels
{
    using System;
    using NavViewCore.DataToObs.ViewModels;
    using Framework;
    using Models;
    using Caliburn.Micro;

    internal class ReceiveReportConfigViewModel : SaveableScreen
    {
        public ReceiveReportConfigViewModel(ReceiveReportConfig config) : base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            Config = config;
            // The nested editor gets no buttons of its own because this screen supplies Ok and
            // Cancel.
            GenericDataConfigViewModel = new ConfigureGenericDataViewModel(config.GenericStrategyConfig, DialogButtons.None);
        }

        public ReceiveReportConfig Config { get; }
        public Guid Id => Config.Id;
        public string Descriptor
        {
            get
            {
                return Config.Descriptor;
            }
            set
            {
                Config.Descriptor = value;
            }
        }

        private ConfigureGenericDataViewModel genericDataConfigViewModel;
        public ConfigureGenericDataViewModel GenericDataConfigViewModel
        {
            get
            {
                return genericDataConfigViewModel;
            }
            set
            {
                // Setting the same editor again skips the change notification.
                if (Equals(value, genericDataConfigViewModel))
                    return;

                genericDataConfigViewModel = value;
                NotifyOfPropertyChange(() => GenericDataConfigViewModel);
            }
        }
        public override bool HasChanges()
        {
            return true;
        }

        public override void SaveChanges()
        {
            GenericDataConfigViewModel.SaveChanges();
        }

        public override void RevertChanges()
        {
        }
    }

}
