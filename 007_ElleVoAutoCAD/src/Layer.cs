using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using Autodesk.AutoCAD.DatabaseServices;

using ElleVo.Common.Cad;

namespace ElleVo.AutoCAD
{
	/// <summary>
	/// A layer of an open drawing: its table entry, the ids of the model space entities on it and,
	/// once loaded, those entities converted for display.
	/// </summary>
	public class Layer
	{
		private readonly List<AutoCadEntity> entities = new List<AutoCadEntity>();

		public Layer()
		{
			ObjectIdCollection = new ObjectIdCollection();
		}

		public ObjectId LayerId { get; set; }

		public string Name { get; set; }

		/// <summary>
		/// The layer colour as the drawing gives it.
		/// </summary>
		public Autodesk.AutoCAD.Colors.Color AcColor { get; set; }

		public Color Color { get; set; }

		public bool IsOff { get; set; }

		public bool IsLocked { get; set; }

		public bool IsFrozen { get; set; }

		/// <summary>
		/// Ids of the model space entities on this layer.
		/// </summary>
		public ObjectIdCollection ObjectIdCollection { get; }

		public bool EntitiesLoaded { get; set; }

		/// <summary>
		/// The point subtracted from the layer's coordinates when relative coordinates are used.
		/// </summary>
		public Point Origin { get; set; }

		public IReadOnlyList<AutoCadEntity> Entities => entities;

		public void AddArcEntity(ArcEntity entity) => entities.Add(entity);

		public void AddCircleEntity(CircleEntity entity) => entities.Add(entity);

		public void AddEllipseEntity(EllipseEntity entity) => entities.Add(entity);

		public void AddEllipticalArc(EllipticalArc entity) => entities.Add(entity);

		public void AddLineEntity(LineEntity entity) => entities.Add(entity);

		public void AddPointEntity(PointEntity entity) => entities.Add(entity);

		public void AddPolylineEntity(PolylineEntity entity) => entities.Add(entity);

		public void AddPolygonEntity(PolygonEntity entity) => entities.Add(entity);

		public void AddTextEntity(TextEntity entity) => entities.Add(entity);

		/// <summary>
		/// A display layer with the entities loaded so far (none before the layer is loaded),
		/// fully opaque, visible unless the drawing has it off or frozen.
		/// </summary>
		public CadLayer ToExportLayer()
		{
			var cadLayer = new CadLayer(entities.ToArray())
			{
				Name = Name,
				IsOff = IsOff,
				IsLocked = IsLocked,
				IsFrozen = IsFrozen,
				Color = Color,
				DefaultColor = Color,
				Opacity = 1.0,
				DefaultOpacity = 1.0,
				Origin = Origin,
			};
			cadLayer.Visibility = cadLayer.DefaultVisibility;
			return cadLayer;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
