/*
 * Network client for survey lines. When the client is enabled, load creates a sync service,
 * attaches its handlers and registers it as a data link. Unload reverses those steps and drops the
 * instance, and both methods finish synchronously with a completed task.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Common.Helpers;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.SurveyLines.NetworkServices
{
    internal class SurveyLinesNetworkServiceClient: WebNetworkServiceClient
    {
        private static readonly Guid ServiceId = new Guid("925ED733-2FB0-434B-8D8A-4E4882C7C781");
        private const string ServiceName = "Survey Lines";
        private const string ServiceDescription = "Survey lines network service client";

        private readonly ISurveyLineService surveyLineService;
        private SurveyLineSyncService surveyLineSyncService;

        public SurveyLinesNetworkServiceClient(ISurveyLineService surveyLineService, IWebServiceController navViewNetworkDataService)
            : base(new UniqueName(ServiceId, ServiceName, ServiceDescription), navViewNetworkDataService)
        {
            this.surveyLineService = surveyLineService;
        }

        public override Task LoadAsync()
        {
            if (IsEnabled)
            {
                // IsEnabled is checked only at load, so a disabled client has no link and unload
                // has nothing to undo.
                surveyLineSyncService = new SurveyLineSyncService(surveyLineService, WebServiceController);
                surveyLineSyncService.Load();
                AddDataLink(surveyLineSyncService);
            }
            return Task.CompletedTask;
        }

        public override Task UnloadAsync()
        {
            // The null check makes unload a no-op when load created nothing or unload has already
            // run.
            if (surveyLineSyncService != null)
            {
                surveyLineSyncService.Unload();
                RemoveDataLink(surveyLineSyncService);
                surveyLineSyncService = null;
            }
            return Task.CompletedTask;
        }
    }
}
