/*
 * Prepares the creation of lines parallel to an existing straight survey line. The constructor
 * refuses invalid or curved lines, keeps the line and the service, and seeds the spacing, count,
 * prefix and a reference direction. CreateCommand runs CreateParallelLines, and CancelCommand
 * closes the window.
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
    partial class ParallelLinesViewModel : WindowBase
    {
        #region Fields

        ISurveyLineService surveyLineService;
        SurveyLine surveyLine;

        RelayCommand createCommand;
        RelayCommand cancelCommand;

        #endregion

        #region Constructors

        public ParallelLinesViewModel(ISurveyLineService surveyLineService, SurveyLine surveyLine)
        {
            if (!surveyLine.IsValid || surveyLine.HasCurves)
                throw new ArgumentException();

            this.surveyLineService = surveyLineService;
            this.surveyLine = surveyLine;

            // The direction is measured between the projected first and last nodes only, so the
            // interior nodes of a bent line do not affect it.
            ReferenceDirection = surveyLine.Nodes.First().Geographic2D.ToProjected2D().DirectionTo(surveyLine.Nodes.Last().Geographic2D.ToProjected2D());
            // Defaults are 30 m spacing, five lines and the prefix "Line".
            Spacing = Length.FromDistance(30);
            NumberToAdd = 5;
            Prefix = "Line";
        }

        #endregion

        #region Properties

        public Length Spacing { get; set; }

        public int NumberToAdd { get; set; }

        public string Prefix { get; set; }


        public Angle ReferenceDirection { get; set; }

        public ICommand CreateCommand
        {
            get
            {
                // Created on first access and then cached; CanExecute goes through
                // CanCreateParallelLines, which returns true, so the command is never disabled.
                if (createCommand == null)
                {
                    createCommand = new RelayCommand(
                        (object param) =>
                        {
                            CreateParallelLines();
                        },
                        (object param) =>
                        {
                            return CanCreateParallelLines;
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

        private bool CanCreateParallelLines
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// These are bit flags, so values combine with bitwise OR: Seg1End | Intersection is 2 + 16
        /// = 18, and a single flag is tested by masking its bit.
        /// </summary>
        [Flags]
        enum AddNode
        {
            Seg1Start = 1,
            Seg1End = 2,
            Seg2Start = 4,
            Seg2End = 8,
            Intersection = 16,
        }


        #endregion
    }
}
