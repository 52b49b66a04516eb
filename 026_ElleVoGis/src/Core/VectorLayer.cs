/*
 * Draws a vector GIS layer into one WPF drawing visual, and does the costly work off the UI
 * thread. Cull records the visible area and flags the layer when its source extent lies outside
 * that area. Render(double) shifts the last drawing to follow a pan and cancels any pending
 * request. It then starts a delayed background query that clips, thins, simplifies and styles
 * features in source coordinates into a DrawingObjects container. A continuation on the UI thread
 * draws that container, geometries first and then labels. The same envelope and styling also drive
 * a CAD entity export and a small hit test. Each query opens and closes the data source around
 * itself.
 */
using ElleVo.Gis.Layers;
using ElleVo.Gis.Symbology;
using ElleVo.Maps;
using NetTopologySuite.Geometries;
using NetTopologySuite.Simplify;
using NetTopologySuite.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Point = System.Windows.Point;
using Geometry = NetTopologySuite.Geometries.Geometry;
using GeometryCollection = NetTopologySuite.Geometries.GeometryCollection;

namespace ElleVo.Gis.Core
{
    using Common.Cad;
    using Common.Extensions;
    using NetTopologySuite.Features;
    using System.Collections.Concurrent;
    
    /// <summary>
    /// 处理矢量图层，这里涉及多线程
    /// </summary>
    internal class VectorLayer : GisMapEntityLayer
    {
        /// <summary>
        /// The single visual that all drawing goes into; Render(DrawingObjects) and ClearVisual
        /// reopen it, and reopening it throws away its earlier content.
        /// </summary>
        private readonly VectorLayerVisual _vectorVisual;
        /// <summary>
        /// Set by Cull when the source extent misses the visible envelope. Both the background
        /// render and the CAD export read it and then produce nothing.
        /// </summary>
        private bool _isCulled;

        // 针对大跨度多次拖动时的优化
        private Point? _renderedWindowLocation;
        /// <summary>
        /// Paired with _renderedWindowLocation: the view position of the window corner at the last
        /// finished draw. Render(double) compares against it to translate the stale drawing while a
        /// new one is prepared.
        /// </summary>
        private Point? _renderedViewOrigin;
        /// <summary>
        /// Source for the newest render request; Render(double) cancels the previous source before
        /// replacing it, so older requests stop early or skip their drawing.
        /// </summary>
        private CancellationTokenSource? _cancellationTokenSource;

        /// <summary>
        /// Visible area in map coordinates, with y growing upward, written by Cull. It starts as a
        /// null envelope, so until Cull runs its centre is not valid and renders and exports yield
        /// nothing.
        /// </summary>
        private Envelope _mapEnvelope = new Envelope();

        /// <summary>
        /// The extent loading is queued on the thread pool before the visual is created and added.
        /// The constructor therefore returns without waiting for the data source.
        /// </summary>
        public VectorLayer(Map map, VectorGisLayer vectorGisLayer, MapLayer parentLayer = null)
            : base(map, vectorGisLayer, parentLayer)
        {
            // Reading the extent may be slow, so it runs in the background; WorldRect is filled in
            // later, and a render is requested when it is done.
            Task.Run(() =>
            {
                DoDeferredLoading(vectorGisLayer);
            });
            _vectorVisual = new VectorLayerVisual(this);
            AddVisual(_vectorVisual);
        }

        /// <summary>
        /// Opens the source only long enough to read its extent into WorldRect. It then queues a
        /// render through the dispatcher, because this runs on a pool thread and drawing must
        /// happen on the UI thread.
        /// </summary>
        private void DoDeferredLoading(VectorGisLayer vectorGisLayer)
        {
            vectorGisLayer.VectorDataSource.Open();
            WorldRect = vectorGisLayer.VectorDataSource.GetExtents().ToRect();
            vectorGisLayer.VectorDataSource.Close();

            // 要在主线程中更新界面
            Dispatcher.InvokeWithoutBlocking(Render);
        }

        /// <summary>
        /// Hit test: queries features inside a small square around the position. Matches that are
        /// lines are kept only if they actually cross the square. When nothing matches it returns
        /// null rather than an empty collection.
        /// </summary>
        internal FeatureCollection? FindFeatures(Common.Coordinates.Projected2D position, int maxFeaturesToGet)
        {
            var e = position.Easting.Projected2DValue;
            var n = position.Northing.Projected2DValue;

            // The half size is 5 divided by Scale. With Scale 0.5 the offset is 10, which gives a
            // square 20 map units wide; doubling Scale halves the square.
            var offset = 5.0 / Map.Scale;
            var env = new Envelope(new Coordinate(e - offset, n - offset), new Coordinate(e + offset, n + offset));
            // The square is converted to source coordinates because the data source query and the
            // clipper both work in source space.
            var srcEnv = VectorGisLayer.ToSource(env);

            var features = VectorGisLayer.VectorDataSource.GetFeatures(srcEnv, maxFeaturesToGet);
            if (features.Count == 0) { return null; }

            // The source query matches by envelope, so a line whose bounding box touches the
            // square may still miss it. Clipping to the square shows whether any part lies inside.
            // Points, polygons and other types are kept just as returned.
            var clipper = new CohenSutherlandLineClipping(srcEnv.MinX, srcEnv.MinY, srcEnv.MaxX, srcEnv.MaxY);
            // The loop walks backward so that RemoveAt does not shift the indexes still to be
            // visited.
            for (var i = features.Count - 1; i >= 0; i--)
            {
                switch (features[i].Geometry)
                {
                    case LineString line:
                        if (clipper.ClipLineString(line).IsEmpty)
                        {
                            features.RemoveAt(i);
                        }

                        break;

                    case MultiLineString multiLine:
                        if (clipper.ClipLineString(multiLine).IsEmpty)
                        {
                            features.RemoveAt(i);
                        }

                        break;
                }
            }

            return features;
        }

