/*
 * Gives every map in MapCollection a localized "SurveyLines" layer at ZIndex 70, filled by its own
 * SurveyLineLayerManager. This covers maps present at construction and maps added later through
 * OnMapAdded.
 */
using System.Linq;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.SurveyLines.LocalizedResources;

namespace ElleVo.SurveyLines.ViewModels
{
	public class SurveyLinesMapCollectionViewModel : MapCollectionViewModel
	{
		private readonly ISurveyLineService _surveyLineService;

		public SurveyLinesMapCollectionViewModel(ISurveyLineService surveyLineService)
		{
			_surveyLineService = surveyLineService;
			// ToArray snapshots the collection before looping.
			foreach (Map item in MapCollection.Instance.ToArray())
			{
				AddMap(item);
			}
		}

		protected override void OnMapAdded(Map map)
		{
			AddMap(map);
		}

		private void AddMap(Map map)
		{
			MapLayer mapLayer = map.CreateMapLayer(Strings.ResourceManager.GetString("SurveyLines"));
			mapLayer.ZIndex = 70;
			map.AddLayer(mapLayer);
			ViewModels.Add(new SurveyLineLayerManager(_surveyLineService, mapLayer));
		}
	}
}
