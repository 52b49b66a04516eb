/*
 * Generates a grid of straight survey lines around a chosen projected point. The user supplies the
 * centre, orientation, spacing, count and name prefix. CreateCommand builds one set of lines
 * offset from a base segment, then a second set of cross-lines from a base segment running along
 * the other offset axis. Each line is added to the survey line service as a two-node SOL/EOL line,
 * and the window then closes.
 */
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Routes;
using ElleVo.SurveyLines.Models;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace ElleVo.SurveyLines.ViewModels
{
    class GridLinesViewModel : WindowBase
    {
        #region Fields

        ISurveyLineService surveyLineService;

        RelayCommand createCommand;
        RelayCommand cancelCommand;

        #endregion

        #region Constructors

        public GridLinesViewModel(ISurveyLineService surveyLineService)
        {
            this.surveyLineService = surveyLineService;

            Projected2D = new Projected2D();
            Orientation = Angle.Empty;
            // Defaults are 30 m spacing, ten lines per set, the prefix "Line", an empty
            // orientation and a default-constructed centre.
            Spacing = Length.FromMetres(30).ToDistance();
            NumberToAdd = 10;
            Prefix = "Line";
        }

        #endregion

        #region Properties

        public string Name { get; set; }

        public Angle Orientation { get; set; }

        public Projected2D Projected2D { get; set; }

        public Length Spacing { get; set; }

        public int NumberToAdd { get; set; }

        public string Prefix { get; set; }


        public ICommand CreateCommand
        {
            get
            {
                if (createCommand == null)
                {
                    createCommand = new RelayCommand(
                        (object param) =>
                        {
                            CreateGridLines();
                        },
                        (object param) =>
                        {
                            return CanCreateGridLines;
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

        private void CreateGridLines()
        {
            // This is half the span of one set: with 30 m spacing and ten lines, 30 × 9 / 2 = 135
            // m, so each line is 270 m long and the ten lines, 30 m apart, also span 270 m.
            Length totalLength = Spacing * (NumberToAdd - 1) / 2.0;

            // Fix the central point 
            Projected2D position = Projected2D.TranslateToOffsetPosition(totalLength * -1.0, totalLength * -1.0, Orientation);
            // In that example the base segment runs from offset (-135, -135) to (135, -135) around
            // Projected2D, so only the first offset varies along it.
            Projected2D end = Projected2D.TranslateToOffsetPosition(totalLength, totalLength * -1.0, Orientation);
            LineSegment line = new LineSegment(position, end);

            // A count of zero or less skips both loops and adds nothing; a count of one makes
            // totalLength zero, so the base segment's two ends coincide.
            for (int i = 0; i < NumberToAdd; i++)
            {
                // Offsets run 0, -S, -2S and so on, so every line in this set is stepped to the
                // same side of the base segment.
                Length offset = Spacing * i * -1.0;

                LineSegment offsetLine = line.CreateOffset(offset) as LineSegment;

                StringBuilder setName = new StringBuilder(Prefix);
                // Only a non-negative offset gets an explicit plus sign; the "N" format adds group
                // separators and the current culture's number of decimals.
                if (offset.Value >= 0.0)
                {
                    setName.Append("+");
                }
                setName.Append(offset.Projected2DValue.ToString("N"));

                // create survey line
                var nodes = new List<Node>()
                        {
                            new Node(){ Geographic2D = offsetLine.Start.ToGeographic2D(), Name = "SOL"},
                            new Node(){ Geographic2D = offsetLine.End.ToGeographic2D(), Name = "EOL"}
                        };

                // Each line gets exactly two nodes: SOL at the offset segment's start and EOL at
                // its end, both converted from projected to geographic coordinates.
                SurveyLine surveyLine = new SurveyLine()
                {
                    Name = setName.ToString()
                };

                surveyLine.SetNodes(nodes);

                surveyLineService.Add(surveyLine);
            }

            // Create cross-lines
            position = Projected2D.TranslateToOffsetPosition(totalLength * -1.0, totalLength * -1.0, Orientation);
            // The cross-line base segment holds the first offset at -totalLength and varies the
            // second, from (-135, -135) to (-135, 135) in the example.
            end = Projected2D.TranslateToOffsetPosition(totalLength * -1.0, totalLength, Orientation);
            line = new LineSegment(position, end);

            for (int i = 0; i < NumberToAdd; i++)
            {
                // Cross-lines step the opposite way to the first set, with offsets 0, S, 2S and so
                // on, so each one gets a plus sign; their names add "(V)" after the prefix.
                Length offset = Spacing * i;

                LineSegment offsetLine = line.CreateOffset(offset) as LineSegment;

                StringBuilder setName = new StringBuilder(Prefix + "(V)");
                if (offset.Value >= 0.0)
                {
                    setName.Append("+");
                }
                setName.Append(offset.Projected2DValue.ToString("N"));

                // create survey line
                var nodes = new List<Node>()
                        {
                            new Node(){ Geographic2D = offsetLine.Start.ToGeographic2D(), Name = "SOL"},
                            new Node(){ Geographic2D = offsetLine.End.ToGeographic2D(), Name = "EOL"}
                        };

                SurveyLine surveyLine = new SurveyLine()
                {
                    Name = setName.ToString()
                };

                surveyLine.SetNodes(nodes);

                surveyLineService.Add(surveyLine);
            }

            // Both sets, 2 × NumberToAdd lines in all, have been added by the time the window
            // closes.
            TryClose();
        }

        /// <summary>
        /// Always true, so the Create command is never disabled by the input values.
        /// </summary>
        private bool CanCreateGridLines
        {
            get
            {
                return true;
            }
        }        

        #endregion
    }
}
