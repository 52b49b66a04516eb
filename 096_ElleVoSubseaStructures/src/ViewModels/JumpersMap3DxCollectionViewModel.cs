/*
 * Keeps one jumper view model for each 3DX map in the shared map collection. Within each map, that
 * model owns a "Jumpers" group layer holding one tube per jumper supplied by the jumpers service.
 * The collection's constructor covers the maps that already exist, and OnMapAdded and OnMapRemoved
 * keep mapModels in step, disposing a map's model when the map is removed. Each per-map model
 * loads every jumper the provider holds, then follows JumperAdded and JumperRemoved on the
 * dispatcher. Each per-jumper model draws a TubeControl3DX as a child data layer and replaces it
 * whenever the jumper changes.
 */
using System;
using System.Windows;
using System.Linq;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;

using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Common.Coordinates;
using ElleVo.SubseaStructures.Events;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Lib3D.Models;
using ElleVo.Maps3DX;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.Tubes;
using ElleVo.Maps3DX.ViewModels;
using ElleVo.SubseaStructures.Models;

using Models = ElleVo.Maps3D.Models;
using Application = System.Windows.Application;
using ElleVo.Maps.ViewModels;

namespace ElleVo.SubseaStructures.ViewModels
{
	public class JumpersMap3DxCollectionViewModel : Map3DxCollectionViewModel
	{
		private IJumpersService jumpersService;
		private List<JumpersMap3DxViewModel> mapModels;
		public JumpersMap3DxCollectionViewModel(IJumpersService jumpersService)
		{
			this.jumpersService = jumpersService;
			this.mapModels = new List<JumpersMap3DxViewModel>();
			// Only maps present at construction are handled here; maps added later arrive through
			// OnMapAdded.
			foreach (var map in Map3DxCollection.Instance)
			{
				AddMap(map);				
			}					
		}

		protected override void OnMapAdded(MapControlModel map3D)
		{			
			AddMap(map3D);
		}

		protected override void OnMapRemoved(MapControlModel map3D)
		{
			// The map model is found with == on the MapControlModel. A map whose model failed to
			// build has no entry and is ignored.
			var model = mapModels.FirstOrDefault(i => i.Map3Dx == map3D);

			if (model != null)
			{
				model.Dispose();
				mapModels.Remove(model);
			}
		}

		private void AddMap(MapControlModel map3D)
		{
			// If the per-map model throws during construction, the exception is swallowed and that
			// map simply has no jumpers layer.
			try
			{
				// The service is passed where an IJumpersProvider is expected.
				var mapVm = new JumpersMap3DxViewModel(map3D, jumpersService);
				mapModels.Add(mapVm);
			}
			catch
			{
				// Do Nothing
			}
		}

		public override void Dispose()
		{
			base.Dispose();			
		}

	}
	
	public class JumpersMap3DxViewModel : IDisposable
	{
		/// <summary>
		/// Fixed id for the "Jumpers" group layer, so every map gets its layer under the same id.
		/// </summary>
		private static Guid jumpersGuid = new Guid(@"F67DBED9-C801-4431-9A04-DA9B8451E45D");
		private static string MetrologyFolder = Path.Combine("Shared", "Metrology");
		private static Length JumperDiameter = Length.FromFeet(1.0833333333333333);
		private static Length JumperBendRadius = Length.FromFeet(1.25);

