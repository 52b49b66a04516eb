/*
 * Moves the two end nodes of a straight survey line outward or inward along the line. The
 * constructor rejects invalid or curved lines, and the user then sets start and end extensions.
 * CreateCommand is enabled once either extension exceeds a millimetre; it moves the first and last
 * nodes in place and closes the window. Each endpoint moves along the direction of its adjacent
 * segment, and interior nodes are never written.
 */
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Routes;
using ElleVo.SurveyLines.Models;
using System;
using System.Linq;
using System.Windows.Input;

namespace ElleVo.SurveyLines.ViewModels
{
    class ExtendLineViewModel : WindowBase
    {
        #region Fields

        ISurveyLineService surveyLineService;
        SurveyLine surveyLine;

        RelayCommand createCommand;
        RelayCommand cancelCommand;

        #endregion

        #region Constructors

        public ExtendLineViewModel(ISurveyLineService surveyLineService, SurveyLine surveyLine)
        {
            // Only lines that report themselves valid and curve-free are accepted; anything else
            // raises ArgumentException before any field is stored.
            if (!surveyLine.IsValid || surveyLine.HasCurves)
                throw new ArgumentException();

            this.surveyLineService = surveyLineService;
            this.surveyLine = surveyLine;

            // Both extensions start at zero, which keeps CreateCommand disabled until the user
            // enters one.
            SolExtension = Length.FromDistance(0.0);
            EolExtension = Length.FromDistance(0.0);
        }

        #endregion

        #region Properties

        public Length SolExtension { get; set; }

        public Length EolExtension { get; set; }

        /// <summary>
        /// The command is created on first access and then reused, and its CanExecute re-evaluates
        /// CanExtendLines every time it is queried.
        /// </summary>
        public ICommand CreateCommand
        {
            get
            {
                if (createCommand == null)
                {
                    createCommand = new RelayCommand(
                        (object param) =>
                        {
                            ExtendLines();
                        },
                        (object param) =>
                        {
                            return CanExtendLines;
                        }
                    );
                }
                return createCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new RelayCommand(
                        (object param) =>
                        {
                            TryClose();
                        },
                        (object param) =>
                        {
                            return true;
                        }
                    );
                }
                return cancelCommand;
            }
        }


        #endregion

        #region Methods

        private void ExtendLines()
        {
            // A two-node line has a single segment, so both ends use the same pair of points, with
            // the start and end roles swapped for each heading.
            if (surveyLine.Nodes.Count() == 2)
            {
                // Extend the start of the survey line
                var start = surveyLine.Nodes.First().Geographic2D.ToProjected2D();
                var end = surveyLine.Nodes.Last().Geographic2D.ToProjected2D();
                Angle heading = start.DirectionFrom(end);
                // The zero first offset leaves the extension as the only displacement along the
                // heading; the result is converted back to geographic and written onto the node
                // object itself.
                Projected2D solPosition = start.TranslateToOffsetPosition(Length.FromDistance(0.0), SolExtension, heading);
                surveyLine.Nodes.First().Geographic2D = solPosition.ToGeographic2D();

                // Extend the end of the survey line.
                heading = end.DirectionFrom(start);
                Projected2D eolPosition = end.TranslateToOffsetPosition(Length.FromDistance(0.0), EolExtension, heading);
                surveyLine.Nodes.Last().Geographic2D = eolPosition.ToGeographic2D();

                surveyLine.IsUpdated = true;
                surveyLine.NotifyChanged();
            }
            else
            {
                // Extend the start of the survey line
                Projected2D start = surveyLine.Nodes.ElementAt(0).Geographic2D.ToProjected2D();

                Projected2D end = surveyLine.Nodes.ElementAt(1).Geographic2D.ToProjected2D();
                Angle heading = start.DirectionFrom(end);
                Projected2D solPosition = start.TranslateToOffsetPosition(Length.FromDistance(0.0), SolExtension, heading);
                surveyLine.Nodes.ElementAt(0).Geographic2D = solPosition.ToGeographic2D();

                // Extend the end of the survey line
                int last = surveyLine.Nodes.Count() - 1;
                int previous = last - 1;
                start = surveyLine.Nodes.ElementAt(previous).Geographic2D.ToProjected2D();
                end = surveyLine.Nodes.ElementAt(last).Geographic2D.ToProjected2D();
                heading = end.DirectionFrom(start);
                Projected2D eolPosition = end.TranslateToOffsetPosition(Length.FromDistance(0.0), EolExtension, heading);
                surveyLine.Nodes.ElementAt(last).Geographic2D = eolPosition.ToGeographic2D();

                surveyLine.IsUpdated = true;
                surveyLine.NotifyChanged();
            }

            // The window closes after the line is extended; CancelCommand closes it without
            // touching the line.
            TryClose();
        }

        private bool CanExtendLines
        {
            get
            {
                if (surveyLine.IsValid)
                {
                    // At least one extension must exceed 0.001 m in magnitude: 0.0005 m at both
                    // ends keeps the command disabled, while -2 m at the start enables it because
                    // of Math.Abs.
                    if (Math.Abs(SolExtension.Metres) > 0.001 || Math.Abs(EolExtension.Metres) > 0.001)
                        return true;
                }
                return false;
            }
        }

        #endregion
    }
}
