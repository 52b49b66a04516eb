/*
 * Exported through MEF as the INetworkServiceClientFactory, this factory gets the survey line
 * service once through its importing constructor. Each call pairs that service with the given web
 * service controller and returns a new survey lines network client.
 */
using System.ComponentModel.Composition;
using ElleVo.NetworkService.Models;

namespace ElleVo.SurveyLines.NetworkServices
{
    [Export(typeof(INetworkServiceClientFactory))]
    internal class NetworkServiceClientFactory
        : INetworkServiceClientFactory
    {
        private ISurveyLineService surveyLineService;

        [ImportingConstructor]
        public NetworkServiceClientFactory(ISurveyLineService surveyLineService)
        {
            this.surveyLineService = surveyLineService;
        }

        public INetworkServiceClient CreateNetworkServiceClient(IWebServiceController networkDataService)
        {
            return new SurveyLinesNetworkServiceClient(surveyLineService, networkDataService);
        }
    }
}
