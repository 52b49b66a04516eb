/*
 * Edits the auto-stop settings of a control config and the name and description of a processing
 * config through working instances built from the passed configs. The bound properties read and
 * write only these working instances, and SaveChanges or RevertChanges decides whether the edits
 * reach the passed configs or are dropped.
 */
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.UsblCal.Models;
using System;

namespace ElleVo.UsblCal.ViewModels
{
    public class UsblCalControlSettingsViewModel : SaveableScreen
    {
        private readonly UsblCalControlConfig local;
        private readonly UsblCalControlConfig model;

        private readonly UsblCalProcessingConfig processingConfig;
        private readonly UsblCalProcessingConfig localProc;

        public UsblCalControlSettingsViewModel (UsblCalControlConfig controlConfig, UsblCalProcessingConfig processingConfig) : base(DialogButtons.OKCancel)
        {
            DisplayName = "Usbl Calibration Control Settings";

            model = controlConfig;
            local = new UsblCalControlConfig(controlConfig);

            this.processingConfig = processingConfig;
            this.localProc = new UsblCalProcessingConfig(processingConfig);
        }

        public string Name
        {
            get => localProc.Name;
            set
            {
                localProc.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public string Description
        {
            get => localProc.Description;
            set
            {
                localProc.Description = value;
                NotifyOfPropertyChange(nameof(Description));
            }
        }

        public bool AutoStop
        {
            get => local.AutoStop;
            set
            {
                local.AutoStop = value;
                NotifyOfPropertyChange(nameof(AutoStop));
            }
        }

        public int  AutoStopCount
        {
            get => local.AutoStopCount;
            set
            {
                local.AutoStopCount = value;
                NotifyOfPropertyChange(nameof(AutoStopCount));
            }
        }

        /// <summary>
        /// Unsaved edits are detected by comparing each working instance with its source, so this
        /// result depends on the two configs' Equals.
        /// </summary>
        public override bool HasChanges()
        {
            return !local.Equals(model) || !localProc.Equals(processingConfig);
        }

        public override void SaveChanges()
        {
            // Copies the working values into the config objects passed to the constructor, which
            // the caller holds.
            model.UpdateFrom(local);
            processingConfig.UpdatePropertiesFrom(localProc);
        }

        public override void RevertChanges()
        {
            // Pulls the source values back into the working instances, and Refresh then raises
            // change notices for all properties so the bound fields show the restored values.
            localProc.UpdatePropertiesFrom(processingConfig);
            local.UpdateFrom(model);
            Refresh();
        }
    }
}
