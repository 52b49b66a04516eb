/*
 * Edit wrapper around one line's graphics. Setting the graphics builds fresh line and symbol
 * editors over its two configs, and HasChanges, SaveChanges and RevertChanges forward to both
 * editors.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Maps.ViewModels;
using ElleVo.SurveyLines.Models;
using System;

namespace ElleVo.SurveyLines.ViewModels
{
    public class SurveyLineGraphicsViewModel : BindableObject
    {
        #region Fields

        private SurveyLineGraphics surveyLineGraphics;

        #endregion

        #region Constructors

        public SurveyLineGraphicsViewModel(SurveyLineGraphics surveyLineGraphics)
        {
            if (surveyLineGraphics == null)
                throw new ArgumentNullException();
            SurveyLineGraphics = surveyLineGraphics;
        }

        #endregion

        #region Properties

        public SurveyLineGraphics SurveyLineGraphics
        {
            get => surveyLineGraphics;
            protected set
            {
                // Reassigning the same instance keeps the current editors and their unsaved edits,
                // while a different instance replaces both editors.
                if (surveyLineGraphics != value)
                {
                    surveyLineGraphics = value;
                    LineViewModel = new PolylineEntityConfigViewModel(surveyLineGraphics.LineConfig);
                    SymbolViewModel = new SymbolTextEntityConfigViewModel(surveyLineGraphics.SymbolConfig);
                }
            }
        }

        public PolylineEntityConfigViewModel LineViewModel { get; private set; }

        public SymbolTextEntityConfigViewModel SymbolViewModel { get; private set; }

        #endregion

        #region Methods

        public bool HasChanges()
        {
            // The || short-circuits, so the symbol editor is not queried when the line editor
            // already reports changes.
            return LineViewModel.HasChanges() || SymbolViewModel.HasChanges();
        }

        public void SaveChanges()
        {
            // Nothing is saved or notified unless an editor reports changes; NotifyChanged fires
            // once, after both editors have saved.
            if (HasChanges())
            {
                LineViewModel.SaveChanges();
                SymbolViewModel.SaveChanges();
                surveyLineGraphics.NotifyChanged();
            }
        }

        public void RevertChanges()
        {
            LineViewModel.RevertChanges();
            SymbolViewModel.RevertChanges();
        }

        #endregion
    }
}
