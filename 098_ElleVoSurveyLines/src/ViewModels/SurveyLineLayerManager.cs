/*
 * Keeps one entity layer per survey line under a map layer, placing each under a group layer named
 * by the line's Category. Initialize creates layers for the lines already known. The service's
 * Added and Removed events add and remove layers, and each line's Changed event moves its layer
 * when the category changes. The dictionary links each line to its layer view model and is the
 * lookup for removal and moves.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.SurveyLines.Models;

namespace ElleVo.SurveyLines.ViewModels
{
	internal class SurveyLineLayerManager : MapLayerViewModel
	{
		private readonly ISurveyLineService _surveyLinesProvider;

		private readonly MapLayer _mapLayer;

		private readonly Dictionary<SurveyLine, SurveyLineEntityLayerViewModel> _surveyLineLayers = new Dictionary<SurveyLine, SurveyLineEntityLayerViewModel>();

		public SurveyLineLayerManager(ISurveyLineService surveyLinesProvider, MapLayer mapLayer)
			: base(mapLayer)
		{
			_surveyLinesProvider = surveyLinesProvider;
			_mapLayer = mapLayer;
			Initialize();
			_surveyLinesProvider.SurveyLineAdded += OnSurveyLineAdded;
			_surveyLinesProvider.SurveyLineRemoved += OnSurveyLineRemoved;
		}

		private void Initialize()
		{
			foreach (IGrouping<string, SurveyLine> item in from i in _surveyLinesProvider.SurveyLines
				group i by i.Category)
			{
				MapLayer parent = _mapLayer.GetOrCreateGroupLayer(item.Key);
				foreach (SurveyLine item2 in item)
				{
					AddSurveyLineLayer(item2, parent);
				}
			}
		}

		private void AddSurveyLineLayer(SurveyLine surveyLine, MapLayer parent)
		{
			// Creation runs on the dispatcher thread; adding the same line twice makes
			// Dictionary.Add throw.
			currentDispatcher.InvokeIfRequired(delegate
			{
				MapEntityLayer mapEntityLayer = parent.CreateEntityLayer(surveyLine.Name, surveyLine.Id);
				parent.AddLayer(mapEntityLayer);
				SurveyLineEntityLayerViewModel surveyLineEntityLayerViewModel = new SurveyLineEntityLayerViewModel(surveyLine, mapEntityLayer);
				_surveyLineLayers.Add(surveyLine, surveyLineEntityLayerViewModel);
				// Per-line Changed subscription is what lets a category change move the layer.
				surveyLine.Changed += OnSurveyLineChanged;
			});
		}

		private void OnSurveyLineAdded(object sender, EventArgs<SurveyLine> e)
		{
			MapLayer parent = _mapLayer.GetOrCreateGroupLayer(e.Value.Category);
			AddSurveyLineLayer(e.Value, parent);
		}

		private void OnSurveyLineRemoved(object sender, EventArgs<SurveyLine> e)
		{
			// The handler is detached first, even when no layer is tracked for the line.
			e.Value.Changed -= OnSurveyLineChanged;
			SurveyLineEntityLayerViewModel value;
			if (!_surveyLineLayers.TryGetValue(e.Value, out value))
			{
				return;
			}
			MapLayer parentLayer = value.EntityLayer.ParentLayer;
			// Only a layer still attached to a parent is removed and disposed; the emptied group
			// tree is then pruned.
			if (parentLayer != null)
			{
				parentLayer.RemoveLayer(value.EntityLayer, shouldDispose: true);
				_surveyLineLayers.Remove(e.Value);
				value.Dispose();
				parentLayer.RemoveMapLayerTreeIfEmpty();
			}
		}

		private void OnSurveyLineChanged(object sender, System.EventArgs e)
		{
			if (!(sender is SurveyLine key))
			{
				return;
			}
			if (!_surveyLineLayers.TryGetValue(key, out var value))
			{
				return;
			}
			MapLayer parentLayer = value.EntityLayer.ParentLayer;
			if (parentLayer != null)
			{
				// A parent name that no longer matches the category moves the layer to that
				// category's group and prunes the old group if it became empty.
				if (value.EntityLayer.ParentLayer.LayerName != key.Category)
				{
					MapLayer parent = _mapLayer.GetOrCreateGroupLayer(key.Category);
					value.EntityLayer.ChangeParent(parent);
					parentLayer.RemoveMapLayerTreeIfEmpty();
				}
			}
		}

		public override void Dispose()
		{
			// Detaches from the service and from every tracked line before base disposal.
			_surveyLinesProvider.SurveyLineAdded -= OnSurveyLineAdded;
			_surveyLinesProvider.SurveyLineRemoved -= OnSurveyLineRemoved;
			foreach (KeyValuePair<SurveyLine, SurveyLineEntityLayerViewModel> surveyLineLayer in _surveyLineLayers)
			{
				surveyLineLayer.Key.Changed -= OnSurveyLineChanged;
			}
			base.Dispose();
		}
	}
}
