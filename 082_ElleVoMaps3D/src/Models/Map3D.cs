/*
 * Holds one 3D map scene: the LOD control container shown in a HelixViewport3D, a tree of layers
 * under Root, saved camera settings, and the camera navigation that drives level-of-detail
 * updates. HelixViewport3D must be assigned before LoadConfig, which attaches the container to the
 * viewport and reads the XML config. The parsed config stays in ConfigElement so that layers
 * created later by CreateLayer or AddLevel can pick up their saved settings. OnLoaded starts a
 * background loop that polls the camera through the viewport's Dispatcher and calls
 * UpdateVisibility when the view changes. Dispose writes the config back and ends that loop by
 * setting isDisposed.
 */
namespace ElleVo.Maps3D.Models
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Threading;
	using System.Windows;
using System.Windows.Media.Media3D;
	using System.Windows.Threading;
	using System.Xml.Linq;
	using ElleVo.Maps3D.Lib3D.Controls;
	using ElleVo.Maps3D.Mouse3D;
	using ElleVo.Maps3D.ViewModels;
	using ElleVo.Geodetics.Extensions;
	using ElleVo.Maps3D.Lib3D.Core;
	using Caliburn.Micro;
	using ElleVo.Geodetics;
	using ElleVo.Maps3D.Tools;
	using ElleVo.Common.ViewModel;
	using HelixToolkit.Wpf;
	using ElleVo.Common.Events;
	using ElleVo.Common.Units;
	using ElleVo.Common.Extensions;
	using ElleVo.Common.Coordinates;
	using Point3D = System.Windows.Media.Media3D.Point3D;
	using Vector3D = System.Windows.Media.Media3D.Vector3D;


	public class Map3D : BindableObject, IHave3D, IDisposable
	{
		/// <summary>
		/// Multiplies a model's bounding sphere radius to get the zoom distance in LookAt.
		/// </summary>
		private const int ZoomFactor = 10;
		private const double Mouse3DTranslationFactor = 10.0;
		private const double Mouse3DRotationFactor = 1.0;
		/// <summary>
		/// Last camera state accepted by the RunScene loop; UpdateFrustum compares the live camera
		/// against these to detect a change.
		/// </summary>
		private Point3D lastCameraPosition;
		private Matrix3D lastCameraTransform;
		private Guid loadId;
		private bool showSelectionTree;
		private LodControlBase selectedItem;
		/// <summary>
		/// Set by ForceUpdate; makes RunScene rerun visibility even when the camera has not moved,
		/// and is cleared only after a valid update.
		/// </summary>
		private bool forceUpdate;
		private Point3D? prevLookAt;
		private SpaceNavigator spaceNavigator;
		/// <summary>
		/// True only when the SpaceNavigator was built without throwing; OnLoaded checks it before
		/// attaching the camera controller.
		/// </summary>
		private bool spaceNavigatorInitialized;
		/// <summary>
		/// Read by the RunScene thread as its stop condition.
		/// </summary>
		private bool isDisposed;

		public Map3D()
		{
			Id = Guid.NewGuid();
			loadId = Guid.Empty;

			// The container and Root must exist before widgets are created, since WidgetsLayer
			// receives this map.
			LodControlsContainer = new LodControlsContainer();

			Root = new System.Collections.ObjectModel.ObservableCollection<LodControlBase>();

			Geodesy.WorkingGeodeticsChanged += OnWorkingGeodeticsChanged;

			// Builds ProjectCenter here, because Add and LookAt transform points with it.
			UpdateProjectCenterTransform();

			WidgetsLayer = new WidgetsLayer(this);
			AddWidget(IoC.GetAll<IWidget>().ToArray());

			ShowSelectionTree = true;

			// Exceptions from setting up the navigator are swallowed, so the map still works
			// without the device and spaceNavigatorInitialized stays false.
			try
			{
				InitializeSpaceNavigator();
			}
			catch (Exception)
			{
			}
		}

		#region Properties

		public Guid Id { get; internal set; }

		internal string ConfigFilePath { get; set; }

		internal HelixViewport3D HelixViewport3D { get; set; }

		internal LodControlsContainer LodControlsContainer { get; private set; }

		internal bool LoadSqlDbTerrain { get; set; }

		public TranslateTransform3D ProjectCenter { get; set; }

		public System.Collections.ObjectModel.ObservableCollection<LodControlBase> Root { get; set; }

		public bool FreeZAxisRotation { get; set; }

		public XElement ConfigElement { get; private set; }

		/// <summary>
		/// Only direct children of the container that are LodControlBase and report IsFollowable.
		/// </summary>
		public IEnumerable<LodControlBase> FollowableItems => LodControlsContainer.Children.Where(s => s is LodControlBase && ((LodControlBase)s).IsFollowable).Select(s => s as LodControlBase);

		public bool ShowSelectionTree
		{
			get => showSelectionTree;
			set
			{
				showSelectionTree = value;
				OnPropertyChanged(nameof(ShowSelectionTree));
			}
		}

		public Point3D CameraPosition
		{
			get => lastCameraPosition;
		}

		public Matrix3D CameraTransform
		{
			get => lastCameraTransform;
		}

		public Frustum Frustum { get; private set; }

		public ToolsLayer ToolsLayer { get; set; }

		public void AddTool(params Tool[] items)
		{
			ToolsLayer.AddTool(items);
		}

		public WidgetsLayer WidgetsLayer { get; set; }

		public void AddWidget(params IWidget[] items)
		{
			WidgetsLayer.AddWidget(items);
		}

		internal LodControlBase SelectedItem
		{
			get => selectedItem;
			// Picking a different item stops following, and the LookAt call with updateDist true
			// both re-aims and re-zooms the camera.
			set
			{
				selectedItem = value;
				if (selectedItem != FollowedItem)
				{
					FollowedItem = null;
				}
				LookAt(true, true);
			}
		}
		#endregion Properties

		public void SaveConfig(XElement xElement = null)
		{
			// Saving is skipped silently when no path is set or its folder does not exist.
			if (string.IsNullOrWhiteSpace(ConfigFilePath))
				return;

			if (!System.IO.Directory.Exists(new FileInfo(ConfigFilePath).Directory.FullName))
				return;

			try
			{
				var document = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XComment("Meridian Map"));

				// ToXElement catches its own errors and can return null, which is why the extra
				// element is only added to a non-null result.
				ConfigElement = ToXElement("Config");

				if (xElement != null && ConfigElement != null)
				{
					ConfigElement.Add(xElement);
				}

				document.Add(ConfigElement);

				// Writes to a .tmp file first and then replaces or moves it into place, so a
				// failed write leaves any existing config file as it was.
				document.Save(ConfigFilePath + ".tmp");
				if (File.Exists(ConfigFilePath)) File.Replace(ConfigFilePath + ".tmp", ConfigFilePath, null); else File.Move(ConfigFilePath + ".tmp", ConfigFilePath);
			}
			catch (Exception ex)
			{
				Trace.WriteLine($"Failed to save map: {ex.Message}");
			}
		}

		public void LoadConfig()
		{
			// Attaches the container to the viewport even when no config file exists, so
			// LoadConfig must run exactly once after HelixViewport3D is set.
			HelixViewport3D.Children.Add(LodControlsContainer);

			var configPathFile = ConfigFilePath;

			if (!File.Exists(configPathFile))
			{
				return;
			}

			try
			{
				var root = XDocument.Load(configPathFile);
				var xconfig = root.Element("Config");
				if (xconfig != null)
					FromXElement(xconfig);
			}
			catch (Exception ex)
			{
				Trace.WriteLine($"Failed to load Map configuration file: {ex.Message}");
			}
		}

		/// <summary>
		/// Builds the config element from the Id, the LoadSqlDbTerrain flag, the live camera
		/// position, up and look vectors, and the Layers tree from Root; returns null if building
		/// the first element fails.
		/// </summary>
		internal XElement ToXElement(XName name)
		{
			XElement xMap = null;

			try
			{
				xMap = new XElement(name, new XAttribute("Id", Id));

				xMap.Add(new XElement("LoadSqlDbTerrain", LoadSqlDbTerrain));

				var xCamera = new XElement("LastCamera");

				var xPosition = new XElement("Position",
					new XAttribute("X", HelixViewport3D.Camera.Position.X),
					new XAttribute("Y", HelixViewport3D.Camera.Position.Y),
					new XAttribute("Z", HelixViewport3D.Camera.Position.Z));

				var xUp = new XElement("UpVector",
					new XAttribute("X", HelixViewport3D.Camera.UpDirection.X),
					new XAttribute("Y", HelixViewport3D.Camera.UpDirection.Y),
					new XAttribute("Z", HelixViewport3D.Camera.UpDirection.Z));

				var xLook = new XElement("LookVector",
					new XAttribute("X", HelixViewport3D.Camera.LookDirection.X),
					new XAttribute("Y", HelixViewport3D.Camera.LookDirection.Y),
					new XAttribute("Z", HelixViewport3D.Camera.LookDirection.Z));

				xCamera.Add(xPosition);
				xCamera.Add(xUp);
				xCamera.Add(xLook);

				xMap.Add(xCamera);

				var xLayers = new XElement("Layers");

				foreach (var level in Root)
				{
					ToLayers(level, xLayers);
				}

				xMap.Add(xLayers);
			}
			catch (Exception ex)
			{
				Trace.WriteLine($"Failed to serialize Map3D configuration: {ex.Message}");
			}

			return xMap;
		}

		/// <summary>
		/// LayerControl nodes become nested Layer elements holding their children; ModelControl and
		/// TerrainControl nodes write nothing themselves, and their children are added to the
		/// current parent element instead, flattening them one level up.
		/// </summary>
		private void ToLayers(LodControlBase control, XElement xRoot)
		{
			if (control is LayerControl)
			{
				var xlc = (control as LayerControl).ToXElement("Layer");

				if (control.DisplayChildren != null && control.DisplayChildren.Any())
				{
					foreach (var child in control.DisplayChildren)
					{
						ToLayers(child, xlc);
					}
				}

				xRoot.Add(xlc);
			}

			else if (control is ModelControl || control is TerrainControl)
			{
				if (control.DisplayChildren != null && control.DisplayChildren.Any())
				{
					foreach (var child in control.DisplayChildren)
					{
						ToLayers(child, xRoot);
					}
				}
			}
		}
		private void FromXElement(XElement xElement)
		{
			try
			{
				if (xElement != null)
				{
					// A missing LoadSqlDbTerrain element gives null, which defaults the flag to
					// true.
					var temp = (bool?)xElement.Element("LoadSqlDbTerrain");

					LoadSqlDbTerrain = temp.GetValueOrDefault(true);

					var xcamera = xElement.Element("LastCamera");
					if (xcamera != null)
					{
						var xposition = xcamera.Element("Position");
						if (xposition != null)
						{
							// A missing X, Y or Z attribute makes the cast throw; the outer catch
							// then skips the remaining camera values and leaves ConfigElement
							// unset.
							double x1 = (double)xposition.Attribute("X");
							double y1 = (double)xposition.Attribute("Y");
							double z1 = (double)xposition.Attribute("Z");

							// Any coordinate that is invalid, for example NaN, resets the whole
							// position to the origin instead of applying a partial value.
							if (x1.IsInValid() || y1.IsInValid() || z1.IsInValid())
							{
								Trace.WriteLine($"Camera Position corrupt in xml file, reverted to 0,0,0");
								HelixViewport3D.Camera.Position = new Point3D();
							}
							else
							{
								HelixViewport3D.Camera.Position = new Point3D(x1, y1, z1);
							}
						}

						var xup = xcamera.Element("UpVector");
						if (xup != null)
						{
							double x1 = (double)xup.Attribute("X");
							double y1 = (double)xup.Attribute("Y");
							double z1 = (double)xup.Attribute("Z");

							if (x1.IsInValid() || y1.IsInValid() || z1.IsInValid())
							{
								Trace.WriteLine($"Camera UpVector corrupt in xml file, reverted to 0,0,0");
								HelixViewport3D.Camera.UpDirection = new Vector3D(0, 0, 0);
							}
							else
							{
								HelixViewport3D.Camera.UpDirection = new Vector3D(x1, y1, z1);
							}
						}

						var xlook = xcamera.Element("LookVector");
						if (xlook != null)
						{
							double x1 = (double)xlook.Attribute("X");
							double y1 = (double)xlook.Attribute("Y");
							double z1 = (double)xlook.Attribute("Z");

							if (x1.IsInValid() || y1.IsInValid() || z1.IsInValid())
							{
								Trace.WriteLine($"Camera LookVector corrupt in xml file, reverted to 0,0,0");
								HelixViewport3D.Camera.LookDirection = new Vector3D(0, 0, 0);
							}
							else
							{
								HelixViewport3D.Camera.LookDirection = new Vector3D(x1, y1, z1);
							}
						}
					}

					// Kept so that ConfigureLayer can apply per-layer settings to layers created
					// after loading.
					ConfigElement = xElement;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine($"Failed to deserialize Map3D configuration: {ex.Message}");
			}
		}

		/// <summary>
		/// First looks for a top-level Layer whose Name equals the layer's DisplayName. If none
		/// matches and the layer has a parent, it searches Layer elements nested one level down for
		/// a Parent attribute equal to the parent's DisplayName, applying the first such match
		/// found inside each top-level Layer.
		/// </summary>
		private void ConfigureLayer(LayerControl layer)
		{
			if (ConfigElement == null || layer == null)
				return;

			var xLayers = ConfigElement.Element("Layers");
			if (xLayers != null)
			{
				var xlcontrols = xLayers.Elements("Layer");
				if (xlcontrols != null)
				{
					var loaded = false;

					foreach (var xlcontrol in xlcontrols)
					{
						var name = (string)xlcontrol.Attribute("Name");
						if (!string.IsNullOrEmpty(name) && name == layer.DisplayName)
						{
							layer.FromXElement(xlcontrol);
							loaded = true;
							break;
						}
					}

					// Dynamic additions from Models and Terrains in xml

					if (!loaded && layer.Parent != null)
					{
						foreach (var xlcontrol in xlcontrols)
						{
							var xlayers = xlcontrol.Elements("Layer");
							if (xlayers != null && xlayers.Any())
							{
								foreach (var xlayer in xlayers)
								{
									var parent = (string)xlayer.Attribute("Parent");
									if (!string.IsNullOrEmpty(parent) && parent == layer.Parent.DisplayName)
									{
										layer.FromXElement(xlayer);
										break;
									}
								}
							}
						}
					}
				}
			}
		}

		public void OnLoaded()
		{
			// Requires HelixViewport3D, because the navigator is attached to its CameraController.
			if (spaceNavigatorInitialized)
			{
				AttachViewToSpaceNavigator();
			}

			RunScene();
		}

		/// <summary>
		/// Starts a new thread that loops until Dispose. Each pass reads the camera on the
		/// viewport's Dispatcher at Background priority, since WPF camera objects belong to that
		/// thread. When nothing changed and no update was forced, it sleeps 50 ms; otherwise it
		/// stores the camera state and recomputes LOD visibility off the UI thread.
		/// </summary>
		private void RunScene()
		{
			var thread = new Thread(() =>
			{
				while (!isDisposed)
				{
					var cameraPosition = new Point3D();
					var update = false;
					var cameraTransform = Matrix3D.Identity;
					HelixViewport3D.Dispatcher.InvokeIfRequired(() =>
					{
						UpdateFrustum(out cameraPosition, out cameraTransform, out update);
					}, DispatcherPriority.Background);

					if (!update && !forceUpdate)
					{
						Thread.Sleep(50);
						continue;
					}

					// An invalid position is not stored, so the next pass sees a change again and
					// retries; forceUpdate also stays set.
					if (cameraPosition.X.IsValid() && cameraPosition.Y.IsValid() && cameraPosition.Z.IsValid())
					{
						lastCameraPosition = cameraPosition;
						lastCameraTransform = cameraTransform;

						LodControlsContainer.UpdateVisibility(cameraPosition, cameraTransform);

						forceUpdate = false;
					}

					// Yields the thread slice without pausing, so consecutive changes are handled
					// as fast as the dispatcher allows.
					Thread.Sleep(0);
				}
			});

			thread.Start();
		}

		public void ForceUpdate()
		{
			forceUpdate = true;
		}

		/// <summary>
		/// Invalid coordinates are replaced by 0 before comparing. update is true, and the Frustum
		/// is rebuilt from the camera transform, only when the position or transform differs from
		/// what RunScene last stored.
		/// </summary>
		private void UpdateFrustum(out Point3D cameraPosition, out Matrix3D cameraTransform, out bool update)
		{
			update = false;
			cameraPosition = HelixViewport3D.Camera.Position;

			if (cameraPosition.X.IsInValid()) cameraPosition.X = 0;
			if (cameraPosition.Y.IsInValid()) cameraPosition.Y = 0;
			if (cameraPosition.Z.IsInValid()) cameraPosition.Z = 0;

			cameraTransform = Viewport3DHelper.GetCameraTransform(HelixViewport3D.Viewport);

			if (lastCameraPosition != cameraPosition || lastCameraTransform != cameraTransform)
			{
				Frustum = new Frustum(cameraTransform);
				update = true;
			}
		}

		#region Map3D Content Methods

		public LayerControl CreateLayer(string name)
		{
			// Returns null for a null or empty name; otherwise the new layer becomes a top-level
			// entry of Root and receives any saved settings.
			if (string.IsNullOrEmpty(name))
				return null;

			var layer = Map3DEntityFactory.Create(name, this, false, false);
			Root.Add(layer);
			ConfigureLayer(layer);
			return layer;
		}

		public LayerControl AddLevel(string name, LodControlBase parent, bool simple = false, bool notLabel = false)
		{
			if (parent != null)
			{
				// Parent is set before ConfigureLayer, because its fallback match reads
				// layer.Parent.DisplayName. With a null parent nothing is created and null is
				// returned.
				var map3DEntity = Map3DEntityFactory.Create(name, this, simple, notLabel);
				parent.DisplayChildren.Add(map3DEntity);
				map3DEntity.Parent = parent;
				ConfigureLayer(map3DEntity);
				return map3DEntity;
			}

			return null;
		}

		public void Add(LodControlBase parentLevel, LodControlBase map3DEntity)
		{
			try
			{
				// A model without a group transform gets rotated by minus its heading about the Z
				// axis, then translated to its projected point shifted by ProjectCenter; in a
				// Transform3DGroup the rotation applies first.
				if (map3DEntity is ModelControl && !(map3DEntity.Transform is Transform3DGroup))
				{
					var group = new Transform3DGroup();
					group.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1),
						-map3DEntity.Heading.DecimalDegrees)));

					var position = ProjectCenter.Transform(map3DEntity.ProjectedPoint3D);

					group.Children.Add(new TranslateTransform3D((Vector3D)position));
					map3DEntity.Transform = group;
				}

				map3DEntity.Parent = parentLevel;

				// Terrain is inserted at index 0, so terrains come before other children in the
				// container's order.
				if (map3DEntity is TerrainControl)
					LodControlsContainer.Children.Insert(0, map3DEntity);
				else
					LodControlsContainer.Children.Add(map3DEntity);

				if (parentLevel.DisplayChildren != null)
				{
					parentLevel.DisplayChildren.Add(map3DEntity); // Parent Layer
				}

				if (map3DEntity.Parent is LayerControl)
				{
					(map3DEntity.Parent as LayerControl).SetLabelVisibility(map3DEntity);
				}
			}
			catch (Exception)
			{
			}

			// Called even if adding failed, because exceptions above are swallowed; with the
			// default arguments it refocuses on the current selection or nudges the camera.
			LookAt();
		}

		public void Remove(Guid Id)
		{
			// Removes every container child with a matching Id, and also removes it from its
			// parent's DisplayChildren.
			IEnumerable<Visual3D> childRemove = LodControlsContainer.Children.Where(i => (i as LodControlBase).Id == Id);
			if (childRemove != null && childRemove.Count() > 0)
			{
				for (int i = childRemove.Count() - 1; i >= 0; i--)
				{
					var c = childRemove.ElementAt(i) as LodControlBase;
					if (c == null)
						break;

					LodControlsContainer.Children.Remove(c);
					if (c.Parent != null && c.Parent.DisplayChildren != null)
					{
						c.Parent.DisplayChildren.Remove(c);
					}
				}
			}
		}

		public void Remove(LodControlBase item)
		{
			LodControlsContainer.Children.Remove(item);
			if (item.Parent != null)
			{
				item.Parent.DisplayChildren.Remove(item);
			}
		}

		/// <summary>
		/// Returns null, not an empty list, when the model list is missing or contains no non-null
		/// models.
		/// </summary>
		public List<Guid> GetModelIdList()
		{
			if (LodControlsContainer.ModelControlList == null)
				return null;

			var idList = LodControlsContainer.ModelControlList
				.Where(i => i != null)
				.Select(i => i.Id).ToList();

			if (idList.Count <= 0)
				return null;

			return idList;
		}

		#endregion Map3D Content Methods

		#region 3D Navigation

		private Vehicle3DModel follosedItem;

		private IProjectedCrs projectedCrs;

		public Vehicle3DModel FollowedItem
		{
			get => follosedItem;
			set
			{
				// Moves the PositionUpdated subscription from the old item to the new one, so at
				// most one followed item drives the camera.
				if (follosedItem != value)
				{
					if (follosedItem != null)
					{
						follosedItem.PositionUpdated -= OnFollowedPositionUpdated;
					}

					follosedItem = value;

					if (follosedItem != null)
					{
						follosedItem.PositionUpdated += OnFollowedPositionUpdated;
					}
				}
			}
		}

		private void OnFollowedPositionUpdated(object sender, ElleVo.Common.Events.EventArgs<Vector3D> e)
		{
			// Shifts the camera by the same delta the followed item moved, keeping its offset from
			// the item.
			HelixViewport3D.Camera.Position += e.Value;
		}

		public bool IsFollowing => FollowedItem != null;

		/// <summary>
		/// With useModel and a selected non-layer item, it aims the camera at that item; otherwise,
		/// or after aiming at a leaf, it shifts camera X by a random amount in [0,1). This usually
		/// makes UpdateFrustum see a new position, so RunScene recomputes visibility.
		/// </summary>
		internal void LookAt(bool useModel = true, bool updateDist = false, int animateTime = 500)
		{
			LodControlBase model = null;

			try
			{
				if (useModel && selectedItem != null && !(selectedItem is LayerControl))
				{
					model = SelectedItem;

					try
					{
						if (HelixViewport3D.Camera.Position.X.IsInValid() ||
							HelixViewport3D.Camera.Position.Y.IsInValid() ||
							HelixViewport3D.Camera.Position.Z.IsInValid())
							HelixViewport3D.Camera.Position = new Point3D();

						var animateTo = new Point3D();

						if (model != null)
						{
							// Uses the model's own LookAt point when set, otherwise its projected
							// point. When that point is invalid, the target falls back to the
							// model's origin mapped through its Transform.
							var initial = model.LookAt.HasValue ? model.LookAt : model.ProjectedPoint3D;

							var local = model.Transform.Transform(new Point3D());

							if (initial != null && initial.Value.X.IsValid() &&
								initial.Value.Y.IsValid() && initial.Value.Z.IsValid())
							{
								local = ProjectCenter.Transform(initial.Value);
							}

							if (updateDist)
							{
								// Worked case for a ModelControl: a radius of 30 gives 300; 150
								// gives 1500, clamped to 1000; 1 gives 10, raised to 20; an empty
								// radius gives 20. Other controls use 1000.
								var dist = 1000;
								if (model is ModelControl) // currently hard coded for ship
								{
									dist = (model as ModelControl).BoundingSphereRadius != Length.Empty ? ZoomFactor * (int)(model as ModelControl).BoundingSphereRadius.Value : 20;
									dist = dist > 1000 ? 1000 : dist;
									dist = dist < 20 ? 20 : dist;
								}

								var direction = HelixViewport3D.Camera.LookDirection;
								// A look direction with zero Z is given a Z of -5 so the camera
								// tilts downward before zooming in.
								direction.Z = direction.Z == 0 ? -5 : direction.Z;
								HelixViewport3D.Camera.LookDirection = direction;

								CameraHelper.LookAt(HelixViewport3D.Camera, local, dist, animateTime);
							}

							else
							{
								local.X += new Random().NextDouble();
								CameraHelper.LookAt(HelixViewport3D.Camera, local, animateTime);
							}
						}

						if (model != null && model.DisplayChildren != null && model.DisplayChildren.Any())
						{
							// Setting SelectedItem calls LookAt again, so selection walks down to
							// the first child at each level until it reaches an item without
							// display children.
							SelectedItem = model.DisplayChildren.First();
						}
						else
						{
							var position = HelixViewport3D.Camera.Position;
							position.X += new Random().NextDouble();
							HelixViewport3D.Camera.Position = position;
						}
					}
					catch (Exception ex)
					{
						// A failure here resets the camera to the origin rather than leaving it in
						// a partial state.
						Trace.WriteLine($"3DMap Look At Failure for object {model.DisplayName}: {ex.Message}");
						HelixViewport3D.Camera.Position = new Point3D();
					}
				}
				else
				{
					var position = HelixViewport3D.Camera.Position;
					position.X += new Random().NextDouble();
					HelixViewport3D.Camera.Position = position;
				}
			}

			catch (Exception ex)
			{
				Trace.WriteLine($"3DMap Look At Failure: {ex.Message}");
				HelixViewport3D.Camera.Position = new Point3D();
			}
		}

		#endregion 3D Navigation

		/// <summary>
		/// Does nothing unless there are at least two point lists. All lists are written one after
		/// another into a single file, replacing any existing file.
		/// </summary>
		public static void SaveAsciiPoints(string filePath, List<List<Point3D>> points)
		{
			if (string.IsNullOrEmpty(filePath) || points == null || points.Count < 2)
				return;

			if (File.Exists(filePath))
			{
				File.Delete(filePath);
			}

			var sw = new StreamWriter(filePath);

			foreach (var lodPoints in points)
			{
				SaveAsciiPoints(sw, lodPoints);
			}

			sw.Flush();
			sw.Close();
		}

		/// <summary>
		/// Needs at least two points, otherwise no file is written or deleted.
		/// </summary>
		public static void SaveAsciiPoints(string filePath, List<Point3D> points)
		{
			if (string.IsNullOrEmpty(filePath) || points == null || points.Count < 2)
				return;

			if (File.Exists(filePath))
			{
				File.Delete(filePath);
			}

			var sw = new StreamWriter(filePath);

			SaveAsciiPoints(sw, points);

			sw.Flush();
			sw.Close();
		}

		public static void SaveAsciiPoints(StreamWriter sw, List<Point3D> points)
		{
			foreach (var p in points)
			{
				// One point per line, as X Y Z separated by spaces, each with two decimals in the
				// current culture's format.
				var sRow = string.Format("{0:0.00} {1:0.00} {2:0.00}", p.X, p.Y, p.Z);

				sw.WriteLine(sRow);
			}
		}

		/// <summary>
		/// Only records the new projected CRS; ProjectCenter is not recomputed here.
		/// </summary>
		private void OnWorkingGeodeticsChanged(object sender, EventArgs<IProjectedCrs> e)
		{
			if (e.Value != projectedCrs)
			{
				projectedCrs = e.Value;
			}
		}

		/// <summary>
		/// Creates ProjectCenter if needed, then centers the local frame on the default geographic
		/// point's projected X and Y.
		/// </summary>
		private void UpdateProjectCenterTransform()
		{
			// Local meter based center
			var worldPoint = Geographic2D.Default.ToPoint();

			if (ProjectCenter == null)
			{
				ProjectCenter = new TranslateTransform3D();
			}

			UpdateProjectCenter(worldPoint);
		}

		private void UpdateProjectCenter(System.Windows.Point centerPoint)
		{
			// Negating the center's X and Y moves that point to the local origin. A new frozen
			// transform replaces the old one only when the offsets differ; frozen transforms are
			// read-only and usable from any thread.
			if (ProjectCenter.OffsetX != -centerPoint.X || ProjectCenter.OffsetY != -centerPoint.Y)
			{
				var projectCenter = new TranslateTransform3D(-centerPoint.X, -centerPoint.Y, 0);
				projectCenter.Freeze();
				ProjectCenter = projectCenter;
			}
		}

		public event EventHandler<EventArgs> Updated;

		/// <summary>
		/// Exceptions thrown by subscribers are swallowed, so one failing handler cannot break the
		/// caller.
		/// </summary>
		internal void NotifyChanged(EventArgs e)
		{
			var handler = Updated;
			if (handler != null)
			{
				try
				{
					handler(this, e);
				}
				catch
				{ }
			}
		}

		public event EventHandler<EventArgs> TerrainLoaded;

		internal void NotifyTerrainLoaded()
		{
			var handler = TerrainLoaded;
			if (handler != null)
			{
				try
				{
					// Subscribers receive null event arguments.
					handler(this, null);
				}
				catch
				{ }
			}
		}

		#region Space Navigator

		private void InitializeSpaceNavigator()
		{
			spaceNavigator = new SpaceNavigator
			{
				IsPanEnabled = true,
				ZoomSensitivity = 0.01,
				Sensitivity = 0.005,
				RotationSensitivity = 0.05
			};

			spaceNavigatorInitialized = true;
		}

		private void AttachViewToSpaceNavigator()
		{
			spaceNavigator.CameraController = HelixViewport3D.CameraController;
		}

		#endregion Space Navigator

		#region IHave3D

		public LodControlBase GetLodControlBase()
		{
			// The map itself is not an LOD control, so null is returned.
			return null;
		}

		public LodControlsContainer GetLodControlsContainer()
		{
			return LodControlsContainer;
		}

		#endregion

		#region IDisposable 

		public void Dispose()
		{
			// Existing Backgrounds content is passed back to SaveConfig, because ToXElement does
			// not produce it and it would otherwise be lost from the file.
			XElement backgrounds = null;
			if (ConfigElement != null)
			{
				backgrounds = ConfigElement.Element("Backgrounds");
			}

			SaveConfig(backgrounds);

			if (isDisposed)
			{
				return;
			}

			// Setting this flag makes the RunScene thread leave its loop on its next pass.
			isDisposed = true;

			Geodesy.WorkingGeodeticsChanged -= OnWorkingGeodeticsChanged;

			if (ToolsLayer != null)
			{
				ToolsLayer.Dispose();
			}

			if (WidgetsLayer != null)
			{
				WidgetsLayer.Dispose();
			}
		}

		#endregion IDisposable 

		/// <summary>
		/// Applies ProjectCenter's offsets directly: world (500, 200, 10) with offsets (-100, -50,
		/// 0) becomes local (400, 150, 10).
		/// </summary>
		public Point3D ToMap3DLocal(Point3D worldPt3D)
		{
			return new Point3D(worldPt3D.X + ProjectCenter.OffsetX,
				worldPt3D.Y + ProjectCenter.OffsetY,
				worldPt3D.Z + ProjectCenter.OffsetZ);
		}
	}
}
