/*
 * Wizard page where the user chooses a working depth, starting at 50 m. Each option pairs the
 * Length stored on selection with a label built from a projected length. While the page is active,
 * it listens for the parent WizardWindow leaving a page going forward. When this page is the one
 * being left, Save updates the shared InstrumentState from InstrumentState.GetDefault for the
 * chosen depth in whole metres.
 */
using System;
using System.Collections.Generic;
using ElleVo.Framework;
using ElleVo.Common.Units;
using ElleVo.IO.TrdiPD4.Models;

namespace ElleVo.IO.TrdiPD4.ViewModels
{
    class PresetSelectionWizardScreenViewModel : WizardScreen
    {
        private readonly InstrumentState state;

        public PresetSelectionWizardScreenViewModel(InstrumentState state)
        {
            DisplayName = "Presets";

            this.state = state;
            WorkingDepth = Length.FromMetres(50);
        }

        /// <summary>
        /// Item1 is the value stored when chosen and Item2 the label, formatted with no decimals;
        /// as an iterator, the sequence is rebuilt on every read.
        /// </summary>
        public IEnumerable<Tuple<Length, string>> WorkingDepthOptions
        {
            get
            {
                yield return Tuple.Create(Length.FromMetres(20), Length.FromMetres(15).Projected2DValue.ToString("F0"));
                yield return Tuple.Create(Length.FromMetres(30), Length.FromMetres(25).Projected2DValue.ToString("F0"));
                yield return Tuple.Create(Length.FromMetres(55), Length.FromMetres(50).Projected2DValue.ToString("F0"));
                yield return Tuple.Create(Length.FromMetres(75), Length.FromMetres(75).Projected2DValue.ToString("F0"));
                yield return Tuple.Create(Length.FromMetres(100), Length.FromMetres(100).Projected2DValue.ToString("F0"));
                yield return Tuple.Create(Length.FromMetres(150), Length.FromMetres(150).Projected2DValue.ToString("F0"));
                yield return Tuple.Create(Length.FromMetres(200), Length.FromMetres(200).Projected2DValue.ToString("F0"));
                yield return Tuple.Create(Length.FromMetres(250), Length.FromMetres(250).Projected2DValue.ToString("F0"));
                yield return Tuple.Create(Length.FromMetres(400), Length.FromMetres(400).Projected2DValue.ToString("F0"));
                yield return Tuple.Create(Length.FromMetres(450), Length.FromMetres(500).Projected2DValue.ToString("F0") + " and up");
            }
        }

        private Length workingDepth;
        public Length WorkingDepth
        {
            get { return workingDepth; }
            set
            {
                // Selecting the current depth again raises no notification.
                if (value.Equals(workingDepth)) return;
                workingDepth = value;
                NotifyOfPropertyChange(() => WorkingDepth);
            }
        }


        protected override void OnActivate()
        {
            base.OnActivate();

            if (Parent is WizardWindow)
            {
                (Parent as WizardWindow).LeavingPageForward += LeavingPage;
            }
        }

        private void LeavingPage(object sender, IWizardScreen e)
        {
            // The event fires for every page, so only leaving this screen applies the preset.
            if (e == this)
            {
                Save();
            }
        }

        protected override void OnDeactivate(bool close)
        {
            // Detaching here keeps repeated activations from adding duplicate handlers.
            base.OnDeactivate(close);

            if (Parent is WizardWindow)
            {
                (Parent as WizardWindow).LeavingPageForward -= LeavingPage;
            }
        }

        public override void Save()
        {
            // The cast truncates the metres, so a depth of 75.9 m would pass 75.
            state.UpdateFrom(InstrumentState.GetDefault((int)workingDepth.Metres));
        }
    }
}
