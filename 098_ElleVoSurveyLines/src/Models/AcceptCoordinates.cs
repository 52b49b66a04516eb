/*
 * Builds the root "Survey line" entry of a coordinate-handling tree and keeps its children in step
 * with the survey line service. The constructor fills the list with the create-new entry, then
 * adds one SurveyLineAcceptCoordinates per existing line, and subscribes to the service's added
 * and removed events so later changes show up in the same list. The root never processes
 * coordinates itself; callers reach the actual work through Children. Dispose drops both event
 * subscriptions, without which the service keeps holding a reference to this object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Routes.ViewModels;

namespace ElleVo.SurveyLines.Models
{
    /// <summary>
    ///     User can add geometry siurvey lines, which are grouped together in the
    ///     'Survey Line' group.
    /// </summary>
    
    [Export(typeof(IAcceptCoordinates))]
    internal class AcceptCoordinates : IAcceptCoordinates
    {
        private readonly ISurveyLineService surveyLineService;
        private readonly List<IAcceptCoordinates> children;

        [ImportingConstructor]
        public AcceptCoordinates(ISurveyLineService surveyLineService)
        {
            this.surveyLineService = surveyLineService;

            children = new List<IAcceptCoordinates>
            {
                new CreateNewSurveyLine(surveyLineService),
            };

            // Children is a read-only wrapper over the same list, so later Add and Remove calls on
            // children show through it without reassigning the property.
            Children = children.AsReadOnly();

            foreach (SurveyLine surveyLine in surveyLineService.SurveyLines)
            {
                children.Add(new SurveyLineAcceptCoordinates(surveyLine));
            }

            surveyLineService.SurveyLineAdded += OnSurveyLineAdded;
            surveyLineService.SurveyLineRemoved += OnSurveyLineRemoved;
        }

        public string DisplayName => "Survey line";

        public IReadOnlyList<IAcceptCoordinates> Children { get; }

        /// <summary>
        /// Appends to the end, so new lines always follow the create-new entry and the lines that
        /// existed at construction.
        /// </summary>
        private void OnSurveyLineAdded(object sender, EventArgs<SurveyLine> e)
        {
            children.Add(new SurveyLineAcceptCoordinates(e.Value));
        }

        private void OnSurveyLineRemoved(object sender, EventArgs<SurveyLine> e)
        {
            // Matches on Id rather than on reference, so a removed event carrying a different
            // SurveyLine instance with the same Id still finds its child; when nothing matches,
            // the call does nothing.
            SurveyLineAcceptCoordinates child = children.OfType<SurveyLineAcceptCoordinates>().FirstOrDefault(i => i.SurveyLine.Id == e.Value.Id);

            if (child != null)
            {
                children.Remove(child);
                child.Dispose();
            }
        }

        /// <summary>
        /// Both CanProcess overloads return false, so this grouping node never expects its Process
        /// methods to be called.
        /// </summary>
        public bool CanProcess(Projected2D coordinate) => false;

        public void Process(Projected2D coordinate)
        {
        }

        public bool CanProcess(IList<Projected2D> coordinates) => false;

        public void Process(IList<Projected2D> coordinates)
        {
        }

        public void Dispose()
        {
            surveyLineService.SurveyLineAdded -= OnSurveyLineAdded;
            surveyLineService.SurveyLineRemoved -= OnSurveyLineRemoved;
        }
    }
}
