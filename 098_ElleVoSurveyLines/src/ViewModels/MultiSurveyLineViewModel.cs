/*
 * Restyles several survey lines at once. Line and symbol editors are seeded from the first item's
 * graphics, and SaveChanges assigns the edited settings to the graphics of every item and marks
 * each of those lines updated.
 */
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Maps.ViewModels;
using ElleVo.SurveyLines.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.SurveyLines.ViewModels
{
    public class MultiSurveyLineViewModel : BindableObject, ISurveyLineViewModel
    {
        #region Constructors

        public MultiSurveyLineViewModel(IEnumerable<SurveyLineItemViewModel> surveyLines)
        {
            if (surveyLines == null)
                throw new ArgumentNullException();
            SurveyLines = surveyLines;
            // An empty collection, or a first line without graphics, leaves both editors null,
            // which turns SaveChanges into a no-op.
            SurveyLineItemViewModel firstItem = surveyLines.FirstOrDefault();
            if (firstItem != null)
            {
                SurveyLineGraphics surveyLineGraphics = firstItem.SurveyLine.Graphics;
                if (surveyLineGraphics != null)
                {
                    LineViewModel = new PolylineEntityConfigViewModel(surveyLineGraphics.LineConfig);
                    SymbolViewModel = new SymbolTextEntityConfigViewModel(surveyLineGraphics.SymbolConfig);
                }
            }
        }

        #endregion

        #region Properties

        public IEnumerable<SurveyLineItemViewModel> SurveyLines { get; private set; }

        /// <summary>
        /// Exposes only the first item's line, or null when there are no items.
        /// </summary>
        public SurveyLine SurveyLine
        {
            get => SurveyLines.Select(i => i.SurveyLine).FirstOrDefault();
        }

        public PolylineEntityConfigViewModel LineViewModel { get; private set; }

        public SymbolTextEntityConfigViewModel SymbolViewModel { get; private set; }

        #endregion

        #region Methods

        public void SaveChanges()
        {
            if (LineViewModel == null || SymbolViewModel == null)
                return;
            LineViewModel.SaveChanges();
            SymbolViewModel.SaveChanges();
            // Lines without graphics are skipped and left unmarked; the rest take their settings
            // from the saved editors through AssignFrom.
            foreach (SurveyLine l in SurveyLines.Select(i => i.SurveyLine))
            {
                if (l.Graphics == null)
                    continue;
                l.IsUpdated = true;
                l.Graphics.LineConfig.AssignFrom(LineViewModel.PolylineEntityConfig);
                l.Graphics.SymbolConfig.AssignFrom(SymbolViewModel.SymbolTextEntityConfig);
                l.Graphics.NotifyChanged();
            }
            // Only the first line raises its own change notification, once, after all graphics
            // have been updated.
            if (SurveyLines.Any())
                SurveyLines.First().SurveyLine.NotifyChanged();
        }

        public bool HasChanges()
        {
            // Reports true without consulting either editor.
            return true;
        }

        public void RevertChanges()
        {
        }

        #endregion
    }
}
