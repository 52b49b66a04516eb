/*
 * Presents the survey lines as a "Survey Lines" guidance object with one GuidanceRouteObject child
 * per line, registered with IGuidanceObjectService on construction. The constructor adds children
 * for existing lines and subscribes through the SurveyLineService setter. Added and Removed events
 * then keep the children in step. Disposal unregisters the object and sets the service to null,
 * which unsubscribes.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.SurveyLines.Models;


namespace ElleVo.SurveyLines.ViewModels
{
	public class SurveyLinesGuidanceViewModel : GuidanceObject
	{
		private ISurveyLineService surveyLineService;

		public SurveyLinesGuidanceViewModel(ISurveyLineService surveyLineService)
			: base("Survey Lines")
		{
			SurveyLineService = surveyLineService;
			foreach (SurveyLine surveyLine in surveyLineService.SurveyLines)
			{
				OnAddSurveyLine(surveyLine);
			}
			IoC.Get<IGuidanceObjectService>().AddItem(this);
		}

		private ISurveyLineService SurveyLineService
		{
			get
			{
				return surveyLineService;
			}
			// Swapping the service moves both event subscriptions, so setting null detaches
			// completely.
			set
			{
				if (surveyLineService != value)
				{
					if (surveyLineService != null)
					{
						surveyLineService.SurveyLineAdded -= OnSurveyLineAdded;
						surveyLineService.SurveyLineRemoved -= OnSurveyLineRemoved;
					}
					surveyLineService = value;
					if (surveyLineService != null)
					{
						surveyLineService.SurveyLineAdded += OnSurveyLineAdded;
						surveyLineService.SurveyLineRemoved += OnSurveyLineRemoved;
					}
				}
			}
		}

		private void OnSurveyLineAdded(object sender, EventArgs<SurveyLine> e)
		{
			OnAddSurveyLine(e.Value);
		}

		private void OnSurveyLineRemoved(object sender, EventArgs<SurveyLine> e)
		{
			OnRemoveSurveyLine(e.Value);
		}

		private void OnAddSurveyLine(SurveyLine surveyLine)
		{
			try
			{
				// A line that cannot become a route object is skipped and only traced.
				AddChild(new GuidanceRouteObject(surveyLine));
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Error adding survey line guidance for " + surveyLine.Name + ": " + ex.Message);
			}
		}

		private void OnRemoveSurveyLine(SurveyLine surveyLine)
		{
			// Children are matched by Id; the first match is removed and disposed, and no match
			// does nothing.
			IGuidanceObject guidanceObject = Children.FirstOrDefault((IGuidanceObject i) => i.Id == surveyLine.Id);
			if (guidanceObject != null)
			{
				RemoveChild(guidanceObject);
				guidanceObject.Dispose();
			}
		}

		protected override void OnDispose()
		{
			base.OnDispose();
			IoC.Get<IGuidanceObjectService>().RemoveItem(this);
			SurveyLineService = null;
		}
	}
}