        /// <summary>
        /// Stores the visible area in two forms: CullRect, used for clipping the drawing, and
        /// _mapEnvelope, used for queries. It then recomputes the culled flag from the data source
        /// extent.
        /// </summary>
        public override void Cull(Rect cullRect)
        {
            // An empty rectangle leaves the previous CullRect, envelope and culled flag unchanged.
            if (cullRect.IsEmpty) { return; }

            // Flips the rectangle into y-up space by using -Bottom as its new top. For example,
            // Left 100, Top -500, Width 200, Height 300 gives Rect(100, 200, 200, 300).
            CullRect = new Rect(cullRect.Left, -cullRect.Bottom, cullRect.Width, cullRect.Height);

            // Envelope takes x1, x2, y1, y2 and orders each pair. With the numbers above it spans
            // X 100..300 and Y 200..500, matching the flipped CullRect.
            _mapEnvelope = new Envelope(cullRect.Left, cullRect.Right, -cullRect.Top, -cullRect.Bottom);

            var srcExt = VectorGisLayer.VectorDataSource.GetExtents();

            // The layer counts as culled only when its whole source extent misses the visible
            // area. The extent is read again on every call.
            _isCulled = !srcExt.Intersects(VectorGisLayer.ToSource(_mapEnvelope));
        }

        /// <summary>
        /// Debounces rapid requests with a one-second wait. A cancellation during the wait throws,
        /// and so does any failure in GetDrawingObjects; both are caught and turned into null.
        /// Render then ignores the null and keeps the current drawing.
        /// </summary>
        private async Task<DrawingObjects?> GetDrawingObjectsAsync(Envelope envelope, double scale, CancellationToken cancellationToken)
        {
            try
            {
                // 避免不断操作卡顿，但总延时过大时可能导致渲染过滞后，应该全局包含在 try-catch 块中
                await Task.Delay(1000, cancellationToken);
                return GetDrawingObjects(envelope, scale, cancellationToken);
            }
            catch (Exception)
            {
                // ignored
            }

            return null;
        }

        /// <summary>
        /// Returns an empty container when the envelope centre is invalid, the scale is zero or the
        /// layer is culled. Drawing an empty container clears the visual. It returns null on
        /// cancellation or on any exception, and a null leaves the existing drawing in place.
        /// </summary>
        private DrawingObjects? GetDrawingObjects(Envelope targetEnvelope, double scale, CancellationToken cancellationToken)
        {
            var sourceEnvelope = VectorGisLayer.ToSource(targetEnvelope);

            var drawingObjects = new DrawingObjects();
            if (!sourceEnvelope.Centre.IsValid) { return drawingObjects; }

            if (scale == 0) { return drawingObjects; }

            if (_isCulled) { return drawingObjects; }

            try
            {
                // 可视区域内所对应源数据中的宽度
                var width = sourceEnvelope.Width / (targetEnvelope.Width * scale) * DistanceToleranceMultiplier;
                var cullLength = width * CullLengthMultiplier;
                // Point thinning uses this grid later. Because the cell size grows with width,
                // more points share a cell as the view zooms out.
                var hexGrid = new HexGrid(width * HexGridMultiplier);

                var clipper = new CohenSutherlandLineClipping(sourceEnvelope.MinX, sourceEnvelope.MinY, sourceEnvelope.MaxX, sourceEnvelope.MaxY);

                // The source is opened only after the early checks. The finally block closes it on
                // every way out of the try, including the return when no features are found.
                VectorGisLayer.VectorDataSource.Open();

                // 在这里获取数据源的要素
                var features = VectorGisLayer.VectorDataSource.GetFeatures(sourceEnvelope, cancellationToken: cancellationToken);
                if (features == null) { return drawingObjects; }

                var total = 0;
                foreach (var feature in features)
                {
                    if (feature.Geometry == null || feature.Geometry.IsEmpty) { continue; }

                    // Collections are split into their members, so each part is checked, clipped,
                    // styled and labelled on its own.
                    var geometries = GetActualGeometries(feature.Geometry);
                    foreach (var geom in geometries)
                    {
                        var geometry = geom;

                        // Parts whose own envelope misses the visible area are skipped, even when
                        // the feature as a whole was matched.
                        if (!sourceEnvelope.Intersects(geometry.EnvelopeInternal)) { continue; }

                        switch (geometry)
                        {
                            // 它们的 OgcGeometryType 属性值都是 LineString，表示这个几何对象是 LineString 类型或其派生类的实例。
                            // LineString 是 NetTopologySuite 库中一个基本的几何类型，用于表示由一系列直线段连接的二维线段
                            case ILineal:
                                // 选择性剔除可忽略的线
                                if (feature.BoundingBox.Width < cullLength * 2 && feature.BoundingBox.Height < cullLength) { continue; }

                                // The size test above uses the whole feature's bounding box: it
                                // drops lines narrower than twice cullLength and lower than
                                // cullLength. Below, a single line shorter than cullLength is
                                // dropped, and multi-lines pass cullLength to the clipper. Each
                                // continue here moves to the next part of the feature.
                                switch (geometry)
                                {
                                    case LineString line:
                                        // 选择性剔除可忽略的线
                                        if (line.Length < cullLength) { continue; }

                                        geometry = clipper.ClipLineString(line);
                                        break;

                                    case MultiLineString multiLine:
                                        geometry = clipper.ClipLineString(multiLine, cullLength);
                                        break;
                                }

                                // A line that only passed near the envelope can clip to nothing,
                                // and such parts are not drawn.
                                if (geometry.IsEmpty)
                                {
                                    continue;
                                }
                                break;

                            case IPolygonal:
                                // Polygons are cut to the source envelope, so only the visible
                                // portion is simplified, transformed and drawn.
                                var c = new RectangleClipPolygon(sourceEnvelope, geometry.PrecisionModel);
                                geometry = c.Clip(geometry);
                                break;
                        }

                        // 超出一定精度就作简化
                        if (VectorGisLayer.VectorGisLayerConfig.ShouldReduce && width > MinReductionTolerance)
                        {
                            // Douglas-Peucker simplification uses width as its distance tolerance,
                            // so vertices within width of the simplified shape are removed. It can
                            // reduce a small geometry to empty, and such a geometry is skipped.
                            geometry = DouglasPeuckerSimplifier.Simplify(geometry, width);
                            if (geometry.IsEmpty) { continue; }
                        }

                        // 选择性绘制点
                        if (geometry is NetTopologySuite.Geometries.Point point && hexGrid.Add(point.X, point.Y) > 1) { continue; }

                        // The style is chosen per feature, so every part of one feature shares the
                        // same vector and label style.
                        var layerStyle = VectorGisLayer.VectorGisLayerConfig.Theme.GetLayerStyle(feature);

                        // Clipping, simplification and point thinning all happen in source
                        // coordinates. Only the surviving geometry is moved to target coordinates,
                        // which drawing and label placement expect.
                        geometry = VectorGisLayer.ToTarget(geometry);

                        drawingObjects.Geometries.Add(new Tuple<Geometry, VectorStyle>(geometry, layerStyle.VectorStyle));

                        // 文字标注
                        foreach (var label in CreateLabels(feature,
                                     geometry,
                                     VectorGisLayer.VectorGisLayerConfig.Theme.GetFeatureText(feature),
                                     layerStyle.LabelStyle,
                                     Map))
                        {
                            // CreateLabels can yield null, for a line too short for its text or a
                            // geometry without a centre, and those entries are not stored.
                            if (label == null) { continue; }

                            drawingObjects.Labels.Add(label);
                        }

                        // Cancellation is checked once per part. Returning null throws away
                        // everything built so far and keeps the previous drawing on screen.
                        if (cancellationToken.IsCancellationRequested)
                        {
                            return null;
                        }
                    }

                    total++;
                }
            }
            catch (Exception)
            {
                // Any failure while reading or processing yields null, so the visual keeps its old
                // content instead of being cleared.
                drawingObjects = null;
                // ignored
            }
            finally
            {
                VectorGisLayer.VectorDataSource.Close();
            }

            return drawingObjects;
        }