		public JumpersMap3DxViewModel(MapControlModel map3D, IJumpersProvider jumpersProvider)
		{
			
			this.Map3Dx = map3D;
			this.JumpersProvider = jumpersProvider;
			// The returned GroupLayer is the parent of each per-jumper data layer and is disposed
			// in Dispose.
			layer = map3D.AddLayer(jumpersGuid, "Jumpers");
			

			vmList = new List<JumperMap3DxViewModel>();

			activeMaterial = new MaterialGroup();
			activeMaterial.Children.Add(new DiffuseMaterial(Brushes.Silver));
			activeMaterial.Children.Add(new SpecularMaterial(Brushes.Silver, 15));
			activeMaterial.Freeze();

			underTestMaterial = new MaterialGroup();
			underTestMaterial.Children.Add(new DiffuseMaterial(Brushes.Salmon));
			underTestMaterial.Freeze();

			externalTestCompleteMaterial = new MaterialGroup();
			externalTestCompleteMaterial.Children.Add(new DiffuseMaterial(Brushes.Yellow));
			externalTestCompleteMaterial.Freeze();

			testCompleteMaterial = new MaterialGroup();
			testCompleteMaterial.Children.Add(new DiffuseMaterial(Brushes.PaleGreen));
			testCompleteMaterial.Freeze();

			var hpTestMaterial = new MaterialGroup();
			hpTestMaterial.Children.Add(new DiffuseMaterial(Brushes.Red));
			hpTestMaterial.Freeze();

			var lpTestMaterial = new MaterialGroup();
			lpTestMaterial.Children.Add(new DiffuseMaterial(Brushes.Blue));
			lpTestMaterial.Freeze();

			var testModel = ModelHelper.CreateSphere(Length.FromFeet(.5), Colors.Gray);

			hpTestModel = testModel.Content.Clone() as GeometryModel3D;
			hpTestModel.Material = hpTestMaterial;

			lpTestModel = testModel.Content.Clone() as GeometryModel3D;
			lpTestModel.Material = lpTestMaterial;
			// Existing jumpers are loaded before the added and removed handlers are attached.
			LoadJumpers();			
			this.JumpersProvider.JumperAdded += OnJumperAdded;
			this.JumpersProvider.JumperRemoved += OnJumperRemoved;
		}

		/// <summary>
		/// The material to apply to a structure.
		/// </summary>
		private MaterialGroup activeMaterial;
		private MaterialGroup underTestMaterial;
		private MaterialGroup externalTestCompleteMaterial;
		private MaterialGroup testCompleteMaterial;
		private GeometryModel3D hpTestModel;
		private GeometryModel3D lpTestModel;

		public Material GetMaterialFromJumper(Jumper jumper)
		{
			return activeMaterial;
		}

		public MapControlModel Map3Dx { get; private set; }
		IJumpersProvider JumpersProvider { get; }

		/// <summary>
		/// The jumper is looked up again in the provider by Id instead of using e.Jumper. If the
		/// provider no longer holds it, nothing is loaded.
		/// </summary>
		private void OnJumperAdded(object sender, JumperEventArgs e)
		{
			Jumper found = JumpersProvider.Jumpers.FirstOrDefault(i => i.Id == e.Jumper.Id);
			if (found != null)
			{
				try
				{
					// BeginInvoke queues the load on the raising thread's dispatcher and returns
					// without waiting for it.
					Dispatcher.CurrentDispatcher.BeginInvoke(() =>
                    {
                        LoadJumper(found);
                    });
				} catch { }
			}
		}

		private void OnJumperRemoved(object sender, JumperEventArgs e)
		{
			// The per-jumper model is matched by jumper Id. Disposing it and removing it from
			// vmList are queued together as one dispatcher operation.
			var found = vmList.FirstOrDefault(i => i.Jumper.Id == e.Jumper.Id);
			if (found != null)
			{
				try
				{
					Dispatcher.CurrentDispatcher.BeginInvoke(() =>
                    {
                        found.Dispose();
                        vmList.Remove(found);
                    });
				}
				catch { }
			}
			
		}

		GroupLayer layer;
	List<JumperMap3DxViewModel> vmList;
		/// <summary>
		/// Returns true whether or not any jumper loaded; failures are swallowed per jumper in
		/// LoadJumper.
		/// </summary>
		bool LoadJumpers()
		{
			foreach (Jumper jumper in JumpersProvider.Jumpers)
			{
				LoadJumper(jumper);
			}
			return true;
		}

		void LoadJumper(Jumper jumper)
		{
			try
			{
				// A jumper whose view model throws during construction is left out of vmList, so a
				// later removal finds nothing for it.
				var vm = JumperMap3DxViewModel.Create(jumper, layer);
				if (vm != null)
				{
					vmList.Add(vm);
				}

			}
			catch (Exception)
			{
				//do nothing;
			}
		}

