/*
 * Wizard page that edits a profile's name: the constructor copies the current name into an
 * editable property, and Save writes it back, so edits stay local until Save runs.
 */
using ElleVo.AdcpProfiler.Models;
using ElleVo.Framework;
using System;

namespace ElleVo.AdcpProfiler.ViewModels
{
    internal class ContinuousProfileAttributesWizardViewModel : WizardScreen
    {
        readonly IAdcpProfile profile;

        public ContinuousProfileAttributesWizardViewModel(IAdcpProfile profile)
        {
            DisplayName = "Attributes";
            this.profile = profile;
            Name = profile.Name;
        }

        public String Name { get; set; }

        public override void Save()
        {
            profile.Name = Name;
        }
    }
}