        // 处理普通图形
        private static IEnumerable<Geometry> GetActualGeometries(Geometry geometry)
        {
            // Only one level is flattened; a collection nested inside a collection comes back
            // whole.
            if (geometry is GeometryCollection geometryCollection)
            {
                foreach (var g in geometryCollection.Geometries)
                {
                    yield return g;
                }
            }
            else
            {
                yield return geometry;
            }
        }

        // 处理成立的图形
        private void Render(DrawingObjects drawingObjects, CancellationToken cancellationToken)
        {
            // A null result or a cancelled request leaves the visual and its pan translation
            // untouched.
            if (drawingObjects == null || cancellationToken.IsCancellationRequested) { return; }

            // Drops the temporary pan translation set by Render(double), because the new content
            // is already placed for the current view.
            RenderTransform = null;
            Opacity = VectorGisLayer.VectorGisLayerConfig.Theme.Opacity;

            // try: 切换图层后，出现异常，崩溃，无法恢复，提示场景“赋值为空”
            // Value cannot be null. Parameter name: scene，此时定位（鼠标移动框）还在在运作
            try
            {
                // Opening the visual replaces its previous drawing. The clips pushed below stay in
                // force until the using block closes the context, so no Pop is needed.
                using (var dc = _vectorVisual.RenderOpen())
                {
                    var theme = VectorGisLayer.VectorGisLayerConfig.Theme;
                    var windowRect = Map.WindowRect;
                    // The window's bottom-left corner serves as the origin offset for every
                    // world-to-view conversion in this pass.
                    var offsetX = windowRect.BottomLeft.X;
                    var offsetY = windowRect.BottomLeft.Y;

                    // opacity mask is used to skip rendering the same area as the above layers
                    if (theme.ApplyOpacityMask)
                    {
                        if (!theme.OpacityMask.IsEmpty)
                        {
                            // The theme's mask rectangle is excluded from the cull rectangle, so
                            // the area already covered by layers above is left undrawn.
                            var maskRect = TransformWorldToViewOptimized(theme.OpacityMask, offsetX, offsetY);
                            var maskRectGeom = new RectangleGeometry(new Rect(maskRect.Left, maskRect.Top + maskRect.Height, maskRect.Width, maskRect.Height));

                            var clipGeometry = new CombinedGeometry(GeometryCombineMode.Exclude,
                                new RectangleGeometry(TransformWorldToViewOptimized(CullRect, offsetX, offsetY)), maskRectGeom);

                            // This clip and the cull clip pushed next are nested, so drawing is
                            // limited to their intersection.
                            dc.PushClip(clipGeometry);
                        }
                    }

                    var cullRectGeometry = new RectangleGeometry(TransformWorldToViewOptimized(CullRect, offsetX, offsetY));
                    // Everything is clipped to the visible rectangle converted into view
                    // coordinates.
                    dc.PushClip(cullRectGeometry);

                    // make sure the texts are added after we rendered our geometries to make sure they are on top of our geometries
                    // push the labels later so they are not hidden by the features
                    // drawing objects can be not moved to main threaded
                    for (var i = 0; i < drawingObjects.Geometries.Count; i++)
                    {
                        // Geometries are drawn before labels so that text sits on top.
                        // Cancellation is checked only at indexes 0, 10, 20 and so on; a break
                        // leaves a partly drawn visual.
                        var geometryStylePair = drawingObjects.Geometries[i];
                        RenderGeometry(dc, geometryStylePair.Item1, geometryStylePair.Item2);
                        if (i % 10 == 0 && cancellationToken.IsCancellationRequested)
                        {
                            break;
                        }
                    }

                    for (var i = 0; i < drawingObjects.Labels.Count; i++)
                    {
                        // Labels are drawn in the order CreateLabels produced them, with the same
                        // every-tenth-item cancellation check.
                        RenderLabel(dc, drawingObjects.Labels[i]);
                        if (i % 10 == 0 && cancellationToken.IsCancellationRequested)
                        {
                            break;
                        }
                    }
                }

                // Recorded only after a draw that did not throw. Render(double) later compares the
                // current projection of this corner against the stored view origin to shift this
                // drawing.
                _renderedWindowLocation = Map.WindowRect.Location;
                _renderedViewOrigin = Map.Projection.WorldToView(_renderedWindowLocation.Value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opening and closing a render context without drawing anything empties the visual.
        /// </summary>
        private void ClearVisual()
        {
            using (_vectorVisual.RenderOpen())
            {
            }
        }

        /// <summary>
        /// Must be called on a thread with a synchronization context, normally the UI thread:
        /// FromCurrentSynchronizationContext throws otherwise, and the continuation needs that
        /// context to touch the visual.
        /// </summary>
        public override void Render(double scale)
        {
            if (scale == 0) { return; }

            // CurrentScale is updated even when the layer is hidden and nothing is drawn.
            CurrentScale = scale;

            if (Visibility is not Visibility.Visible)
            {
                ClearVisual();
                return;
            }

            if (_renderedWindowLocation.HasValue && _renderedViewOrigin.HasValue)
            {
                // For example, suppose the stored corner was drawn at view (0, 0) and now projects
                // to (30, -10). The old drawing is then moved by (30, -10) until fresh content
                // replaces it.
                var delta = Map.Projection.WorldToView(_renderedWindowLocation.Value) - _renderedViewOrigin.Value;
                var matrix = Matrix.Identity;
                matrix.Translate(delta.X, delta.Y);
                RenderTransform = new MatrixTransform(matrix);
            }

            // Cancelling stops the previous request during its delay or fetch, or makes its result
            // be skipped.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();

            // The fetch runs on the thread pool, and drawing runs on the captured UI context.
            // GetDrawingObjectsAsync catches its own exceptions, so t.Result is null rather than
            // throwing when the work failed or was cancelled.
            Task
                .Run(() => GetDrawingObjectsAsync(_mapEnvelope, scale, _cancellationTokenSource.Token))
                .ContinueWith(t => Render(t.Result, _cancellationTokenSource.Token),
                    TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Skips a style that is disabled or out of range. Visibility is judged by 1 / Scale: at
        /// Scale 0.001 that is 1000, which must lie between MinVisible and MaxVisible. Pens and
        /// brushes come from a context cached per scale.
        /// </summary>
        protected void RenderGeometry(DrawingContext dc, Geometry feature, VectorStyle style)
        {
            if (feature == null || feature.IsEmpty) { return; }
            if (!style.Enabled) { return; }

            var scale = Map.Scale;
            var visibleToUser = 1 / scale;
            if (visibleToUser > style.MaxVisible || visibleToUser < style.MinVisible) { return; }

            // 获取缓存的渲染上下文，避免重复创建 Pen 和 SymbolImage
            var renderContext = style.RenderStyle.GetCachedRenderContext(scale);

            var windowRect = Map.WindowRect;
            var offsetX = windowRect.BottomLeft.X;
            var offsetY = windowRect.BottomLeft.Y;

            // 循环遍历所有几何组件，使用预计算的世界到视口转换
            RenderGeometryOptimized(dc, feature, renderContext, offsetX, offsetY, style);
        }

        /// <summary>
        /// 为了效率在相同工作时放弃抽象
        /// </summary>
        /// <param name="dc"></param>
        /// <param name="feature"></param>
        /// <param name="renderContext"></param>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        /// <param name="style"></param>
        protected void RenderGeometryOptimized(DrawingContext dc, Geometry feature,
            RenderStyle.CachedRenderContext renderContext, double offsetX, double offsetY, VectorStyle style)
        {
            // Dispatches on the OGC type. Collections recurse into their non-empty members with
            // the same context and style; types without a case draw nothing.
            if (feature == null || feature.IsEmpty) { return; }

            var ogcType = feature.OgcGeometryType;

            switch (ogcType)
            {
                // NetTopologySuite.Geometries.OgcGeometryType 枚举匹配分支，用于根据不同的几何类型执行相应的绘制操作
                // 1,Point 几何类型枚举：OgcGeometryType.Point，表示几何对象是点类型 (Point)，在二维空间中表示一个具体的位置坐标。
                // 2,LineString 几何类型枚举：OgcGeometryType.LineString，表示几何对象是线段类型 (LineString)，由一系列的直线段连接起来的路径。
                // 3,Polygon 几何类型枚举：OgcGeometryType.Polygon，表示几何对象是多边形类型 (Polygon)，由一个或多个闭合线段组成的二维区域，通常用于表示地理空间上的区域。
                // 4,MultiPoint 几何类型枚举：OgcGeometryType.MultiPoint，表示几何对象是多点集类型 (MultiPoint)，是一个由多个点组成的集合。
                // 5,MultiLineString 几何类型枚举：OgcGeometryType.MultiLineString，表示几何对象是多线段类型 (MultiLineString)，由多个线段组成的集合。
                // 6,MultiPolygon 几何类型枚举：OgcGeometryType.MultiPolygon，表示几何对象是多边形集合类型 (MultiPolygon)，是一个由多个多边形组成的集合。
                // 7，GeometryCollection 几何类型枚举：OgcGeometryType.GeometryCollection，表示几何对象是几何体集合类型 (GeometryCollection)，是一个由多个不同类型的几何对象组成的集合。

                case OgcGeometryType.Polygon:
                    DrawPolygon(dc, (NetTopologySuite.Geometries.Polygon)feature, renderContext, offsetX, offsetY);
                    break;

                case OgcGeometryType.MultiPolygon:
                    DrawMultiPolygon(dc, (MultiPolygon)feature, renderContext, offsetX, offsetY);
                    break;

                case OgcGeometryType.LineString:
                    DrawLineString(dc, (LineString)feature, renderContext, offsetX, offsetY);
                    break;
                case OgcGeometryType.MultiLineString:
                    DrawMultiLineString(dc, (MultiLineString)feature, renderContext, offsetX, offsetY);
                    break;

                case OgcGeometryType.Point:
                    DrawPoint(dc, (NetTopologySuite.Geometries.Point)feature, renderContext, offsetX, offsetY, style.RenderStyle.SymbolImage);
                    break;

                case OgcGeometryType.MultiPoint:
                    DrawMultiPoint(dc, (MultiPoint)feature, renderContext, offsetX, offsetY, style.RenderStyle.SymbolImage);
                    break;

                case OgcGeometryType.GeometryCollection:
                    var coll = (GeometryCollection)feature;
                    for (var i = 0; i < coll.NumGeometries; i++)
                    {
                        var geom = coll[i];
                        if (!geom.IsEmpty)
                        {
                            RenderGeometryOptimized(dc, geom, renderContext, offsetX, offsetY, style);
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// A symbol image, when the cached context has one, is centred on the point at its cached
        /// size. Otherwise a circle of SymbolRadius is filled and outlined.
        /// </summary>
        private static void DrawPoint(DrawingContext dc, NetTopologySuite.Geometries.Point point,
                            RenderStyle.CachedRenderContext renderContext, double offsetX, double offsetY,
                            ImageSource symbolImage)
        {
            if (point.IsEmpty) { return; }

            // 直接计算视口坐标，避免调用公共方法
            var coordinate = point.Coordinate;
            // Uses the same mapping as TransformWorldToViewOptimized: x minus the offset, and y
            // negated then minus the offset.
            var viewPoint = new Point(coordinate.X - offsetX, -coordinate.Y - offsetY);

            if (renderContext.HasSymbolImage)
            {
                var rect = new Rect(
                    viewPoint.X - renderContext.SymbolImageWidth / 2,
                    viewPoint.Y - renderContext.SymbolImageHeight / 2,
                    renderContext.SymbolImageWidth,
                    renderContext.SymbolImageHeight);
                dc.DrawImage(symbolImage, rect);
            }
            else
            {
                dc.DrawEllipse(renderContext.SymbolFillBrush, renderContext.LinePen, viewPoint,
                    renderContext.SymbolRadius, renderContext.SymbolRadius);
            }
        }


        /// <summary>
        /// Draws each non-empty member point with the shared context and symbol.
        /// </summary>
        private static void DrawMultiPoint(DrawingContext dc, MultiPoint multiPoint,
                                    RenderStyle.CachedRenderContext renderContext, double offsetX, double offsetY, ImageSource symbol)
        {
            for (var i = 0; i < multiPoint.NumGeometries; i++)
            {
                var point = (NetTopologySuite.Geometries.Point)multiPoint[i];
                if (!point.IsEmpty)
                {
                    DrawPoint(dc, point, renderContext, offsetX, offsetY, symbol);
                }
            }
        }

        /// <summary>
        /// Each segment is a separate DrawLine call with the cached pen; a line with fewer than two
        /// points draws nothing.
        /// </summary>
        private static void DrawLineString(DrawingContext dc, LineString line,
                    RenderStyle.CachedRenderContext renderContext, double offsetX, double offsetY)
        {
            if (line.IsEmpty) { return; }

            // 直接创建视口坐标数组，使用预计算的偏移量
            var viewPoints = TransformWorldToViewOptimized(line.Coordinates, offsetX, offsetY);

            // 直接使用缓存的 Pen
            var pen = renderContext.LinePen;

            // 循环绘制线段
            for (int i = 1; i < viewPoints.Length; i++)
            {
                dc.DrawLine(pen, viewPoints[i - 1], viewPoints[i]);
            }
        }

        /// <summary>
        /// Draws each non-empty member line with the shared context.
        /// </summary>
        private static void DrawMultiLineString(DrawingContext dc, MultiLineString lines,
             RenderStyle.CachedRenderContext renderContext, double offsetX, double offsetY)
        {
            for (var i = 0; i < lines.NumGeometries; i++)
            {
                var line = (LineString)lines[i];
                if (!line.IsEmpty)
                {
                    DrawLineString(dc, line, renderContext, offsetX, offsetY);
                }
            }
        }

        /// <summary>
        /// Builds one StreamGeometry from all rings and fills it with the EvenOdd rule. Areas
        /// covered by both the exterior and an interior ring count twice and stay unfilled, which
        /// produces holes.
        /// </summary>
        private static void DrawPolygon(DrawingContext dc, NetTopologySuite.Geometries.Polygon polygon,
                            RenderStyle.CachedRenderContext renderContext, double offsetX, double offsetY)
        {
            if (polygon.IsEmpty) { return; }

            var geometry = new StreamGeometry
            {
                FillRule = FillRule.EvenOdd
            };

            using (var gc = geometry.Open())
            {
                // 创建外环
                var exteriorPoints = TransformWorldToViewOptimized(polygon.ExteriorRing.Coordinates, offsetX, offsetY);
                // The figure starts at the first point and PolyLineTo then visits every point,
                // including the first again. The figure is filled and closed.
                gc.BeginFigure(exteriorPoints[0], true, true);
                gc.PolyLineTo(exteriorPoints, true, true);

                // 解决多边形挖空的问题
                if (polygon.NumInteriorRings > 0)
                {
                    // Each interior ring becomes its own closed figure inside the same geometry,
                    // so EvenOdd cuts it out of the exterior.
                    foreach (LineString ring in polygon.InteriorRings)
                    {
                        var interiorPoints = TransformWorldToViewOptimized(ring.Coordinates, offsetX, offsetY);
                        gc.BeginFigure(interiorPoints[0], true, true);
                        gc.PolyLineTo(interiorPoints, true, true);
                    }
                }
            }

            // 直接使用缓存资源
            dc.DrawGeometry(renderContext.FillBrush, renderContext.LinePen, geometry);
        }


        /// <summary>
        /// Draws each non-empty member polygon separately with the shared context.
        /// </summary>
        public static void DrawMultiPolygon(DrawingContext dc, MultiPolygon pols,
                                RenderStyle.CachedRenderContext renderContext, double offsetX, double offsetY)
        {
            for (var i = 0; i < pols.NumGeometries; i++)
            {
                var polygon = (NetTopologySuite.Geometries.Polygon)pols[i];
                if (!polygon.IsEmpty)
                {
                    DrawPolygon(dc, polygon, renderContext, offsetX, offsetY);
                }
            }
        }

        /// <summary>
        /// Coordinate lists take the offset shortcut from the window's bottom-left corner; the
        /// Point overloads below go through Map.Projection instead.
        /// </summary>
        private static IList<Point> TransformWorldToView(IReadOnlyList<Coordinate> vertices, Map map)
        {
            // 获取窗口矩形信息
            var windowRect = map.WindowRect;
            return TransformWorldToViewOptimized(vertices, windowRect.BottomLeft.X, windowRect.BottomLeft.Y);
        }

        private static IList<Point> TransformWorldToView(ICollection<Point> vertices, Map map)
        {
            var screenPoints = new List<Point>(vertices.Count);
            screenPoints.AddRange(vertices.Select(item => map.Projection.WorldToView(item)));
            return screenPoints;
        }

        private static Point TransformWorldToView(Point point, Map map)
        {
            return map.Projection.WorldToView(point);
        }

        private static Point TransformViewToWorld(Point point, Map map)
        {
            return map.Projection.ViewToWorld(point);
        }

        /// <summary>
        /// 将世界坐标矩形转换为视口坐标矩形
        /// 
        /// 用于把地理坐标系统中的矩形区域（通常基于经纬度或地理坐标系）转换为屏幕上的像素坐标矩形，
        /// 方便在界面上绘制和显示地理数据
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="map"></param>
        /// <returns></returns>
        private static Rect TransformWorldToView(Rect rect, Map map)
        {
            // A Rect built from two opposite corners orders its own bounds, so it does not matter
            // which corner ends up larger after projection.
            var maxPoint = TransformWorldToView(rect.TopLeft, map);
            var point = TransformWorldToView(rect.BottomRight, map);
            return new Rect(maxPoint, point);
        }

        /// <summary>
        /// 优化的世界坐标矩形转视口坐标矩形方法，减少方法调用开销
        /// - 将 Rect 转换为视口坐标
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        /// <returns></returns>
        private static Rect TransformWorldToViewOptimized(Rect rect, double offsetX, double offsetY)
        {
            // 直接计算两个角点的视口坐标
            var topLeft = rect.TopLeft;
            var bottomRight = rect.BottomRight;

            // Y 轴翻转需要特别注意
            var minX = topLeft.X - offsetX;
            // Negating y turns map-up into view-down. For example, with offset (100, -500), the
            // point (150, 400) maps to (50, 100).
            var minY = -topLeft.Y - offsetY;
            var maxX = bottomRight.X - offsetX;
            var maxY = -bottomRight.Y - offsetY;

            return new Rect(new Point(minX, minY), new Point(maxX, maxY));
        }

        /// <summary>
        /// 优化的坐标数组转换方法，使用预计算的偏移量
        /// - 将 NetTopologySuite.Geometries.Geometry 中的 Coordinate 数组转换为视口坐标
        /// </summary>
        /// <param name="vertices"></param>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        /// <returns></returns>
        private static Point[] TransformWorldToViewOptimized(IReadOnlyList<Coordinate> vertices, double offsetX, double offsetY)
        {
            // Allocates exactly one view point per coordinate, in the same order, with no
            // projection call per vertex.
            var count = vertices.Count;
            var screenPoints = new Point[count];

            for (int i = 0; i < count; i++)
            {
                var coord = vertices[i];
                // 直接计算，避免方法调用开销
                screenPoints[i] = new Point(coord.X - offsetX, -coord.Y - offsetY);
            }

            return screenPoints;
        }

        private static Point TransformWorldToView(Coordinate coordinate, Map map)
        {
            return map.Projection.WorldToView(coordinate.X, coordinate.Y);
        }

        /// <summary>
        /// Plain Euclidean distance in coordinate units; CreateLabel uses it to walk along segment
        /// lengths.
        /// </summary>
        private static double Distance(Coordinate from, Coordinate to)
        {
            var dx = to.X - from.X;
            var dy = to.Y - from.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Yields nothing for empty text, a disabled style or an out-of-range scale. Lines get one
        /// label per LineString part; every other geometry gets one label placed around its
        /// envelope centre.
        /// </summary>
        private IEnumerable<BaseLabel?> CreateLabels(IFeature feature, Geometry geometry, string text, LabelStyle style, Map map)
        {
            if (string.IsNullOrEmpty(text)) { yield break; }
            if (!style.Enabled) { yield break; }

            var scale = 1 / map.Scale;
            if (scale > style.MaxVisible || scale < style.MinVisible) { yield break; }

            // The font size is FontSize divided by Scale, capped at MaxFontEmSize. For example,
            // FontSize 12 at Scale 0.5 gives 24 unless the cap is lower.
            var formattedText = new FormattedText(text,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                style.TextStyle.Typeface,
                Math.Min(style.TextStyle.FontSize / Map.Scale, Constants.MaxFontEmSize),
                style.TextStyle.ForegroundBrush);

            var textSize = new Size(formattedText.Width, formattedText.Height);
            var rotation = style.TextStyle.Rotation;

            switch (geometry)
            {
                case ILineal:
                    // Each part of a multi-line gets its own label attempt, and each attempt may
                    // be null.
                    if (geometry is LineString line1)
                    {
                        yield return CreateLabel(line1, formattedText, style, map);
                    }
                    if (geometry is MultiLineString lines)
                    {
                        foreach (var geom in lines.Geometries)
                        {
                            if (geom is LineString line2)
                            {
                                yield return CreateLabel(line2, formattedText, style, map);
                            }
                        }
                    }
                    break;

                default:
                    // Centre is null for a null envelope. In that case a single null is yielded,
                    // and the caller skips it.
                    var worldCenter = geometry.EnvelopeInternal.Centre;
                    if (worldCenter == null)
                    {
                        yield return null;
                        yield break;
                    }

                    var viewCenter = TransformWorldToView(worldCenter, map);

                    // The alignment's numeric value scales a half-size shift. A horizontal value
                    // of 0 gives no shift, 1 shifts left by half the width and 2 by the full
                    // width. Vertically, 2 minus the value is used: a value of 2 gives no shift
                    // and 0 lifts the text by its full height.
                    var location = new Point(
                        viewCenter.X - textSize.Width * (int)style.TextPlacement.HorizontalAlignment * 0.5,
                        viewCenter.Y - textSize.Height * (2 - (int)style.TextPlacement.VerticalAlignment) * 0.5);

                    // Displacements are given in view units, so they are divided by Scale. Y is
                    // subtracted because view y grows downward.
                    location.X += style.TextPlacement.DisplacementX / map.Scale;
                    location.Y -= style.TextPlacement.DisplacementY / map.Scale;

                    yield return new Label(formattedText, rotation, location);
                    break;
            }
        }

        /// <summary>
        /// Places a label along a line in world coordinates and needs at least two coordinates. It
        /// returns null when the text does not fit.
        /// </summary>
        private BaseLabel? CreateLabel(LineString line, FormattedText formattedText, LabelStyle style, Map map)
        {
            // The label is dropped when the text width exceeds 90% of the line length.
            if (formattedText.Width > 0.9 * line.Length) { return null; }

            var startPoint = new Point(line.Coordinates[0].X, line.Coordinates[0].Y);
            var endPoint = new Point(line.Coordinates[1].X, line.Coordinates[1].Y);

            switch (style.TextPlacement.HorizontalAlignment)
            {
                case HorzAlignment.Left:
                    break;

                case HorzAlignment.Right:
                    // Right alignment starts at the last vertex and points back toward the one
                    // before it.
                    startPoint = new Point(line.Coordinates[line.NumPoints - 1].X, line.Coordinates[line.NumPoints - 1].Y);
                    endPoint = new Point(line.Coordinates[line.NumPoints - 2].X, line.Coordinates[line.NumPoints - 2].Y);
                    break;

                case HorzAlignment.Center:
                    // Walks the segments until the running length reaches half the total. For
                    // example, with segments of length 4 and 6 the half is 5: after the first
                    // segment the running total is 4; after the second it is 10.
                    var halfLength = line.Length / 2;
                    var currentLength = 0.0;
                    for (var i = 1; i < line.NumPoints; i++)
                    {
                        var distance = Distance(line.Coordinates[i - 1], line.Coordinates[i]);
                        currentLength += distance;
                        if (currentLength < halfLength) { continue; }

                        startPoint = new Point(line.Coordinates[i - 1].X, line.Coordinates[i - 1].Y);
                        endPoint = new Point(line.Coordinates[i].X, line.Coordinates[i].Y);

                        var vector = Point.Subtract(startPoint, endPoint);
                        vector.Normalize();
                        // Steps back from the segment end toward its start by the overshoot, which
                        // is 10 − 5 = 5 in the example, landing on the midpoint. The end point
                        // stays put, so the direction follows the segment.
                        startPoint = endPoint + (currentLength - halfLength) * vector;
                        break;
                    }
                    break;
            }

            var vector2 = Point.Subtract(endPoint, startPoint);
            // AngleBetween gives degrees in (-180, 180], measured from the positive x axis to the
            // text direction.
            var rotationAngle = Vector.AngleBetween(new Vector(1, 0), vector2);

            // upside down
            if (rotationAngle is > 90 or < -90)
            {
                rotationAngle += 180;
                vector2.Normalize();
                startPoint += formattedText.Width * vector2;
            }

            // The angle comes from world coordinates; only the anchor point is converted to view
            // coordinates here.
            return new Label(formattedText, rotationAngle, TransformWorldToView(startPoint, map));
        }

        /// <summary>
        /// Only Label instances are drawn. The rotation is negated because the angle was measured
        /// with y up, while view y grows downward. The transform is pushed only for a non-zero
        /// angle and popped right after the text.
        /// </summary>
        private static void RenderLabel(DrawingContext dc, BaseLabel label)
        {
            if (label is Label l)
            {
                var rotated = false;
                if (!l.Rotation.IsEqualTo(0))
                {
                    dc.PushTransform(new RotateTransform(-l.Rotation, l.Location.X, l.Location.Y));
                    rotated = true;
                }

                dc.DrawText(l.Text, l.Location);

                if (rotated)
                {
                    dc.Pop();
                }
            }
        }

        /// <summary>
        /// Returns the line unchanged when its start-to-end x direction already matches
        /// isRightToLeft. Otherwise it returns a reversed copy: a Stack enumerates the last pushed
        /// item first, so ToArray reverses the coordinates.
        /// </summary>
        private static LineString PositiveLineString(LineString line, bool isRightToLeft)
        {
            var startPoint = line.StartPoint;
            var dx = line.EndPoint.X - startPoint.X;

            if (isRightToLeft && dx < 0) { return line; }
            if (!isRightToLeft && dx >= 0) { return line; }

            var stack = new Stack<Coordinate>(line.Coordinates);
            var coordinates = stack.ToArray();
            return line.Factory.CreateLineString(coordinates);
        }

        /// <summary>
        /// Returns nothing when the layer is culled or the envelope centre is invalid. Any failure
        /// during export also yields an empty sequence.
        /// </summary>
        public override IEnumerable<AutoCadEntity> RenderToCadEntities()
        {
            var sourceEnv = VectorGisLayer.ToSource(_mapEnvelope);
            if (_isCulled || !sourceEnv.Centre.IsValid)
            {
                return Enumerable.Empty<AutoCadEntity>();
            }

            try
            {
                VectorGisLayer.VectorDataSource.Open();
                // ToList forces the lazy iterator to run now, while the source is open. Without
                // it, enumeration would happen after finally has closed the source.
                return DoRenderToCadEntities(VectorGisLayer.VectorDataSource).ToList();
            }
            catch (Exception)
            {
                return Enumerable.Empty<AutoCadEntity>();
            }
            finally
            {
                VectorGisLayer.VectorDataSource.Close();
            }
        }

        /// <summary>
        /// Unlike the screen path, this exports whole features that fall in the envelope, with no
        /// clipping, simplification or point thinning, and it has no delay.
        /// </summary>
        private IEnumerable<AutoCadEntity> DoRenderToCadEntities(IVectorDataSource vectorDataSource, CancellationToken? token = default)
        {
            var cancellationToken = token ?? CancellationToken.None;
            var sourceEnv = VectorGisLayer.ToSource(_mapEnvelope);
            if (!sourceEnv.Centre.IsValid) { yield break; }
            if (_isCulled) { yield break; }

            // The style for a null feature serves as the default, and its line brush becomes
            // DefaultBrush.
            var layerStyle = VectorGisLayer.VectorGisLayerConfig.Theme.GetLayerStyle(null);
            DefaultBrush = layerStyle.VectorStyle.RenderStyle.LineBrush;

            var features = vectorDataSource.GetFeatures(sourceEnv, cancellationToken: cancellationToken);
            foreach (var feature in features)
            {
                var featureGeometry = feature.Geometry;
                var style = VectorGisLayer.VectorGisLayerConfig.Theme.GetLayerStyle(feature);
                // Features without a style are left out of the export entirely, labels included.
                if (style != null)
                {
                    featureGeometry = VectorGisLayer.ToTarget(featureGeometry);

                    foreach (var entity in GeometryToCadEntity(featureGeometry, style.VectorStyle))
                    {
                        yield return entity;
                    }

                    foreach (var label in CreateLabels(feature,
                                 featureGeometry,
                                 VectorGisLayer.VectorGisLayerConfig.Theme.GetFeatureText(feature),
                                 style.LabelStyle,
                                 Map))
                    {
                        if (label is Label l)
                        {
                            // Converts the label to world space: the view location goes back
                            // through the projection, degrees become radians (90° gives π/2), and
                            // the height is FontSize / Scale.
                            var entity = new TextEntity
                            {
                                Origin = TransformViewToWorld(l.Location, Map),
                                TextString = l.Text.Text,
                                Rotation = l.Rotation * Math.PI / 180,
                                Height = style.LabelStyle.TextStyle.FontSize / Map.Scale,
                                Brush = style.LabelStyle.TextStyle.ForegroundBrush
                            };

                            yield return entity;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same enabled and 1 / Scale visibility checks as the screen path. Unhandled
        /// types yield nothing, and null entities from the converters are filtered out.
        /// </summary>
        private IEnumerable<AutoCadEntity> GeometryToCadEntity(Geometry geometry, VectorStyle style)
        {
            if (geometry == null || geometry.IsEmpty) { yield break; }
            if (!style.Enabled) { yield break; }

            var scale = 1 / Map.Scale;
            if (scale > style.MaxVisible) { yield break; }
            if (scale < style.MinVisible) { yield break; }

            switch (geometry.OgcGeometryType)
            {
                default:
                    yield break;
                case OgcGeometryType.Polygon:
                    var polygon = PolygonToCadEntity((NetTopologySuite.Geometries.Polygon)geometry, style.RenderStyle);
                    if (polygon == null) { yield break; }
                    yield return polygon;
                    break;

                case OgcGeometryType.MultiPolygon:
                    var polygons = MultiPolygonToCadEntity((MultiPolygon)geometry, style.RenderStyle);
                    foreach (var entity in polygons.Where(p => p != null))
                    {
                        yield return entity;
                    }
                    break;

                case OgcGeometryType.LineString:
                    var line = LineToCadEntity((LineString)geometry, style.RenderStyle);
                    if (line == null) { yield break; }
                    yield return line;
                    break;

                case OgcGeometryType.MultiLineString:
                    var lines = MultiLineToCadEntity((MultiLineString)geometry, style.RenderStyle);
                    foreach (var entity in lines.Where(l => l != null))
                    {
                        yield return entity;
                    }
                    break;

                case OgcGeometryType.Point:
                    var point = PointToCadEntity((NetTopologySuite.Geometries.Point)geometry, style.RenderStyle, Map);
                    if (point == null) { yield break; }
                    yield return point;
                    break;

                case OgcGeometryType.MultiPoint:
                    var points = MultiPointToCadEntity((MultiPoint)geometry, style.RenderStyle, Map);
                    foreach (var entity in points.Where(l => l != null))
                    {
                        yield return entity;
                    }
                    break;

                case OgcGeometryType.GeometryCollection:
                    var coll = (GeometryCollection)geometry;
                    for (var i = 0; i < coll.NumGeometries; i++)
                    {
                        var geom = coll[i];
                        if (!geom.IsEmpty)
                        {
                            foreach (var entity in GeometryToCadEntity(geom, style))
                            {
                                yield return entity;
                            }
                        }
                    }

                    break;
            }
        }

        private static AutoCadEntity? PointToCadEntity(NetTopologySuite.Geometries.Point point, RenderStyle style, Map map)
        {
            if (point.IsEmpty) { return null; }

            // Map-unit sizes are used as given; other units are divided by Scale. Either way the
            // size is halved into a radius: SymbolSize 10 at Scale 0.5 gives 20 / 2 = 10.
            var radius = (style.SymbolSizeUnit == DisplayUnit.MapUnits ? style.SymbolSize : style.SymbolSize / map.Scale) / 2;
            var entity = CircleEntity.Create(point.X, point.Y, radius);
            entity.Brush = style.LineBrush;
            return entity;
        }

        private static IEnumerable<AutoCadEntity?> MultiPointToCadEntity(MultiPoint multiPoint, RenderStyle style, Map map)
        {
            if (multiPoint == null || multiPoint.IsEmpty) { yield break; }

            for (var i = 0; i < multiPoint.NumGeometries; i++)
            {
                if (multiPoint[i] is NetTopologySuite.Geometries.Point point && !point.IsEmpty)
                {
                    yield return PointToCadEntity(point, style, map);
                }
            }
        }

        private static AutoCadEntity? LineToCadEntity(LineString line, RenderStyle style)
        {
            if (line.IsEmpty) { return null; }

            // A two-point line becomes a single line entity; longer lines become a polyline
            // through every coordinate.
            if (line.NumPoints == 2)
            {
                return LineEntity.Create(line.Coordinates[0].X, line.Coordinates[0].Y, line.Coordinates[1].X, line.Coordinates[1].Y);
            }

            var entity = PolylineEntity.Create(
                line.Coordinates.Select(i => new PolylineNode(i.X, i.Y)).ToList()
            );
            entity.Brush = style.LineBrush;
            return entity;
        }

        private static IEnumerable<AutoCadEntity?> MultiLineToCadEntity(MultiLineString lines, RenderStyle style)
        {
            if (lines == null || lines.IsEmpty) { yield break; }

            for (var i = 0; i < lines.NumGeometries; i++)
            {
                if (lines[i] is LineString line && !line.IsEmpty)
                {
                    yield return LineToCadEntity(line, style);
                }
            }
        }

        private static AutoCadEntity? PolygonToCadEntity(NetTopologySuite.Geometries.Polygon polygon, RenderStyle style)
        {
            if (polygon == null || polygon.IsEmpty) { return null; }

            var interiorList = new List<IList<PolylineNode>>();
            // Each interior ring becomes its own list of nodes, kept in ring order, beside the
            // exterior ring.
            if (polygon.InteriorRings is { Length: > 0 })
            {
                interiorList.AddRange(
                    polygon.InteriorRings.Select(ring =>
                        ring.Coordinates
                            .Select(j => new PolylineNode(j.X, j.Y))
                            .ToList())
                );
            }

            var entity = PolygonEntity.Create(
                polygon.ExteriorRing.Coordinates
                    .Select(i => new PolylineNode(i.X, i.Y))
                    .ToList(),
                interiorList
                );
            entity.Brush = style.LineBrush;
            return entity;
        }

        /// <summary>
        /// Converts each non-empty member polygon; the caller drops any null results.
        /// </summary>
        public static IEnumerable<AutoCadEntity?> MultiPolygonToCadEntity(MultiPolygon polygons, RenderStyle style)
        {
            if (polygons == null || polygons.IsEmpty) { yield break; }
            for (var i = 0; i < polygons.NumGeometries; i++)
            {
                if (polygons[i] is NetTopologySuite.Geometries.Polygon polygon && !polygon.IsEmpty)
                {
                    yield return PolygonToCadEntity(polygon, style);
                }
            }
        }

        /// <summary>
        /// Carries a finished render from the background task to the UI thread. Geometries are
        /// already in target coordinates, paired with their styles, and are drawn in list order;
        /// labels are drawn after them.
        /// </summary>
        private class DrawingObjects
        {
            public List<Tuple<Geometry, VectorStyle>> Geometries { get; private set; } = new List<Tuple<Geometry, VectorStyle>>();
            public List<BaseLabel> Labels { get; private set; } = new List<BaseLabel>();
        }
    }
}
