/*
 * Runs a modal three-page wizard over one default instrument state and returns what to do with it.
 * The preset and basic-config pages edit that same state object. The action page gets the
 * WizardResult that wraps it, so edits on any page show in the returned result. A result comes
 * back only when the dialog closes with true, after the basic page has saved; otherwise the caller
 * gets null.
 */
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.IO.TrdiPD4.ViewModels;
using ElleVo.IO.TrdiPD4.Models;

namespace ElleVo.IO.TrdiPD4
{
    internal class WizardResult
    {
        /// <summary>
        /// Both upload and start pinging default to true, and the action page works on this result.
        /// </summary>
        public WizardResult(InstrumentState state)
        {
            State = state;
            UploadToInstrument = true;
            StartPinging = true;
        }

        public InstrumentState State { get; set; }

        public bool UploadToInstrument { get; set; }

        public bool StartPinging { get; set; }
    }

    internal static class WorkhorseConfigWizard
    {
        public static WizardResult RunWizard(Trdi.TRdiPD4Driver device)
        {
            var initialState = InstrumentState.GetDefault(100);

            var result = new WizardResult(initialState);

            var window = IoC.Get<WizardWindow>();
            window.DisplayName = "RDI Device Configuration Wizard";

            var presetPage = new PresetSelectionWizardScreenViewModel(initialState)
            {
                Parent = window
            };
            // Ties the page's activation and deactivation to the window's own.
            presetPage.ActivateWith(window);
            presetPage.DeactivateWith(window);

            var basicConfigScreenPage = new BasicConfigWizardScreenViewModel(initialState)
            {
                Parent = window
            };

            basicConfigScreenPage.ActivateWith(window);
            basicConfigScreenPage.DeactivateWith(window);

            window.AddPages(new List<WizardScreen> {
                presetPage,
                basicConfigScreenPage,
                new WorkhorseActionWizardScreenViewModel(result)
            });

            bool? res = DialogHelper.ShowDialog(window, null, new Dictionary<string, object>
            {
                {"SizeToContent", SizeToContent.WidthAndHeight}
            });

            // A dialog that closes with null or with false both give null here. Save runs before
            // the result is returned, so the page's edits are committed first.
            if (res != null && res == true)
            {
                basicConfigScreenPage.Save();

                return result;
            }

            return null;
        }

    }
}
