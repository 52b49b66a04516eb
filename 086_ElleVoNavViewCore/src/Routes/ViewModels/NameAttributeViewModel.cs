/*
 * Wizard step that offers one name from a supplied list, with "None" always placed first. The
 * choice is kept in Attribute, and Save does nothing.
 */
using ElleVo.Framework;
using ElleVo.NavViewCore.LocalizedResources;

using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.NavViewCore.Routes.ViewModels
{
    public class NameAttributeViewModel : WizardScreen
    {
        public NameAttributeViewModel(List<string> availableNames) : base()
        {
            DisplayName = "Name Attribute";
            AvailableNames = new List<string>();
            AvailableNames.Add("None");
            AvailableNames.AddRange(availableNames);
            // Defaults to the last supplied name, or to "None" when the list passed in is empty.
            Attribute = AvailableNames.LastOrDefault();
        }

        public List<string> AvailableNames { get; }

        public string Attribute { get; set; }

        public override void Save()
        {
        }
    }
}
