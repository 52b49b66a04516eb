/*
 * A map layer that draws one labeled asterisk for an observation source of 2D geographic
 * observations, coloured from a calculation's brush. The constructor chooses a label, builds the
 * symbol and adds it to the layer. UpdateLayer then moves the symbol to the source's corrected
 * current position and enlarges it while the source is active. Label visibility is stored as
 * whether the label brush is transparent, and the Color setter keeps the stroke and a visible
 * label the same colour. The layer serializes as an ObservationSource element with the source's Id
 * and Name and its own visibility.
 */
using ElleVo.Calculations.Models;
using ElleVo.Common.Extensions;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.NavViewCore.Observations;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.Calculations.ViewModels
{
	[DisplayName("Source")]
	class ObservationGeograhic2DSourceMapEntityLayerViewModel : MapEntityLayerViewModel
	{
		ObservationSource<Geographic2DObservation> observationSource;
		SolidColorBrush calculationBrush;
		MapLabeledSymbolEntity symbolEntity;

		internal const string SerializationName = "ObservationSource";

		public ObservationGeograhic2DSourceMapEntityLayerViewModel(MapEntityLayer entityLayer, ObservationSource<Geographic2DObservation> observationSource, SolidColorBrush calculationBrush, XElement configElement = null)
			: base(entityLayer)
		{
			// Only the Visible attribute is read here, and it defaults to true when absent.
			if (configElement != null)
				FromXElement(configElement);

			this.calculationBrush = calculationBrush;

			string label = observationSource.Name;

			try
			{
				// For real-time strategies the label becomes the name of the data source one level
				// below the root of its parent chain.
				if (observationSource != null && observationSource.ObservationStrategy is ElleVo.NavViewCore.Observations.RealTimeObservationStrategy<ElleVo.NavViewCore.Observations.Geographic2DObservation>)
				{
					var observationStrategy = observationSource.ObservationStrategy as ElleVo.NavViewCore.Observations.RealTimeObservationStrategy<ElleVo.NavViewCore.Observations.Geographic2DObservation>;

					if (observationStrategy != null)
					{
						var dataSource = observationStrategy.DataSource;

						if (dataSource != null)
						{
							DataSource parent = dataSource.Parent;

							// Example: for the chain Sensor, Device, Root, the loop steps once to
							// Device and stops because Root has no parent, so the label is
							// "Device". If the source has no parent, or its parent is the root,
							// its own name is used.
							while (parent != null && parent.Parent != null)
							{
								dataSource = dataSource.Parent;
								parent = dataSource.Parent;
							}

							if (dataSource != null)
							{
								label = dataSource.Name;
							}
							else
							{
								label = observationSource.Name;
							}
						}
						else
						{
							label = observationSource.Name;
						}
					}
					else
					{
						label = observationSource.Name;
					}
				}
				else
				{
					// Other strategies use the second-to-last '/'-separated segment of the source
					// name, so "a/b/c" gives "b". A name without '/' stays unchanged.
					string[] splitParts = label.Split('/');
					var count = splitParts.Count();

					if (count - 2 >= 0)
					{
						label = splitParts[count - 2];
					}
				}
			}
			catch
			{
				// Any failure while resolving the label falls back to the source name.
				label = observationSource.Name;
			}


			// Stroke and label get their own brushes built from the calculation colour, so later
			// Color changes do not touch the calculation's brush.
			symbolEntity = new MapLabeledSymbolEntity(entityLayer.Map, null, this)
			{
				Label = label,
				SymbolType = EntitySymbolType.Asterisk,
				SymbolSize = 3.5,
				Stroke = new SolidColorBrush(calculationBrush.Color),
				LabelBrush = new SolidColorBrush(calculationBrush.Color),
				LabelPosition = PositionOrigin.BottomRight,
				TextPosition = PositionOrigin.BottomLeft,
				LabelMinimumScale = 0.4,
				UniqueName = observationSource
			};

			entityLayer.AddVisual(symbolEntity);

			this.observationSource = observationSource;
		}

		[DisplayName("Label Visibility")]
		public bool LabelVisibility
		{
			get
			{
				// The label counts as visible when its brush is neither null nor the shared
				// Transparent brush.
				return symbolEntity != null && symbolEntity.LabelBrush != null && symbolEntity.LabelBrush != Brushes.Transparent;
			}

			set
			{
				if (value == true)
				{
					// Showing the label again restores its colour from the current stroke.
					if (symbolEntity != null)
						symbolEntity.LabelBrush = new SolidColorBrush(symbolEntity.Stroke.Color);
				}
				else
				{
					if (symbolEntity != null)
						symbolEntity.LabelBrush = Brushes.Transparent;
				}

				symbolEntity.Render();
			}
		}

		[DisplayName("Color")]
		public Color Color
		{
			get
			{
				return symbolEntity.Stroke.Color;
			}

			set
			{
				if (symbolEntity != null)
				{
					symbolEntity.Stroke = new SolidColorBrush(value);

					// The label is recoloured only when visible, so a hidden label stays
					// transparent.
					if (LabelVisibility)
						symbolEntity.LabelBrush = new SolidColorBrush(value);

					symbolEntity.Render();
				}
			}
		}

		override public void UpdateLayer()
		{
			// Hidden layers skip all updates, so the symbol keeps its last position and size until
			// the layer is shown again.
			if (this.entityLayer.Visibility != Visibility.Visible)
				return;

			var observationSource = this.observationSource;

			var d = Application.Current.Dispatcher;

			if (observationSource != null)
			{
				if (observationSource.CurrentObservation != null && observationSource.CurrentObservation.Corrected != null)
				{
					Geographic2DObservation geographic2DObservation = observationSource.CurrentObservation.Corrected;

					// The position changes only when a corrected observation exists and is valid;
					// otherwise the symbol stays where it was. This runs on the calling thread,
					// while the size change is queued to the UI thread without waiting.
					if (geographic2DObservation.Geographic2D.IsValid)
						symbolEntity.Origin = Projection.ProjectToMap(geographic2DObservation.Geographic2D);
				}

				d.InvokeWithoutBlocking(() =>
				{
					if (observationSource.IsActive)
					{
						// Active sources are drawn at size 10, full opacity and thickness 4.
						// Inactive sources return to the constructor's size 3.5, with opacity 0.75
						// and thickness 1.
						symbolEntity.SymbolSize = 10;
						symbolEntity.Opacity = 1.0;
						symbolEntity.Thickness = 4;
					}
					else
					{
						symbolEntity.SymbolSize = 3.5;
						symbolEntity.Opacity = 0.75;
						symbolEntity.Thickness = 1;
					}
				});
			}
		}

		public override XName XName
		{
			get
			{
				return SerializationName;
			}
		}

		public override XElement ToXElement(XName name)
		{
			// The element is named by XName, that is ObservationSource, whatever name is passed
			// in.
			return new XElement
			(
				XName,
				new XAttribute("Id", observationSource.Id),
				new XAttribute("Name", observationSource.Name),
				new XAttribute("Visible", Visible)
			);
		}

		public override void FromXElement(XElement element)
		{
			if (element == null)
				return;

			base.FromXElement(element);

			if (element != null)
			{
				Visible = ((bool?)element.Attribute("Visible")).GetValueOrDefault(true);
			}
		}

		public override void Dispose()
		{
			base.Dispose();
		}
	}
}
