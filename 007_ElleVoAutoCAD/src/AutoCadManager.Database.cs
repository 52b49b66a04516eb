/*
 * Reads a DWG or DXF file into an AutoCAD Database and turns its content into in-memory layers and
 * WPF drawing objects. Loading runs in three gated stages tracked by state flags: LoadSymbolTables
 * reads the named tables, LoadEntityIds sorts model-space object ids by layer, and LoadAllLayers
 * or LoadLayer(string) convert each layer's entities. Every stage sets the host's working database
 * for its run, reports progress through AutoCadDwgAction, and returns to Idle in a finally block.
 * The shared btTrans matrix and layerOrigin point are used by the point helpers, so they must be
 * set before entity conversion runs. Close raises shutDown so running loops stop, waits briefly
 * for Idle, and disposes the database.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ElleVo.Common.Cad;
using ElleVo.Common.Extensions;

namespace ElleVo.AutoCAD
{
	/// <summary>
	/// Contains data and methods that reference an AutoCAD.DWG file.
	/// </summary>
	partial class AutoCadDwg : INotifyPropertyChanged
	{
		/// <summary>
		/// Tally of entity types keyed by type; DumpUnsupportedEntities traces each key with its
		/// count.
		/// </summary>
		private readonly Dictionary<Type,int> unsupportedEntities = new Dictionary<Type, int>();

		private Database       db;
		/// <summary>
		/// Accumulated block-reference transform applied by the point and distance helpers;
		/// Identity means entities are read at top level with no block nesting.
		/// </summary>
		private Matrix3d       btTrans = Matrix3d.Identity;
		/// <summary>
		/// Bit flags gating the load stages; each stage checks the flags set by the stage before
		/// it.
		/// </summary>
		private AutoCadDwgStates autoCadDwgState;
		private string         fileName;
		private AutoCadDwgActions autoCadDwgAction;
		/// <summary>
		/// Polled by every long loop in this class; Close sets it so loops break early.
		/// </summary>
		public bool            shutDown;
		private int            numBlocks;
		private int            entCount;
		/// <summary>
		/// Offset subtracted by GetPoint and GetPointNoTransformation; only assigned while
		/// UseRelativeCoordinates is on, so otherwise it keeps its last value or the default (0,0).
		/// </summary>
		private Point          layerOrigin;

		public AutoCadDwg()
		{
			LayerList      = new List<Layer>();
			DimStyleList   = new ObservableCollection<DimStyle>();
			LineTypeList   = new ObservableCollection<LineType>();
			TextStyleList  = new ObservableCollection<TextStyle>();
			UcsList        = new ObservableCollection<Ucs>();
			BlockList      = new ObservableCollection<Block>();
		}

		public delegate void LoadAllSymbolTablesDelegate();

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Copying the handler is not done, so the null check and invoke read the event field
		/// twice.
		/// </summary>
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public string FileName
		{
			get { return fileName; }
			// Raises the change for ShortFileName rather than FileName, so bindings on the short
			// name refresh when the path changes.
			set
			{
				fileName = value;
				OnPropertyChanged("ShortFileName");
			}
		}

		public int ReferenceCount { get; set; }

		/// <summary>
		/// Session level flag. If set then calculates a new origin for layers to allow them to use coordinates relative to 0,0
		/// </summary>
		internal bool UseRelativeCoordinates
		{ get; set; }

		public AutoCadDwgActions AutoCadDwgAction
		{
			get { return autoCadDwgAction; }
			set
			{
				autoCadDwgAction = value;
				OnPropertyChanged("AutoCadDwgAction");
			}
		}

		public List<Layer> LayerList { get; set; }
		public bool LayersLoaded { get; set; }
		public ObservableCollection<DimStyle> DimStyleList { get; set; }
		public ObservableCollection<LineType>  LineTypeList { get; set; }
		public ObservableCollection<TextStyle> TextStyleList { get; set; }
		public ObservableCollection<Ucs> UcsList { get; set; }
		public ObservableCollection<Block> BlockList { get; set; }

		/// <summary>
		/// First stage; returns at once when already loaded, and marks Error without throwing when
		/// the file is absent.
		/// </summary>
		public void LoadSymbolTables()
		{
			if (autoCadDwgState.HasFlag(AutoCadDwgStates.SymbolTableLoaded)) return;

			if (!File.Exists(FileName))
			{
				autoCadDwgState |= AutoCadDwgStates.Error;
				return;
			}

			AutoCadDwgAction = AutoCadDwgActions.LoadingSymbolTable;
			// Creates an empty database with no default drawing and no document, ready to receive
			// the file contents.
			db = new Database(false, true);

			try
			{
				// The extension test is case-insensitive, so ".DXF" also takes the DXF import
				// path; any other extension is read as DWG.
				if (Path.GetExtension(FileName).ToLowerInvariant() == ".dxf")
				{
					db.DxfIn(FileName, null);
				}
				else
				{
					db.ReadDwgFile(FileName, FileOpenMode.OpenForReadAndReadShare, true, null);
				}

				// Some database calls rely on the working database, so it is pointed at this file
				// for the duration and cleared in the finally block.
				HostApplicationServices.WorkingDatabase = db;

				LoadLineTypes();
				// Layers must be loaded here because LoadEntityIds sorts ids by matching against
				// LayerList.
				LoadLayers();
				LoadTextStyles();
				LoadUcses();
				LoadDimStyles();
				LoadBlocks();

				// Set only when all six table loads succeed; on an exception the Error flag is set
				// and a message box is shown instead.
				autoCadDwgState |= AutoCadDwgStates.SymbolTableLoaded;
			}
			catch (Exception ex)
			{
				autoCadDwgState |= AutoCadDwgStates.Error;
				System.Windows.MessageBox.Show(ex.Message, "AutoCAD DWG File", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			finally
			{
				HostApplicationServices.WorkingDatabase = null;
				AutoCadDwgAction = AutoCadDwgActions.Idle;
			}
		}

		/// <summary>
		/// Second stage; needs SymbolTableLoaded and runs once, filling each Layer's
		/// ObjectIdCollection from model space.
		/// </summary>
		public void LoadEntityIds()
		{
			if (!autoCadDwgState.HasFlag(AutoCadDwgStates.SymbolTableLoaded)) return;
			if (autoCadDwgState.HasFlag(AutoCadDwgStates.EntityIdsLoaded)) return;

			HostApplicationServices.WorkingDatabase = db;
			AutoCadDwgAction                        = AutoCadDwgActions.LoadingEntityIds;

			try
			{
				using (Transaction tr = db.TransactionManager.StartTransaction())
				using (BlockTable bt  = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable)
				using (BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead))
				{
					// The listed statuses all walk model space; any other status throws, which
					// skips the EntityIdsLoaded flag but still resets the working database.
					switch (btr.XrefStatus)
					{
						case XrefStatus.NotAnXref:
						case XrefStatus.Resolved:
						case XrefStatus.Unloaded:
						case XrefStatus.Unreferenced:
						case XrefStatus.FileNotFound:
						case XrefStatus.Unresolved:
						{
							foreach (ObjectId objectId in btr)
							{
								try
								{
									using (Entity ent = (Entity)tr.GetObject(objectId, OpenMode.ForRead))
									{
										// Linear search per entity, so cost grows as entities
										// times layers; an entity whose layer is not in LayerList
										// is dropped.
										Layer layer = LayerList.Where(l => ent.LayerId == l.LayerId).FirstOrDefault();
										layer?.ObjectIdCollection.Add(objectId);

										// This break leaves the foreach over model space, so a
										// shutdown still marks entity ids as loaded with a partial
										// set.
										if (shutDown) break;
									}
								}
								catch (Exception e)
								{
									// A failing id is traced and skipped so one bad object does
									// not stop the scan.
									Trace.WriteLine($"{objectId} {e.Message} {e.InnerException}");
								}
							}

							break;
						}
						default:
							throw new ArgumentOutOfRangeException();
					}
				}
				autoCadDwgState |= AutoCadDwgStates.EntityIdsLoaded;
			}
			finally
			{
				HostApplicationServices.WorkingDatabase = null;
				AutoCadDwgAction                        = AutoCadDwgActions.Idle;
			}
		}

		/// <summary>
		/// Converts every layer not yet loaded, then reports each layer through onLayerLoaded;
		/// needs EntityIdsLoaded.
		/// </summary>
		public void LoadAllLayers(Action<CadLayer> onLayerLoaded, Action onAllLayersLoaded)
		{
			if (!autoCadDwgState.HasFlag(AutoCadDwgStates.EntityIdsLoaded)) return;

			HostApplicationServices.WorkingDatabase = db;
			AutoCadDwgAction                        = AutoCadDwgActions.LoadingEntities;

			try
			{
				foreach (Layer layer in LayerList)
				{
					if (shutDown) break;
					if (!layer.EntitiesLoaded)
					{
						LoadLayer(layer);
					}
				}
				// Second pass runs after the conversion loop, so callbacks see every layer,
				// including any left unconverted when shutDown broke the first loop.
				foreach (Layer layer in LayerList)
				{
					onLayerLoaded?.Invoke(layer.ToExportLayer());
				}

				DumpUnsupportedEntities();
			}
			finally
			{
				HostApplicationServices.WorkingDatabase = null;
				autoCadDwgState |= AutoCadDwgStates.EntitiesLoaded;
				AutoCadDwgAction = AutoCadDwgActions.Idle;

				// Invoked from finally, so the completion callback fires even when conversion
				// throws.
				onAllLayersLoaded?.Invoke();
			}
		}

		/// <summary>
		/// Returns the named layer after converting it once; returns null when the stage gate fails
		/// or no layer has that name.
		/// </summary>
		public Layer LoadLayer(string layerName)
		{
			if (!autoCadDwgState.HasFlag(AutoCadDwgStates.EntityIdsLoaded)) return null;

			HostApplicationServices.WorkingDatabase = db;
			AutoCadDwgAction                        = AutoCadDwgActions.LoadingEntities;

			try
			{
				// Name match is exact and case-sensitive; with duplicate names the first one in
				// LayerList wins.
				var layer = LayerList.FirstOrDefault(i => i.Name == layerName);
				if (layer != null)
				{
					if (!layer.EntitiesLoaded)
					{
						LoadLayer(layer);
					}
					return layer;
				}
				DumpUnsupportedEntities();
			}
			finally
			{
				HostApplicationServices.WorkingDatabase = null;
				autoCadDwgState |= AutoCadDwgStates.EntitiesLoaded;
				AutoCadDwgAction = AutoCadDwgActions.Idle;
			}
			return null;
		}

		/// <summary>
		/// Converts one layer's stored ids; when relative coordinates are on, the first entity with
		/// usable extents fixes the layer origin.
		/// </summary>
		private void LoadLayer(Layer layer)
		{
			// Reset per layer so the count covers only this layer's entities.
			entCount = 0;
			var doCalcOrigin = true;

			using (var tr = db.TransactionManager.StartTransaction())
			{
				foreach (ObjectId objectId in layer.ObjectIdCollection)
				{
					try
					{
						using (Entity ent = (Entity)tr.GetObject(objectId, OpenMode.ForRead))
						{
							// set the extmin for the layer to the bottom left corner of the first entity
							if (UseRelativeCoordinates & doCalcOrigin)
							{
								// Bounds being present is not enough; GeometricExtents can still
								// throw, in which case the next entity is tried.
								if (ent.Bounds != null)
								{
									try
									{
										// Example: an entity whose extents start at (100,50) sets
										// the origin there, so a later point (130,70) is returned
										// by GetPoint as (30,20).
										layerOrigin = new Point(ent.GeometricExtents.MinPoint.X, ent.GeometricExtents.MinPoint.Y);
										layer.Origin = layerOrigin;
										doCalcOrigin = false;
									}
									catch (Autodesk.AutoCAD.Runtime.Exception)
									{
										// ignoring text, hatches, blocks and xrefs as they don't have a bounding box
									}
								}

								// Reached when the first entity had no usable extents; the
								// drawing's Extmin is used instead so the origin is fixed once per
								// layer.
								if (doCalcOrigin)
								{
									layerOrigin = new Point(db.Extmin.X, db.Extmin.Y);
									layer.Origin = layerOrigin;
									doCalcOrigin = false;
								}
							}
							// Hands each entity to ListEntities2 with no block reference, since
							// these are model-space entities.
							ListEntities2(tr, ent, layer, null);
						}

						if (shutDown) break;
					}
					catch (Exception )
					{
					}
				}
			}

			// A layer cut short by shutdown is not marked loaded, so a later call converts it
			// again.
			if (shutDown)
			{
				AutoCadDwgAction = AutoCadDwgActions.Idle;
				return;
			}

			layer.EntitiesLoaded = true;
		}

		/// <summary>
		/// Dumps a summary for unsupported/unrecognised AutoCAD entities
		/// </summary>
		public void DumpUnsupportedEntities()
		{
			if (unsupportedEntities.Count == 0) return;

			Trace.WriteLine($"Unsupported AutoCAD entities in {fileName}");
			foreach (var entry in unsupportedEntities)
			{
				Trace.WriteLine($"Type: {entry.Key}, Count: {entry.Value}");
			}
		}

		/// <summary>
		/// Stops loading and releases the database; the flags are cleared, so the stages must be
		/// run again from LoadSymbolTables.
		/// </summary>
		public void Close()
		{
			shutDown = true;

			var loopCount = 0;
			// Bounded wait: the check passes at loopCount 0 to 20 and breaks at 21, so at most 22
			// sleeps of 20 ms, about 440 ms.
			while (AutoCadDwgAction != AutoCadDwgActions.Idle)
			{
				Thread.Sleep(20);
				if (loopCount++ > 20)
				{
					break;
				}
			}
			// Forced to Idle even when the wait timed out, so the wait is no guarantee the loader
			// stopped.
			AutoCadDwgAction = AutoCadDwgActions.Idle;
			autoCadDwgState  = AutoCadDwgStates.None;

			// Nothing to dispose when the file never opened or was already closed.
			if (db == null || db.IsDisposed) return;

			try
			{
				db.Dispose();
				db = null;
			}
			catch (Exception)
			{
				autoCadDwgState |= AutoCadDwgStates.Error;
			}
		}

		/// <summary>
		/// Each table loader opens its own read transaction and records only what the lists need;
		/// the records are not kept open.
		/// </summary>
		private void LoadDimStyles()
		{
			using (var tr = db.TransactionManager.StartTransaction())
			using (var tbl = tr.GetObject(db.DimStyleTableId, OpenMode.ForRead) as DimStyleTable)
			{
				foreach (var id in tbl)
				{
					using (var e = tr.GetObject(id, OpenMode.ForRead) as DimStyleTableRecord)
					{
						DimStyleList.Add(new DimStyle { Name = e.Name });
					}
				}
			}
		}

		private void LoadLineTypes()
		{
			using (var tr = db.TransactionManager.StartTransaction())
			using (var tbl = tr.GetObject(db.LinetypeTableId, OpenMode.ForRead) as LinetypeTable)
			{
				foreach (var id in tbl)
				{
					using (var e = tr.GetObject(id, OpenMode.ForRead) as LinetypeTableRecord)
					{
						LineTypeList.Add(new LineType { Name = e.Name });
					}
				}
			}
		}

		/// <summary>
		/// Each style is added, then read back through Last to trace its name and typeface
		/// x-height.
		/// </summary>
		private void LoadTextStyles()
		{
			using (var tr = db.TransactionManager.StartTransaction())
			{
				using (var tbl = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable)
				{
					foreach (var id in tbl)
					{
						using (var e = tr.GetObject(id, OpenMode.ForRead) as TextStyleTableRecord)
						{
							TextStyleList.Add(new TextStyle(e.ObjectId, e.Name));
							TextStyle textStyle = TextStyleList.Last();
							Trace.WriteLine($"{textStyle.Name} {textStyle.Typeface.XHeight}");
						}
					}
				}
			}
		}

		private void LoadUcses()
		{
			using (var tr = db.TransactionManager.StartTransaction())
			using (var tbl = tr.GetObject(db.UcsTableId, OpenMode.ForRead) as UcsTable)
			{
				foreach (var id in tbl)
				{
					using (var e = tr.GetObject(id, OpenMode.ForRead) as UcsTableRecord)
					{
						UcsList.Add(new Ucs { Name = e.Name });
					}
				}
			}
		}

		private void LoadBlocks()
		{
			using (var tr  = db.TransactionManager.StartTransaction())
			using (var tbl = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable)
			{
				foreach (ObjectId id in tbl)
				{
					using (var block = tr.GetObject(id, OpenMode.ForRead) as BlockTableRecord)
					{
						BlockList.Add(new Block { Name = block.Name });
					}
				}
			}
		}

		/// <summary>
		/// Copies the layer id, name, colour and on, locked and frozen states; LayerId is the key
		/// LoadEntityIds matches entities against.
		/// </summary>
		private void LoadLayers()
		{
			using (var tr  = db.TransactionManager.StartTransaction())
			using (var tbl = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable)
			{
				foreach (ObjectId id in tbl)
				{
					using (var ltr = tr.GetObject(id, OpenMode.ForRead) as LayerTableRecord)
					{
						LayerList.Add(new Layer
						{
							LayerId = ltr.ObjectId, Name = ltr.Name, AcColor = ltr.Color, Color = ltr.Color.ToMediaColor(),
							IsOff = ltr.IsOff, IsLocked = ltr.IsLocked, IsFrozen = ltr.IsFrozen
						});
					}
				}
			}
			LayersLoaded = true;
		}

		/// <summary>
		/// Applies the block transform only; unlike GetPoint it does not subtract layerOrigin.
		/// </summary>
		private PolylineNode ToPolylineNode(Point3d p3d)
		{
			if (btTrans != Matrix3d.Identity) p3d = p3d.TransformBy(btTrans);
			return new PolylineNode(p3d.X, p3d.Y);
		}

		/// <summary>
		/// Transforms into the current block nesting, then shifts by layerOrigin; at top level only
		/// the shift applies.
		/// </summary>
		private Point GetPoint(Point3d point)
		{
			if (btTrans != Matrix3d.Identity) point = point.TransformBy(btTrans);
			return new Point(point.X - layerOrigin.X, point.Y - layerOrigin.Y);
		}

		/// <summary>
		/// The 2D overload lifts the point to z = 0 before transforming, so planar data gets the
		/// same block transform as 3D points.
		/// </summary>
		private Point GetPointNoTranslation(Point2d p2d)
		{
			if (btTrans != Matrix3d.Identity)
			{
				var point = new Point3d(p2d.X, p2d.Y, 0).TransformBy(btTrans);
				return new Point(point.X, point.Y);
			}
			return new Point(p2d.X, p2d.Y);
		}

		private Point GetPointNoTranslation(Point3d point)
		{
			if (btTrans != Matrix3d.Identity) point = point.TransformBy(btTrans);
			return new Point(point.X, point.Y);
		}

		/// <summary>
		/// The reverse of GetPointNoTranslation: subtracts the origin but skips the block
		/// transform.
		/// </summary>
		private Point GetPointNoTransformation(Point3d point)
		{
			return new Point(point.X - layerOrigin.X, point.Y - layerOrigin.Y);
		}

		private Point GetPoint(Point2d point)
		{
			return GetPoint(new Point(point.X, point.Y));
		}

		private Point GetPoint(Point point)
		{
			var point3D = new Point3d(point.X, point.Y, 0);
			if (btTrans != Matrix3d.Identity) point3D = point3D.TransformBy(btTrans);
			return new Point(point3D.X - layerOrigin.X, point3D.Y - layerOrigin.Y);
		}

		/// <summary>
		/// Calculates the distance required to round trip a unit length vector through the current Matrix3d transformations
		/// </summary>
		private double GetScaledDistance(double distance)
		{
			if (btTrans != Matrix3d.Identity)
			{
				var unitVector = new Vector3d(distance, 0, 0);
				unitVector     = unitVector.TransformBy(btTrans);
				return unitVector.Length;

			}
			return distance;
		}

		/// <summary>
		/// Calculates the rotation for x axis, of the supplied vector, in radians for the current Matrix3d transformations
		/// </summary>
		private double GetRotationX(double rotation, Vector3d normalOfReferencePlane)
		{
			if (btTrans != Matrix3d.Identity)
			{
				var angle         = Vector3d.XAxis.GetAngleTo(Vector3d.XAxis.TransformBy(btTrans), normalOfReferencePlane);
				rotation         += angle;
				return rotation;
			}
			return rotation;
		}

		/// <summary>
		/// Builds bulge-vertex nodes for one hatch loop, using the block transform without the
		/// layer origin; returns null when the loop has no vertex or curve data.
		/// </summary>
		private List<PolylineNode> ReadHatchLoop(Hatch hatch, int loopIndex)
		{
			HatchLoop loop = hatch.GetLoopAt(loopIndex);
			if (loop.IsPolyline)
			{
				BulgeVertexCollection vertices = loop.Polyline;

				if (vertices != null)
				{
					var plinePoints = new List<PolylineNode>();
					for (var i = 0; i < vertices.Count; i++)
					{
						BulgeVertex vertex = vertices[i];
						Point p = GetPointNoTranslation(vertex.Vertex);
						var node = new PolylineNode
						{
							X = p.X,
							Y = p.Y,
							Bulge = vertex.Bulge
						};
						// Bulges below 1e-7 in magnitude snap to zero so near-straight segments
						// are stored as straight.
						if (Math.Abs(node.Bulge) < 1e-7) node.Bulge = 0;

						plinePoints.Add(node);
					}
					return plinePoints;
				}
			}
			else
			{
				Curve2dCollection outSegments = loop.Curves;
				if (outSegments != null)
				{
					var plinePoints2 = new List<PolylineNode>();
					for (var i = 0; i < outSegments.Count; i++)
					{
						Curve2d      curve2D    = outSegments[i];
						LineSegment2d lineSegment = curve2D as LineSegment2d;
						if (lineSegment != null)
						{
							// Only the first line segment adds its start point; later segments add
							// just their end, as each start equals the previous end.
							if (plinePoints2.Count == 0)
							{
								Point sPoint = GetPointNoTranslation(lineSegment.StartPoint);
								plinePoints2.Add(new PolylineNode { X = sPoint.X, Y = sPoint.Y });
							}
							Point point     = GetPointNoTranslation(lineSegment.EndPoint);
							PolylineNode e  = new PolylineNode { X = point.X, Y = point.Y };
							plinePoints2.Add(e);
						}
						else
						{
							CircularArc2d arc = curve2D as CircularArc2d;
							if (arc != null)
							{
								Point      endpoint  = GetPointNoTranslation(arc.EndPoint);
								// Bulge is tan(sweep/4): a half circle sweeping π gives tan(π/4) =
								// 1, and clockwise turns it to -1.
								var bulge = Math.Tan((arc.EndAngle - arc.StartAngle) / 4);
								bool clockWise = arc.IsClockWise;
								if (clockWise) bulge *= -1;
								Point startPoint  = GetPointNoTranslation(arc.StartPoint);
								PolylineNode startNode = new PolylineNode { X = startPoint.X, Y = startPoint.Y, Bulge = bulge };
								PolylineNode endNode = new PolylineNode { X = endpoint.X, Y = endpoint.Y };
								// The previous end point is replaced by the arc start carrying the
								// bulge; for A→B then an arc B→C, [A,B] becomes [A, B(bulge), C].
								if (plinePoints2.Count > 0)
								{
									plinePoints2.RemoveAt(plinePoints2.Count - 1);
									plinePoints2.Add(startNode);
									plinePoints2.Add(endNode);
								}
								else
								{
									plinePoints2.Add(startNode);
									plinePoints2.Add(endNode);
								}
							}
						}
					}
					return plinePoints2;
				}
			}
			return null;
		}

		/// <summary>
		/// Composes this reference's transform onto the current one and walks the block
		/// definition's entities with it, so nested blocks multiply outer by inner.
		/// </summary>
		private void ProcessBlockReference(Transaction tr, BlockReference br, Layer layer)
		{
			Matrix3d bTrans = btTrans;
			try
			{
				btTrans = btTrans * br.BlockTransform;

				foreach (ObjectId objectId in (BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForRead))
				{
					using (Entity ent = (Entity)tr.GetObject(objectId, OpenMode.ForRead))
					{
						ListEntities2(tr, ent, layer, br);
					}
				}
			}
			finally
			{
				// Restored in finally so sibling entities and any caller see the transform that
				// was in force before this reference, even after an exception.
				btTrans = bTrans;
			}
		}

		private void ProcessCircle(Circle circle, Layer layer)
		{
			var circle2 = new CircleEntity
			{
				Center = circle.Center.ToPoint(),
				Radius = circle.Radius,
				Brush  = circle.Color.ToMediaBrush(layer),
			};
			// Square bounds from centre ± radius: centre (10,10) and radius 3 give (7,7) to
			// (13,13).
			circle2.Bounds = new Rect(new Point(circle2.Center.X - circle2.Radius, circle2.Center.Y - circle2.Radius),
				new Point(circle2.Center.X + circle2.Radius, circle2.Center.Y + circle2.Radius));
			layer.AddCircleEntity(circle2);
		}

		private void ProcessArc(Arc arc, Layer layer)
		{
			var arc2 = new ArcEntity
			{
				StartPoint = arc.StartPoint.ToPoint(),
				EndPoint   = arc.EndPoint.ToPoint(),
				Radius     = arc.Radius,
				IsLargeArc = (arc.EndAngle - arc.StartAngle + 2 * Math.PI) % (2 * Math.PI) > Math.PI,
				Clockwise  = false,
				Center     = arc.Center.ToPoint(),
				Brush      = arc.Color.ToMediaBrush(layer),
			};
			// If the arc normal is downwards we need to reverse the clockwise flag
			if (arc.Normal.Z < 0)
			{
				arc2.Clockwise = !arc2.Clockwise;
			}

			// Bounds span the two end points plus the point at half the arc length, which can be
			// smaller than the true arc extent.
			var bounds = new Rect(arc2.StartPoint, arc2.EndPoint);
			bounds.Union(arc.GetPointAtDist(arc.Length / 2).ToPoint());
			arc2.Bounds = bounds;

			layer.AddArcEntity(arc2);
		}

		private void ProcessEllipse(Ellipse ellipse, Layer layer)
		{
			// Major-axis direction in radians from the positive x axis, used as the rotation of
			// both the closed and the open form.
			var majorAngle = Math.Atan2(ellipse.MajorAxis.Y, ellipse.MajorAxis.X);

			// A closed ellipse becomes a full ellipse entity; anything else is stored as an
			// elliptical arc.
			if (ellipse.Closed)
			{
				var ellipse2 = new EllipseEntity
				{
					Center      = ellipse.Center.ToPoint(),
					MajorRadius = ellipse.MajorAxis.Length,
					MinorRadius = ellipse.MinorAxis.Length,
					Rotation    = majorAngle,
					Brush       = ellipse.Color.ToMediaBrush(layer),
				};
				if (ellipse.Bounds != null)
				{
					ellipse2.Bounds = new Rect(ellipse.Bounds.Value.MinPoint.ToPoint(), ellipse.Bounds.Value.MaxPoint.ToPoint());
				}
				else
				{
					// Fallback square of side twice the major radius around the centre; Rect
					// orders the corners itself.
					ellipse2.Bounds = new Rect(new Point(ellipse2.Center.X + ellipse2.MajorRadius, ellipse2.Center.Y + ellipse2.MajorRadius),
						new Point(ellipse2.Center.X - ellipse2.MajorRadius, ellipse2.Center.Y - ellipse2.MajorRadius));
				}
				layer.AddEllipseEntity(ellipse2);
				return;
			}

			var ellipse3 = new EllipticalArc
			{
				Center      = ellipse.Center.ToPoint(),
				StartPoint  = ellipse.StartPoint.ToPoint(),
				EndPoint    = ellipse.EndPoint.ToPoint(),
				MajorRadius = ellipse.MajorAxis.Length,
				MinorRadius = ellipse.MinorAxis.Length,
				Rotation    = majorAngle,
				IsLargeArc  = (ellipse.EndAngle - ellipse.StartAngle + 2 * Math.PI) % (2 * Math.PI) > Math.PI,
				Clockwise   = false,
				Brush       = ellipse.Color.ToMediaBrush(layer),
			};
			// If the elipse normal is downwards we need to reverse the clockwise flag
			if (ellipse.Normal.Z < 0)
			{
				ellipse3.Clockwise = !ellipse3.Clockwise;
			}
			if (ellipse.Bounds != null)
			{
				ellipse3.Bounds = new Rect(ellipse.Bounds.Value.MinPoint.ToPoint(), ellipse.Bounds.Value.MaxPoint.ToPoint());
			}
			else
			{
				ellipse3.Bounds = new Rect(new Point(ellipse3.Center.X - ellipse3.MajorRadius, ellipse3.Center.Y - ellipse3.MajorRadius),
					new Point(ellipse3.Center.X + ellipse3.MajorRadius, ellipse3.Center.Y + ellipse3.MajorRadius));
			}

			layer.AddEllipticalArc(ellipse3);
		}

		/// <summary>
		/// Draws to the arc end through GetPoint; Vector.AngleBetween gives degrees, which is what
		/// ArcTo takes for its rotation argument.
		/// </summary>
		private void PlotArcTo(StreamGeometryContext ctx, CircularArc2d arc)
		{
			var refVectorAngle = Vector.AngleBetween(new Vector(1, 0), new Vector(arc.ReferenceVector.X, arc.ReferenceVector.Y)); // ref vector angle from positive x axis
			// Passed as ArcTo's large-arc flag: a span over π picks the longer of the two possible
			// arcs.
			var arcSpan        = (arc.EndAngle - arc.StartAngle) > Math.PI;                                                        // > 180 degrees is drawn in the opposite direction
			var radius         = GetScaledDistance(arc.Radius);
			ctx.ArcTo(GetPoint(new Point3d(arc.EndPoint.X, arc.EndPoint.Y, 0)), new Size(radius, radius), refVectorAngle, arcSpan,
				arc.IsClockWise ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, false);
		}

		private void PlotArcTo(StreamGeometryContext ctx, CircularArc3d arc)
		{
			var refVectorAngle = Vector.AngleBetween(new Vector(1, 0), new Vector(arc.ReferenceVector.X, arc.ReferenceVector.Y)); // ref vector angle from positive x axis
			var arcSpan        = (arc.EndAngle - arc.StartAngle) > Math.PI;                                                        // > 180 degrees is drawn in the opposite direction
			// The 3D overload takes its sweep direction from the sign of the normal's z, since it
			// has no clockwise flag to read.
			var direction      = arc.Normal.Z > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;            // z = 0 the arc is in the xy plane most likely
			var radius         = GetScaledDistance(arc.Radius);
			ctx.ArcTo(GetPoint(arc.EndPoint), new Size(radius, radius), refVectorAngle, arcSpan, direction, true, false);
		}

		public override int GetHashCode()
		{
			// Hash comes from the file name alone.
			return fileName.GetHashCode();
		}

		public override string ToString()
		{
			return fileName;
		}

		/// <summary>
		/// Draw a 'dashed' hatch into a brush
		/// </summary>
		public static DrawingBrush CreateHatchBrush(IEnumerable<PatternDefinition> patterns, Color clrForeColor, Color clrBackColor)
		{
			DrawingBrush brush = new DrawingBrush();

			GeometryGroup line = new GeometryGroup();
			GeometryGroup rect = new GeometryGroup();

			double fTileWidth = 0;
			double fTileHeight = 0;

			bool bAntialias = true;

			foreach (var patternLine in patterns)
			{
				double fOffsetX = Math.Abs(patternLine.OffsetX);
				double fOffsetY = Math.Abs(patternLine.OffsetY);

				// Overwritten on every pattern, so the last pattern decides the tile size; with no
				// patterns the tile is 0 by 0.
				fTileWidth = 2 * fOffsetX;
				fTileHeight = 2 * fOffsetY;

				// Slice up this line
				line.Children.Add(new LineGeometry(new Point(0.5*fOffsetX, 0), new Point(0, 0.5*fOffsetY)));
				line.Children.Add(new LineGeometry(new Point(1.5*fOffsetX, 0), new Point(0, 1.5*fOffsetY)));
				line.Children.Add(new LineGeometry(new Point(0.5*fOffsetX, 2*fOffsetY), new Point(2*fOffsetX, 0.5*fOffsetY)));
				line.Children.Add(new LineGeometry(new Point(1.5*fOffsetX, 2*fOffsetY), new Point(2*fOffsetX, 1.5*fOffsetY)));
			}

			// Background fills the whole tile and is added to the drawing before the lines, so the
			// lines paint over it.
			GeometryDrawing background = new GeometryDrawing(new SolidColorBrush(clrBackColor), null, new RectangleGeometry(new Rect(0, 0, fTileWidth, fTileHeight)));

			SolidColorBrush scb = new SolidColorBrush(clrForeColor);
			Pen pen = new Pen(scb, 1);
			// Frozen brushes and pens are immutable in WPF and can be shared across threads.
			scb.Freeze();
			pen.Freeze();

			SolidColorBrush scbRed = new SolidColorBrush(Colors.Red);
			Pen penRed = new Pen(scbRed, 1);
			scbRed.Freeze();
			penRed.Freeze();

			GeometryDrawing dLine = null;
			GeometryDrawing dRect = null;

			dLine = new GeometryDrawing(null, pen, line);

			if (rect.Children.Count > 0)
			{
				dRect = new GeometryDrawing(null, penRed, rect);
			}

			DrawingGroup drawing = new DrawingGroup();
			if (bAntialias)
			{
				drawing.SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);
			}
			if (dRect != null)
			{
				drawing.Children.Add(dRect);
			}
			drawing.Children.Add(background);
			drawing.Children.Add(dLine);

			brush.Drawing = drawing;
			brush.Stretch = Stretch.None;
			// Absolute viewport units make the tile size device-independent units rather than a
			// fraction of the filled area.
			brush.ViewportUnits = BrushMappingMode.Absolute;
			brush.Viewport = new Rect(0, 0, fTileWidth, fTileHeight);
			brush.TileMode = TileMode.Tile;
			brush.Freeze();

			return brush;
		}

		/// <summary>
		/// Example: (0,0)-(5,0) becomes (0,0)-(6,0), while Y stays put because Y1 equals Y2.
		/// </summary>
		private static LineGeometry mp_GLine(int X1, int Y1, int X2, int Y2)
		{
			// GLine doesn't draw the end pixel, which is strange... So we bump it down 1 pixel in both directions, if needed...
			// We also have to add an extra end pixel for horizontal and vertical lines...
			if (X1 != X2) X2++;
			if (Y1 != Y2) Y2++;

			return new LineGeometry(new Point(X1, Y1), new Point(X2, Y2));
		}

		private static LineGeometry mp_GPoint(int X1, int Y1)
		{
			// A one-unit diagonal from (X1,Y1) stands in for a single pixel.
			return new LineGeometry(new Point(X1, Y1), new Point(X1 + 1, Y1 + 1));
		}

		private static RectangleGeometry mp_GRect(int X, int Y, int Width, int Height)
		{
			return new RectangleGeometry(new Rect(X, Y, Width, Height));
		}
	}
}