		public void Dispose()
		{
			// The provider handlers are detached, the per-jumper view models in vmList are
			// disposed and the group layer is removed.
			this.JumpersProvider.JumperAdded -= OnJumperAdded;
			this.JumpersProvider.JumperRemoved -= OnJumperRemoved;
			// Each per-jumper model unsubscribes from its jumper and disposes its data layer
			// before the list is cleared.
			foreach (var vm in vmList)
			{
				vm.Dispose();
			}
			vmList.Clear();
			layer.Dispose();
		}
	}
}



namespace ElleVo.SubseaStructures.ViewModels
{
	using System.Threading.Tasks;

	/// <summary>
	/// Draws one jumper as a tube on a child data layer of the given group layer. Every Changed
	/// event replaces that data layer with a new one.
	/// </summary>
	public class JumperMap3DxViewModel : IDisposable
	{
		private const string MetrologyFolder = "Shared\\Metrology";
		private readonly GroupLayer _parentGroupLayer;
		/// <summary>
		/// The current child data layer; LoadJumper disposes it before adding its replacement.
		/// </summary>
		private DataLayer _jumperDataLayer = null;
		public static Length JumperDiameter = Length.FromFeet(1.0833333333333333);
		public static Length JumperBendRadius = Length.FromFeet(1.25);

		public static JumperMap3DxViewModel Create(Jumper jumper, GroupLayer parentLayer)
		{			
			return new JumperMap3DxViewModel(jumper, parentLayer);
		}

		public JumperMap3DxViewModel(Jumper jumper, GroupLayer layer)
		{
			_parentGroupLayer = layer;
			Jumper = jumper;
			this.LoadJumper(jumper);
			Jumper.Changed += OnJumperChanged;
		}
		public Jumper Jumper { get; }

		public DataLayer Layer { get; private set; }

		public ElleVo.Maps3D.Lib3D.Controls.ModelControl Map3DxEntity { get; private set; }

		/// <summary>
		/// The task immediately invokes back onto the captured dispatcher, so the tube is built on
		/// that dispatcher's thread. VerifyAccess then throws unless this is the application's own
		/// dispatcher thread, and the check is skipped when Application.Current is null.
		/// </summary>
		public void LoadJumper(Jumper jumper)
		{
			try
			{
				var dispatcher = Dispatcher.CurrentDispatcher;

				Task.Run(() =>
				{

					dispatcher.Invoke(() =>
					{

						var jumperColor = GetColorFromJumperTestState(jumper.TestState);
						Application.Current?.Dispatcher.VerifyAccess();
						// Disposing the previous layer first keeps at most one data layer per
						// jumper under the group.
						_jumperDataLayer?.Dispose();
						// The rounded path is kept in absolute coordinates, and the diameter is
						// given in projected 2D units.
						var tubeControl = new TubeControl3DX(
							_parentGroupLayer.Map.MapControl,
							jumper.Coordinates
								.ToAbsolutePoint3Ds()
								.ToRoundedPath3D(jumper.BendRadius),
							JumperDiameter.Projected2DValue,
							jumperColor);
					
						// A new Guid is used on every load, so each reload adds a layer with a
						// different id.
						_jumperDataLayer = _parentGroupLayer.AddChildDataLayer(
		                Guid.NewGuid(),
		                jumper.Name,
						tubeControl,
		                null,
		                null,
						null);
					});
				});
			}
			catch (Exception)
			{
				// do nothing
			}
		}

		private MaterialGroup connectorMaterial;

		private MaterialGroup ConnectorMaterial
		{
			get
			{
				if (connectorMaterial == null)
				{
					connectorMaterial = new MaterialGroup();

					connectorMaterial.Children.Add(new DiffuseMaterial(new SolidColorBrush(Colors.YellowGreen)));
					connectorMaterial.Children.Add(new SpecularMaterial(new SolidColorBrush(Colors.YellowGreen), 15));
					connectorMaterial.Freeze();
				}

				return connectorMaterial;
			}
		}

		private static Color GetColorFromJumperTestState(JumperTests testState)
		{
			// Every test state maps to white.
			return Colors.White;
		}

		private void OnJumperChanged(object sender, EventArgs e)
		{
			LoadJumper(Jumper);
		}

		public void Dispose()
		{
			// The Changed handler is detached first so that no further loads are scheduled, and
			// then the current data layer is disposed.
			Jumper.Changed -= OnJumperChanged;
			_jumperDataLayer?.Dispose();
		}
	}
}
