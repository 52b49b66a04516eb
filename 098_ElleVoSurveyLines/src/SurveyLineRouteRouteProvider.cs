/*
 * Exposes the survey lines held by the survey line service as a route source, exported through
 * MEF. It keeps no list of its own, so the routes always reflect the service's current lines. It
 * identifies itself with a fixed Guid and a localized name.
 */
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Routes;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace ElleVo.SurveyLines
{

    [Export(typeof(IRouteProvider))]
    public class SurveyLineRouteRouteProvider : IRouteProvider, IUniqueName
    {

        private ISurveyLineService surveyLineService;

        [ImportingConstructor]
        private SurveyLineRouteRouteProvider(ISurveyLineService surveyLineService)
        {
            this.surveyLineService = surveyLineService;
        }

        /// <summary>
        /// Reads a new snapshot on each access; the cast requires every SurveyLine to be a Route.
        /// </summary>
        public IEnumerable<Route> Routes => surveyLineService.SurveyLines.Cast<Route>();

        /// <summary>
        /// Fixed so that the provider's identity stays the same between runs.
        /// </summary>
        private static Guid UniqueId = new Guid("2EF0DD35-D1FD-409B-8F2F-CF0F30D416A5");

        public Guid Id => UniqueId;

        public string Name => LocalizedResources.Strings.SurveyLines;

        public string Description => string.Empty;

    }
}
