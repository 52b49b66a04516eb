/*
 * Builds a new two-node survey line at right angles to an existing straight survey line, at a
 * chosen distance along it, and adds it to the survey line service. Create walks the source line's
 * forward segments to find the one whose end station reaches the distance. It turns the remaining
 * distance into a distance along that segment, scaling it when true stationing is chosen. It then
 * asks the segment for the perpendicular, names the result and closes the window. Cancel only
 * closes the window.
 */
using System;
using System.Linq;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Routes;
using ElleVo.SurveyLines.Models;

namespace ElleVo.SurveyLines.ViewModels
{
	public class PerpendicularLineViewModel : WindowBase
	{
		private readonly ISurveyLineService surveyLineService;

		private readonly SurveyLine surveyLine;

		private RelayCommand createCommand;

		private RelayCommand cancelCommand;

		public PerpendicularLineViewModel(ISurveyLineService surveyLinesService, SurveyLine surveyLine)
		{
			// Invalid lines and lines with curves are rejected with an ArgumentException that has
			// no message.
			if (!surveyLine.IsValid || surveyLine.HasCurves)
			{
				throw new ArgumentException();
			}
			surveyLineService = surveyLinesService;
			this.surveyLine = surveyLine;
			AlongLineDistance = Length.FromProjected2D(0d);
			OffsetToStartOfLine = Length.FromProjected2D(0d);
			// By default the perpendicular is placed at station 0 with offsets of 0 and 300
			// projected units, which are passed to CreatePerpendicular.
			OffsetToEndOfLine = Length.FromProjected2D(300d);
			// Holds the projected direction from the first node to the last node of the source
			// line.
			ReferenceDirection = surveyLine.Nodes.First().Geographic2D.ToProjected2D().DirectionTo(surveyLine.Nodes.Last().Geographic2D.ToProjected2D());
		}

		public Length AlongLineDistance { get; set; }

		public Length OffsetToStartOfLine { get; set; }

		public Length OffsetToEndOfLine { get; set; }

		public Angle ReferenceDirection { get; set; }

		public ICommand CreateCommand
		{
			get
			{
				if (createCommand == null)
				{
					createCommand = new RelayCommand(delegate
					{
						CreatePerpendicularlLine();
					}, (object param) => CanCreatePerpendicularlLine);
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
					cancelCommand = new RelayCommand(delegate
					{
						TryClose();
					}, (object param) => true);
				}
				return cancelCommand;
			}
		}

		public bool IsTrue { get; set; }

		/// <summary>
		/// IsTrue defaults to false, so grid stationing is used unless the view sets it.
		/// </summary>
		public bool IsGrid => !IsTrue;

		private static Length GetStationAtEnd(ISegment segment, bool isGrid)
		{
			if (!isGrid)
			{
				return segment.TrueStationData.StationAtEnd;
			}
			return segment.StationAtEnd;
		}

		/// <summary>
		/// In true mode the distance is divided by the true-to-grid length ratio, e.g. true 1010 m
		/// over grid 1000 m gives 1.01, so a true distance of 101 becomes 100 along the segment.
		/// </summary>
		private static Length GetAlongSegmentDistance(ISegment segment, Length distance, bool isGrid)
		{
			if (!isGrid)
			{
				return distance / (segment.TrueStationData.SegmentLength.Metres / segment.SegmentLength.Metres);
			}
			return distance;
		}

		private void CreatePerpendicularlLine()
		{
			// Holds the end station of the previous segment, which is the start station of the
			// segment being checked; it is Empty for the first one.
			Length value = Length.Empty;
			ISegment segment = null;
			foreach (ISegment segment2 in surveyLine.GetForwardSegments(includeContainers: true, expandContainers: true))
			{
				Length stationAtEnd = GetStationAtEnd(segment2, IsGrid);
				// The first segment whose end station reaches the distance is chosen, e.g.
				// segments ending at 100 and 300 with a distance of 250 pick the second, leaving
				// 150 along it.
				if (AlongLineDistance <= stationAtEnd)
				{
					segment = segment2;
					break;
				}
				value = stationAtEnd;
			}
			// A distance beyond the last end station leaves segment null, so nothing is added, but
			// the window still closes.
			if (segment != null)
			{
				LineSegment lineSegment = segment.CreatePerpendicular(GetAlongSegmentDistance(segment, AlongLineDistance - value, IsGrid), OffsetToStartOfLine, OffsetToEndOfLine);
				var text = new System.Text.StringBuilder(surveyLine.Name);
				// Only non-negative distances get an explicit "+"; negative values bring their own
				// minus sign, giving names like "A+250.00G-P".
				if (AlongLineDistance.Value >= 0.0)
				{
					text.Append("+");
				}
				text.Append(AlongLineDistance.Projected2DValue.ToString("N"));
				text.Append(IsGrid ? "G" : "T");
				text.Append("-P");
				var surveyLine2 = new SurveyLine
				{
					Name = text.ToString()
				};
				surveyLine2.SetNodes(new System.Collections.Generic.List<Node>
				{
					new Node
					{
						// The start and end of the perpendicular become nodes SOL and EOL,
						// converted back to geographic coordinates.
						Name = "SOL",
						Geographic2D = lineSegment.Start.ToGeographic2D()
					},
					new Node
					{
						Name = "EOL",
						Geographic2D = lineSegment.End.ToGeographic2D()
					}
				});
				surveyLineService.Add(surveyLine2);
			}
			TryClose();
		}

		/// <summary>
		/// Always true, so Create is always enabled.
		/// </summary>
		private bool CanCreatePerpendicularlLine => true;
	}
}
