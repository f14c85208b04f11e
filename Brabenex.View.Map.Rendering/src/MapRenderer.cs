/*
 * Draws a map layer by layer onto a GDI+ Graphics and answers hit tests against what was drawn.
 * Render applies the viewport transform and paints in painter's order: background, background
 * polygons, rivers, fences, roads in two passes, buildings (flat or pseudo-3D), transit stop
 * icons, then text labels drawn glyph by glyph. Three lazily filled caches are kept: vertex arrays
 * per map object, wall and roof polygons per building, and merged named streets used for labels.
 * All three are dropped when the map data raises Updated. QueryMapObject tests stops, then
 * buildings, then named roads, using the same zoom and visibility rules as rendering.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Brabenex.Model;
using Brabenex.Model.Data.Entities;
using Brabenex.Geom;
using Brabenex.View.Map.Rendering.Labels;
using Brabenex.Diagnostics;
using Brabenex.Model.PT;
using Point = Brabenex.Geom.Point;

namespace Brabenex.View.Map.Rendering {
    /// <summary>
    /// Keeps per-instance caches and lazily loaded images and is not synchronized, so one instance
    /// is meant to be driven from one thread.
    /// </summary>
    public class MapRenderer : IMapRenderer {

        /// <summary>
        /// Supplies prerendered glyph images and scale factors; shared by DrawCharNode and every
        /// LabelPlacementFinder this class creates.
        /// </summary>
        private readonly CharGlyphDataProvider glyphsProvider = new CharGlyphDataProvider();
        private readonly ICachedMapData mapData;
        private readonly MapRendererSettings settings;
        private readonly IPTRouteModel routeModel;
        
        /// <summary>
        /// Lazily filled by GetMapObjectVertices and never pruned, so it grows to one entry per
        /// object drawn until the data changes.
        /// </summary>
        private readonly Dictionary<IMapObject, PointF[]> mapObjectPointFCacheItems
            = new Dictionary<IMapObject, PointF[]>();

        /// <summary>
        /// Filled by GetBuildingPseudo3DCache and read both when drawing and when hit testing
        /// pseudo-3D buildings.
        /// </summary>
        private readonly Dictionary<IBuilding, BuildingPseudo3DCache> buildingPseudo3DCacheItems
            = new Dictionary<IBuilding, BuildingPseudo3DCache>();

        private Brush haloBrush = new SolidBrush(Color.FromArgb(70, Color.White));

        /// <summary>
        /// Both stop images are loaded on the first RenderPTStops call and kept for the lifetime of
        /// the renderer.
        /// </summary>
        private Image stopBitmap;

        private Image selectedStopBitmap;

        /// <summary>
        /// All caches hold geometry derived from mapData, so the Updated handler clears them and
        /// the next frame rebuilds them from the new data.
        /// </summary>
        public MapRenderer(ICachedMapData mapData, MapRendererSettings settings, IPTRouteModel routeModel) {
            this.mapData = mapData;
            this.settings = settings;
            this.routeModel = routeModel;
            mapData.Updated += (s, e) => {
                mapObjectPointFCacheItems.Clear();
                buildingPseudo3DCacheItems.Clear();
                // Setting this to null, rather than emptying it, makes GetStreetLabelPlacements
                // call BuildCachedStreets again on the next label pass.
                cachedStreets = null;
            };
        }

        public MapRendererSettings Settings {
            get { return settings; }
        }

        /// <summary>
        /// Layers are drawn in a fixed order so later ones paint over earlier ones: stops over
        /// buildings over roads, and labels over everything.
        /// </summary>
        public void Render(Graphics gr, Viewport viewPort, RenderState state, float scale = 1) {
            // Smoothing and text hints are set before Save, so they are not undone by the Restore
            // at the end.
            if(!state.Antialiasing) {
                gr.SmoothingMode = SmoothingMode.None;
                gr.TextRenderingHint = TextRenderingHint.SingleBitPerPixel;
            } else {
                gr.SmoothingMode = SmoothingMode.AntiAlias;
                gr.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                gr.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            }
            // viewport stuff
            float zoom = viewPort.Zoom;
            // OpenGL-style graphics state protection
            var oldState = gr.Save();
            // After this call ClipBounds and every coordinate used below are in world units, not
            // pixels.
            viewPort.ApplyTransform(gr, scale);
            try {
                // In labels-only mode no map geometry is drawn; the surface is only cleared to
                // transparent if configured, so labels can be layered over another image.
                if(!settings.DrawLabelsOnly && !state.ForceDrawLabelsOnly) {
                    // In buildings-only mode the background, rivers, fences and roads are skipped
                    // and the surface is not cleared with the background color.
                    if(!settings.DrawBuildingsOnly) {
                        // background
                        gr.Clear(settings.BackgroundColor);
                        // far background objects (fields, forests, waterbodies, etc)
                        WorkTimeCounter.BeginFrame("RenderBackgroundMapObjects");
                        RenderBackgroundMapObjects(gr);
                        WorkTimeCounter.EndFrame("RenderBackgroundMapObjects");
                        // rivers
                        WorkTimeCounter.BeginFrame("RenderRivers");
                        RenderRivers(gr);
                        WorkTimeCounter.EndFrame("RenderRivers");
                        // fences
                        RenderFences(gr, viewPort);
                        // roads
                        if(zoom >= settings.RoadMinZoom && !state.ForceHideRoads) {
                            WorkTimeCounter.BeginFrame("RenderRoads");
                            RenderRoads(gr, viewPort, state.SelectedMapObjects);
                            WorkTimeCounter.EndFrame("RenderRoads");
                        }
                    } else {
                        if(settings.ClearWithTransparent) {
                            gr.Clear(Color.Transparent);
                        }
                    }
                    // buildings
                    if(zoom >= settings.BuildingMinZoom && !state.ForceHideBuildings) {
                        // Pseudo-3D needs its own zoom threshold and the settings flag, and the
                        // render state can still force flat drawing.
                        bool pseudo3D = !state.ForceFlatBuildings
                            && zoom >= settings.Building3DMinZoom && settings.DrawPseudo3DBuildings;

                        if(!settings.DrawLabelsOnly && !state.ForceDrawLabelsOnly) {
                            WorkTimeCounter.BeginFrame("RenderBuildings");
                            RenderBuildings(gr, viewPort, pseudo3D, false, state.SelectedMapObjects);
                            WorkTimeCounter.EndFrame("RenderBuildings");
                        }
                    }
                    // Stops are never drawn in buildings-only mode.
                    if(!settings.DrawBuildingsOnly && zoom >= settings.PTStopMinZoom) {
                        RenderPTStops(gr, viewPort, state.SelectedMapObjects);
                    }
                } else {
                    if(settings.ClearWithTransparent) {
                        gr.Clear(Color.Transparent);
                    }
                }

                // labels
                WorkTimeCounter.BeginFrame("RenderStreetLabels");
                // The timing frame wraps the check, so a frame is recorded even when labels are
                // hidden.
                if(!state.ForceHideLabels) {
                    RenderLabels(gr, viewPort, state);
                }
                WorkTimeCounter.EndFrame("RenderStreetLabels");
            } finally {
                // OpenGL-style graphics state protection
                gr.Restore(oldState);
            }
        }

        /// <summary>
        /// Each stop icon is drawn centered on the stop at a fixed pixel size regardless of zoom,
        /// using the selected image if the stop is in the selection.
        /// </summary>
        private void RenderPTStops(Graphics gr, Viewport viewPort, List<IMapObject> selectedObjects) {
            if(stopBitmap == null) {
                stopBitmap = GetResourceImageByName("Brabenex.View.Map.Rendering.Resources.busstop.png");
                selectedStopBitmap = GetResourceImageByName("Brabenex.View.Map.Rendering.Resources.busstop_selected.png");
            }
            
            // The clip is widened by 20 world units so a stop just outside the view still shows
            // the part of its icon that reaches inside.
            RectangleF clipRect = gr.ClipBounds;
            clipRect.Inflate(20, 20);

            foreach(var stop in mapData.PTStops) {
                if(clipRect.Contains((float)stop.Location.X, (float)stop.Location.Y)) {
                    Image bmp = selectedObjects.Contains(stop) ? selectedStopBitmap : stopBitmap;
                    // Dividing pixel sizes by Resolution gives world units. For a 16-pixel icon at
                    // Resolution 2 the image is drawn 8 units wide, starting 4 units left of and
                    // above the stop.
                    float x = (float)stop.Location.X - bmp.Width / 2f / viewPort.Resolution,
                        y = (float)stop.Location.Y - bmp.Height / 2f / viewPort.Resolution;
                    gr.DrawImage(bmp, x, y, bmp.Width / viewPort.Resolution, bmp.Height / viewPort.Resolution);
                }
            }
        }

        /// <summary>
        /// Loads an image embedded in this assembly as a manifest resource, so the name must be the
        /// full resource name including the namespace path.
        /// </summary>
        private static Image GetResourceImageByName(string resourceName) {
            Assembly asm = Assembly.GetExecutingAssembly();
            var allResourceNames = asm.GetManifestResourceNames();
            // GetManifestResourceStream returns null when no resource has this name.
            var imageStream = asm.GetManifestResourceStream(resourceName);
            return Image.FromStream(imageStream);
        }

        /// <summary>
        /// Fences are drawn as open polylines with FencePen, and only when zoomed in to 15 or more.
        /// </summary>
        private void RenderFences(Graphics gr, Viewport viewport) {
            // fences
            if(viewport.Zoom >= 15) {
                var clip = gr.ClipBounds;
                clip.Inflate(20, 20);
                foreach(var mapObject in mapData.MapObjects) {
                    // Each fence's extents are tested before touching its vertices, so off-screen
                    // fences do not fill the vertex cache.
                    if(mapObject.Type == MapObjectType.Fence && clip.IntersectsWith(ExtentsToRectangleF(mapObject.Geom.Extents))) {
                        var p = GetMapObjectVertices(mapObject);
                        gr.DrawLines(settings.FencePen, p);
                    }
                }
            }
        }

        /// <summary>
        /// Rivers are drawn as open polylines at every zoom, after background areas so they lie on
        /// top of them.
        /// </summary>
        private void RenderRivers(Graphics gr) {
            // rivers
            var clip = gr.ClipBounds;
            clip.Inflate(20, 20);
            foreach(var mapObject in mapData.MapObjects) {
                // Only objects whose type is River are considered; their extents must intersect
                // the widened clip.
                if(mapObject.Type == MapObjectType.River && clip.IntersectsWith(ExtentsToRectangleF(mapObject.Geom.Extents))) {
                    var p = GetMapObjectVertices(mapObject);
                    gr.DrawLines(settings.RiverPen, p);
                }
            }
        }

        /// <summary>
        /// Fills and optionally outlines area objects of the types listed below; any other type is
        /// skipped.
        /// </summary>
        private void RenderBackgroundMapObjects(Graphics gr) {
            // background map objects
            var clip = gr.ClipBounds;
            clip.Inflate(20, 20);
            // MapObjectsInRect widens the already widened clip by a further 50 units before
            // testing extents.
            foreach(var mapObject in MapObjectsInRect(mapData.MapObjects, clip)) {
                // The listed types fall through to break and are drawn; Plaza and every other type
                // reach continue, which moves on to the next object.
                switch(mapObject.Type) {
                    case MapObjectType.Grass:
                    case MapObjectType.Forest:
                    case MapObjectType.Wood:
                    case MapObjectType.Water:
                    case MapObjectType.Residential:
                    case MapObjectType.Allotments:
                    case MapObjectType.Parking:
                    case MapObjectType.Pitch:
                    case MapObjectType.Playground:
                        break;
                    case MapObjectType.Plaza:
                    default:
                        continue;
                }
                // PolygonMapObjectBrushes must hold an entry for every drawn type, because the
                // indexer throws on a missing key.
                var p = GetMapObjectVertices(mapObject);
                gr.FillPolygon(settings.PolygonMapObjectBrushes[mapObject.Type], p);
                // A null pen for a type means that type is filled without an outline.
                if(settings.PolygonMapObjectPens[mapObject.Type] != null) {
                    gr.DrawPolygon(settings.PolygonMapObjectPens[mapObject.Type], p);
                }
            }
        }

        /// <summary>
        /// Buildings are tested in mapData order and drawn in that order, so later buildings
        /// overlap earlier ones.
        /// </summary>
        private void RenderBuildings(Graphics gr, Viewport viewPort, bool pseudo3D, bool drawLabels,
            List<IMapObject> selectedMapObjects) {
            // buildings
            var clip = gr.ClipBounds;
            clip.Inflate(20, 20);
            foreach(var building in mapData.Buildings) {
                var extents = ExtentsToRectangleF(building.Geom.Extents);
                // In pseudo-3D the roof is drawn above the footprint, so the tested box is
                // extended upward by the roof offset. A building of height 10 reaches 60 world
                // units higher.
                if(pseudo3D) {
                    extents.Y -= building.Height * HEIGHT_ZOOM_TO_WORLD;
                    extents.Height += building.Height * HEIGHT_ZOOM_TO_WORLD;
                }
                // Selection is checked with List.Contains, which is a linear scan per visible
                // building.
                if(extents.IntersectsWith(clip)) {
                    DrawBuilding(gr, viewPort, building, pseudo3D, drawLabels, selectedMapObjects.Contains(building));
                }
            }
        }

        /// <summary>
        /// Converts min corner and size from double to float; the rectangle keeps Extents' width
        /// and height.
        /// </summary>
        private static RectangleF ExtentsToRectangleF(Extents extents) {
            return new RectangleF(
                (float)extents.XMin, (float)extents.YMin, (float)extents.Width, (float)extents.Height);
        }

        /// <summary>
        /// Yields lazily, so the filter runs again each time the result is enumerated. The extents
        /// are widened by 50 units so objects just outside still count.
        /// </summary>
        internal static IEnumerable<T> MapObjectsInExtents<T>(IEnumerable<T> mapObjects, Extents extents)
            where T : IMapObject {
            extents.Inflate(50);
            foreach(var mo in mapObjects) {
                if(mo.Geom.Extents.Intersects(extents)) {
                    yield return mo;
                }
            }
        }

        /// <summary>
        /// Passes left, top, right and bottom of the rectangle as the Extents corners.
        /// </summary>
        internal static IEnumerable<T> MapObjectsInRect<T>(IEnumerable<T> mapObjects, RectangleF rect) where T : IMapObject {
            return MapObjectsInExtents(mapObjects, new Extents(rect.X, rect.Y, rect.Right, rect.Bottom));
        }

        /// <summary>
        /// Lets other code convert a building height into the same world-unit vertical offset used
        /// here for roofs.
        /// </summary>
        public const float BuildingHeightWorldToScreenFactor = HEIGHT_ZOOM_TO_WORLD;

        /// <summary>
        /// World units of upward roof offset per unit of building height.
        /// </summary>
        private const float HEIGHT_ZOOM_TO_WORLD = 6;

        /// <summary>
        /// Describes how a segment from A to B relates to a rectangle: ResultType tells whether the
        /// segment ends (at B) inside or outside, and IntersectionPoints holds the points where it
        /// crosses the edges.
        /// </summary>
        private class SegmentRectIntersectionResult {
            public SegmentRectIntersectionResultType ResultType;
            /// <summary>
            /// One shared empty array is used as the default, so callers can read Length or call
            /// Any without checking for null.
            /// </summary>
            private static PointF[] EmptyPointsArray = new PointF[0];
            public PointF[] IntersectionPoints;

            public SegmentRectIntersectionResult() {
                ResultType = SegmentRectIntersectionResultType.Unknown;
                IntersectionPoints = EmptyPointsArray;
            }
        }

        private enum SegmentRectIntersectionResultType {
            Unknown,
            Outside,
            Inside
        }

        
        /// <summary>
        /// Street names appear at lower zoom for wider roads. At zoom 14.2 only four-lane and
        /// two-lane names show; from 15.5 every road type is labeled.
        /// </summary>
        private bool RoadLabelVisible(RoadType type, float zoom) {
            if(settings.DisplayAllStreetLabelsRegardlessZoom) {
                return true;
            }
            if((zoom >= 13.0 && type == RoadType.FourLane)
                || (zoom >= 14.0 && type == RoadType.TwoLane)
                || (zoom >= 14.5 && (type == RoadType.OneLaneTwoLine || type == RoadType.OneLaneOneLine || type == RoadType.Unknown)
                || (zoom >= 15.5))) {
                return true;
            }
            return false;
        }

        #region Rendering

        /// <summary>
        /// Roads are drawn in two passes: a wide faded stroke as the outline, then the fill on top.
        /// </summary>
        private enum RoadRenderState {
            Background,
            Foreground
        }

        /// <summary>
        /// Chooses color, visibility and outline per road type and zoom, then draws only what
        /// belongs to the requested pass. Road types not listed below stay invisible.
        /// </summary>
        private void RenderRoad(Graphics gr, Viewport viewport, IRoad road, RoadRenderState renderStage) {
            var res = viewport.Resolution;

            var pts = GetMapObjectVertices(road);

            bool visible = false;
            bool border = false;

            // The width is scaled by resolution, so roads keep a stable on-screen size across zoom
            // levels.
            ScaledFloat scaledLineWidth = settings.GetRoadWidth(road.RoadType);

            Color actualColor = Color.Empty;
            if(road.RoadType == RoadType.FourLane) {
                visible = border = true;
                actualColor = Color.FromArgb(252, 216, 69);
            }
            if(road.RoadType == RoadType.TwoLane) {
                if(viewport.Zoom >= 14.0f) {
                    visible = border = true;
                    actualColor = Color.FromArgb(241, 226, 120);
                } else {
                    visible = true;
                    actualColor = ColorUtils.Faded(Color.FromArgb(241, 226, 120), 0.8);
                }
            }
            // One-lane and unknown roads are hidden below zoom 13.5, drawn gray without an outline
            // up to 15, and drawn white with an outline from 15.
            if(road.RoadType == RoadType.OneLaneTwoLine || road.RoadType == RoadType.OneLaneOneLine
                || road.RoadType == RoadType.Unknown) {
                if(viewport.Zoom >= 15.0f) {
                    visible = border = true;
                    actualColor = Color.White;
                } else if(viewport.Zoom >= 13.5) {
                    actualColor = Color.FromArgb(160, 160, 160);
                    visible = true;
                }
            }
            // Tram tracks and bus routes appear from zoom 15 and get an outline from 16.
            if(road.RoadType == RoadType.TramTrack || road.RoadType == RoadType.BusRoute) {
                if(viewport.Zoom >= 16.0f) {
                    visible = border = true;
                    actualColor = Color.FromArgb(219, 219, 219);
                } else if(viewport.Zoom >= 15.0f) {
                    visible = true;
                    actualColor = Color.FromArgb(150, 150, 150);
                }
            }
            // Pedestrian ways are visible at every zoom and never get an outline.
            if(road.RoadType == RoadType.PedestrianWay) {
                visible = true;
                actualColor = Color.FromArgb(180, 145, 118);
            }
            // Cycleways appear only from zoom 15 and never get an outline.
            if(road.RoadType == RoadType.Cycleway && viewport.Zoom >= 15.0f) {
                visible = true;
                actualColor = Color.FromArgb(255, 223, 185);
            }

            // The background pass draws only roads that have an outline, at their full width in a
            // faded version of the road color.
            if(renderStage == RoadRenderState.Background && visible && border) {
                using(Brush roadBrush = new SolidBrush(ColorUtils.Faded(actualColor, 0.3))) {
                    float thickness = scaledLineWidth.ValueInWorldUnits(res);

                    using(Pen roadPen = new Pen(roadBrush, thickness)) {
                        roadPen.StartCap = LineCap.Round;
                        roadPen.EndCap = LineCap.Round;
                        roadPen.LineJoin = LineJoin.Round;
                        gr.DrawLines(roadPen, pts);
                    }
                }
                return;
            } else if(renderStage == RoadRenderState.Foreground && visible) {
                using(Brush roadBrush = new SolidBrush(actualColor)) {
                    float thickness = scaledLineWidth.ValueInWorldUnits(res);

                    // The fill is narrowed by the border percent on each side so the background
                    // stroke shows as an outline. A width of 10 with a 15 percent border leaves a
                    // fill of 7, with 1.5 units of outline on each side.
                    if(border) {
                        float borderWidthPercent = settings.RoadBorderWidthPercent.Value(res) / 100;
                        thickness *= (1 - 2 * borderWidthPercent);
                    }

                    using(Pen roadPen = new Pen(roadBrush, thickness)) {
                        roadPen.StartCap = LineCap.Round;
                        roadPen.EndCap = LineCap.Round;
                        roadPen.LineJoin = LineJoin.Round;
                        gr.DrawLines(roadPen, pts);
                    }
                }
            }
        }

        /// <summary>
        /// All outline strokes are drawn before any fill, so where roads cross or join their fills
        /// merge and no outline cuts across a junction.
        /// </summary>
        private void RenderRoads(Graphics gr, Viewport viewport, List<IMapObject> selectedMapObjects) {
            var clipRect = gr.ClipBounds;
            bool renderSelectedRoad = false;
            // This is a lazy query, so each of the two loops below filters the roads again.
            var roads = MapObjectsInRect(mapData.Roads, clipRect);
            foreach(var road in roads) {
                RenderRoad(gr, viewport, road, RoadRenderState.Background);
                if(selectedMapObjects.Contains(road)) {
                    renderSelectedRoad = true;
                }
            }
            foreach(var road in roads) {
                RenderRoad(gr, viewport, road, RoadRenderState.Foreground);
                if(selectedMapObjects.Contains(road)) {
                    renderSelectedRoad = true;
                }
            }
            float res = viewport.Resolution;
            var roadSelectionWidth = settings.RoadSelectionWidth.ValueInWorldUnits(res);
            // Selected roads get a final overlay stroke on top of both passes, with a width that
            // does not depend on the road type.
            if(renderSelectedRoad) {
                using(Pen selectedRoadsPen = new Pen(settings.SelectedRoadColorBrush, roadSelectionWidth)) {
                    
                    selectedRoadsPen.StartCap = LineCap.Round;
                    selectedRoadsPen.EndCap = LineCap.Round;
                    selectedRoadsPen.LineJoin = LineJoin.Round;
                    // Only selected objects of type Road inside the clip are overlaid; other
                    // selected objects are drawn by their own layers.
                    foreach(var selectedMapObject in MapObjectsInRect(selectedMapObjects, clipRect)) {
                        if(selectedMapObject.Type == MapObjectType.Road) {
                            gr.DrawLines(selectedRoadsPen, GetMapObjectVertices(selectedMapObject));
                        }
                    }
                }
            }
        }

        #endregion Rendering

        #region Caching

        /// <summary>
        /// Converts a map object's geometry to a PointF array once and reuses it until the data is
        /// updated. The returned array is shared by every caller, so it must not be modified.
        /// </summary>
        private PointF[] GetMapObjectVertices(IMapObject mapObject) {
            PointF[] vertices;
            if(!mapObjectPointFCacheItems.TryGetValue(mapObject, out vertices)) {
                vertices = GeomVerticesToPointFArray(mapObject.Geom.Vertices);
                mapObjectPointFCacheItems[mapObject] = vertices;
            }
            return vertices;
        }

        /// <summary>
        /// Copies each vertex in order, narrowing double coordinates to float.
        /// </summary>
        private static PointF[] GeomVerticesToPointFArray(IList<Point> geomVertices) {
            int count = geomVertices.Count;
            var vertices = new PointF[count];
            for(int i = 0; i < count; i++) {
                vertices[i] = GeomPointToPointF(geomVertices[i]);
            }
            return vertices;
        }

        #endregion

        /// <summary>
        /// Handlers can supply the text drawn on a building by setting Label and Handled on the
        /// event args.
        /// </summary>
        public event EventHandler<CustomBuildingLabelEventArgs> CustomBuildingLabel;

        /// <summary>
        /// All subscribers receive the same args object, so only the final Handled and Label values
        /// count. Without a handled result the house number is used, and null means the building
        /// gets no label.
        /// </summary>
        private string GetBuildingLabel(IBuilding building) {
            if(CustomBuildingLabel != null) {
                var e = new CustomBuildingLabelEventArgs(building);
                CustomBuildingLabel(this, e);
                if(e.Handled) {
                    return e.Label;
                }
            }

            if(building.Address != null) {
                return building.Address.HouseNo;
            }
            return null;
        }

        /// <summary>
        /// Draws one building as a flat polygon or as pseudo-3D walls and roof, using the selected
        /// brushes when the building is selected.
        /// </summary>
        private void DrawBuilding(Graphics gr, Viewport viewport, IBuilding building, bool pseudo3D, bool drawLabel,
            bool selected) {
            float res = viewport.Resolution;
            float zoom = viewport.Zoom;
            var buildingHeight = building.Height;

            // The frame pen is shared through settings and its width is reset on every call to
            // match the current resolution.
            settings.BuildingFramePen.Width = settings.BuildingFrameWidth.ValueInWorldUnits(res);
            Brush buildingBrush = selected ? settings.SelectedBuildingBrush : settings.BuildingBrush;

            var points = GetMapObjectVertices(building);
            int e = points.Length;

            if(!pseudo3D) {
                gr.FillPolygon(buildingBrush, points);
                // Flat buildings get a frame only from zoom 15; pseudo-3D walls and roof are
                // always framed.
                if(viewport.Zoom >= 15) {
                    gr.DrawPolygon(settings.BuildingFramePen, points);
                }
            } else {
                // Walls are drawn first, in the cache's order, and the roof last so it covers the
                // tops of the walls.
                var pseudo3DCache = GetBuildingPseudo3DCache(building);
                Brush wallsBrush = selected ? settings.SelectedBuildingBrushFaded : settings.BuildingBrushFaded;

                foreach(var wp in pseudo3DCache.WallsPoints) {
                    gr.FillPolygon(wallsBrush, wp);
                    gr.DrawPolygon(settings.BuildingFramePen, wp);
                }

                gr.FillPolygon(buildingBrush, pseudo3DCache.RoofPoints);
                gr.DrawPolygon(settings.BuildingFramePen, pseudo3DCache.RoofPoints);
            }
        }

        /// <summary>
        /// Builds, or returns from cache, the wall quads and the roof polygon for a building. The
        /// values are in world units and do not depend on zoom, so a cached entry is valid until
        /// the data changes.
        /// </summary>
        private BuildingPseudo3DCache GetBuildingPseudo3DCache(IBuilding building) {
            // The offset is applied by subtracting from Y, so the roof appears above the
            // footprint. A height of 10 gives an offset of 60.
            float buildingHeight = building.Height * HEIGHT_ZOOM_TO_WORLD;
            var points = GetMapObjectVertices(building);
            int e = points.Length;

            BuildingPseudo3DCache pseudo3DCache;
            if(!buildingPseudo3DCacheItems.TryGetValue(building, out pseudo3DCache)) {
                pseudo3DCache = new BuildingPseudo3DCache();
                var segments = new List<Segment>(e * 3 / 4); // roughly 3/4 of segments will be taken into account
                PointF[] roofPoints = new PointF[e];

                // The edge from the last vertex to the first is examined first, so the polygon
                // must have at least one vertex.
                PointF prevPoint = points[e - 1];
                for(int i = 0; i < e; i++) {
                    var point = points[i];
                    // Which edges are kept depends on the polygon's winding: counterclockwise
                    // polygons keep edges whose X decreases and clockwise ones keep edges whose X
                    // increases, so the same facing side is chosen either way.
                    if((!building.Geom.ClockWise && prevPoint.X > point.X)
                        || (building.Geom.ClockWise && prevPoint.X < point.X)) {
                        // only take the segments that hide the underlying edges
                        segments.Add(new Segment(prevPoint, point));
                    }
                    prevPoint = point;

                    // Every footprint vertex is copied straight up to form the roof. A vertex at
                    // (100, 200) with offset 60 becomes (100, 140).
                    roofPoints[i] = new PointF(point.X, point.Y - buildingHeight);
                }
                pseudo3DCache.RoofPoints = roofPoints;

                // sorting of roof segments and drawing them from top, to ensure correct display
                segments.Sort(Segment.YOrder);
                // Each quad runs A, B, B raised, A raised, so it closes along the roof edge above
                // the footprint edge.
                pseudo3DCache.WallsPoints = new List<PointF[]>(segments.Count);
                foreach(var segment in segments) {
                    PointF[] wp = new PointF[] { segment.A, segment.B, new PointF(segment.B.X, segment.B.Y - buildingHeight), 
                        new PointF(segment.A.X, segment.A.Y - buildingHeight) };
                    pseudo3DCache.WallsPoints.Add(wp);
                }

                // Add cannot meet a duplicate key here, because this branch runs only when
                // TryGetValue found no entry.
                buildingPseudo3DCacheItems.Add(building, pseudo3DCache);
            }
            return pseudo3DCache;
        }

        /// <summary>
        /// Holds the pseudo-3D geometry for one building: one four-point polygon per wall and the
        /// roof outline.
        /// </summary>
        private struct BuildingPseudo3DCache {
            public List<PointF[]> WallsPoints;
            public PointF[] RoofPoints;
        }

        private static PointF GeomPointToPointF(Point point) {
            return new PointF((float)point.X, (float)point.Y);
        }

        /// <summary>
        /// Draws one prerendered glyph image: moves the origin to the character position, rotates
        /// by the node's angle and scales the image to the requested size.
        /// </summary>
        private void DrawCharNode(LabelPlacement.CharNode charNode, Graphics gr, float size, bool drawHalo) {
            // Save and Restore undo this character's translate, rotate and scale, so the next
            // character starts from the viewport transform.
            var oldState = gr.Save();
            try {
                var gd = glyphsProvider.GetGlyphData(charNode.Character);
                gr.TranslateTransform(charNode.Position.X, charNode.Position.Y);
                // Rotation is stored in radians, but RotateTransform takes degrees.
                gr.RotateTransform((float)(charNode.Rotation * 180 / Math.PI));
                float scale = glyphsProvider.GetScale(size);
                gr.ScaleTransform(scale, scale);
                float haloSize = glyphsProvider.GetHaloSize();
                gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
                // In the halo pass the plain glyph is drawn instead when no halo image exists for
                // the character.
                if(drawHalo && gd.GlyphHalo != null) {
                    // The image is offset by the halo size plus 2 so the glyph's origin lands on
                    // the character position.
                    gr.DrawImage(gd.GlyphHalo, -haloSize - 2, -haloSize - 2);
                } else {
                    gr.DrawImage(gd.Glyph, -haloSize - 2, -haloSize - 2);
                }
            } finally {
                gr.Restore(oldState);
            }
        }

        /// <summary>
        /// Collects street label placements, adds building labels when zoomed in far enough, then
        /// draws them with an optional halo.
        /// </summary>
        private void RenderLabels(Graphics gr, Viewport viewPort, RenderState state) {
            float res = viewPort.Resolution; 
            var clipRect = gr.ClipBounds;

            var streetLabelFontSize = settings.StreetLabelFontSize.ValueInWorldUnits(res);
            var buildingLabelFontSize = settings.BuildingLabelSize.ValueInWorldUnits(res);

            // A single finder serves both street and building labels during this call.
            LabelPlacementFinder finder = new LabelPlacementFinder(clipRect, glyphsProvider);

            // Placements are produced lazily, so the finder is called while the loop below draws.
            var labelPlacements = GetStreetLabelPlacements(gr, clipRect,
                finder, res, streetLabelFontSize,
                settings.AlignLabelsToClipArea);

            if(viewPort.Zoom >= settings.BuildingLabelMinZoom) {
                bool pseudo3D = !state.ForceFlatBuildings
                    && viewPort.Zoom >= settings.Building3DMinZoom && settings.DrawPseudo3DBuildings;
                // Union returns all street placements before building placements and drops any
                // placement equal to one already returned.
                labelPlacements = labelPlacements.Union(
                    GetBuildingLabelPlacements(gr, clipRect, finder, res, buildingLabelFontSize, pseudo3D));
            }

            foreach(LabelPlacement lp in labelPlacements) {
                // Placements that lie fully outside the view are skipped even though the finder
                // produced them.
                if(!lp.Extent.IntersectsWith(clipRect)) {
                    continue;
                }
                // All halos of a label are drawn before its text, so no halo covers a neighbouring
                // letter of the same label.
                if(settings.DrawHalo) {
                    foreach(var charNode in lp.Nodes) {
                        DrawCharNode(charNode, gr, charNode.Size, true);
                    }
                }
                foreach(var charNode in lp.Nodes) {
                    DrawCharNode(charNode, gr, charNode.Size, false);
                }
            }
        }
        
        /// <summary>
        /// Produces one centered label per visible building with a non-empty label, placed at its
        /// label center.
        /// </summary>
        private IEnumerable<LabelPlacement> GetBuildingLabelPlacements(Graphics gr, RectangleF clipRect, 
            LabelPlacementFinder finder, float res, 
            float buildingLabelFontSize, bool pseudo3D) {
            var buildingLabelSettings = new LabelPlacementSettings {
                MinimumDistance = settings.LabelsMinimumDistance
            };
            foreach(var building in mapData.Buildings) {
                if(building.HideHouseNo) {
                    continue;
                }
                // The visibility test uses the same raised bounds as RenderBuildings, so labels
                // appear for exactly the buildings being drawn.
                var extents = ExtentsToRectangleF(building.Geom.Extents);
                if(pseudo3D) {
                    extents.Y -= building.Height * HEIGHT_ZOOM_TO_WORLD;
                    extents.Height += building.Height * HEIGHT_ZOOM_TO_WORLD;
                }
                if(!extents.IntersectsWith(clipRect)) {
                    continue;
                }
                string label = GetBuildingLabel(building);
                if(string.IsNullOrEmpty(label)) {
                    continue;
                }
                var labelCenter = GeomPointToPointF(building.LabelCenter);
                // In pseudo-3D the label center is raised by the roof offset so the text sits on
                // the roof rather than on the hidden footprint.
                if(pseudo3D) {
                    float height = building.Height * HEIGHT_ZOOM_TO_WORLD;
                    labelCenter.Y -= height;
                }
                var lp = finder.GetCenteredPlacement(label, buildingLabelFontSize, labelCenter, 
                    buildingLabelSettings);
                // A null result means the finder found no placement for this label.
                if(lp == null) {
                    continue;
                }
                yield return lp;
            }
        }

        /// <summary>
        /// Clips the segment A to B against the rectangle with the Liang-Barsky parameter test,
        /// where t goes from 0 at A to 1 at B. Example: rectangle 0..10 on both axes and segment
        /// (-5,5) to (5,5) give u1 = 0.5 and u2 = 1.5, so the result is Inside with one entry point
        /// at (0,5).
        /// </summary>
        private SegmentRectIntersectionResult TestSegmentRectIntersection(Segment seg, RectangleF rect) {
            var l1x = seg.A.X;
            var l1y = seg.A.Y;
            var l2x = seg.B.X;
            var l2y = seg.B.Y;

            float
                dx = l2x - l1x,
                dy = l2y - l1y;

            // Each index pairs with one edge, in the order left, right, top, bottom; q is the
            // signed distance from A to that edge.
            float[] p = new float[] { -dx, dx, -dy, dy };
            float[] q = new float[] { l1x - rect.Left, rect.Right - l1x, l1y - rect.Top, rect.Bottom - l1y };

            // The entry and exit parameters start unbounded instead of at 0 and 1, so values
            // beyond that range show that the matching end of the segment lies inside.
            float u1 = float.NegativeInfinity,
                    u2 = float.PositiveInfinity;
            for(int i = 0; i < 4; i++) {
                // A zero p means the segment is parallel to that edge; a negative q then places it
                // wholly outside.
                if(p[i] == 0) {
                    if(q[i] < 0) {
                        return new SegmentRectIntersectionResult {
                            ResultType = SegmentRectIntersectionResultType.Outside
                        };
                    }
                } else {
                    // Where p is negative the line crosses into the rectangle at this edge, so the
                    // latest entry wins; where p is positive it crosses out, so the earliest exit
                    // wins.
                    float t = q[i] / p[i];
                    if(p[i] < 0 && u1 < t) {
                        u1 = t;
                    } else if(p[i] > 0 && u2 > t) {
                        u2 = t;
                    }
                }
            }
            // An entry later than the exit means the line misses the rectangle.
            if(u1 > u2) {
                return new SegmentRectIntersectionResult {
                    ResultType = SegmentRectIntersectionResultType.Outside
                };
            }
            // The segment lies wholly inside.
            if(u1 < 0 && u2 > 1) {
                return new SegmentRectIntersectionResult {
                    ResultType = SegmentRectIntersectionResultType.Inside
                };
            }
            // The segment enters and leaves, so it ends outside with two crossing points.
            if(u1 > 0 && u2 < 1) {
                return new SegmentRectIntersectionResult {
                    ResultType = SegmentRectIntersectionResultType.Outside,
                    IntersectionPoints = new PointF[] {
                        new PointF(l1x + u1 * dx, l1y + u1 * dy),
                        new PointF(l1x + u2 * dx, l1y + u2 * dy)
                    }
                };
            }
            // The segment enters and stays, so it ends inside with one crossing point.
            if(0 < u1 && u1 < 1) {
                return new SegmentRectIntersectionResult {
                    ResultType = SegmentRectIntersectionResultType.Inside,
                    IntersectionPoints = new PointF[] {
                        new PointF(l1x + u1 * dx, l1y + u1 * dy)
                    }
                };
            }
            // The segment starts inside and leaves, so it ends outside with one crossing point.
            if(0 < u2 && u2 < 1) {
                return new SegmentRectIntersectionResult {
                    ResultType = SegmentRectIntersectionResultType.Outside,
                    IntersectionPoints = new PointF[] {
                        new PointF(l1x + u2 * dx, l1y + u2 * dy)
                    }
                };
            }

            return new SegmentRectIntersectionResult {
                ResultType = SegmentRectIntersectionResultType.Outside
            };
        }

        #region Road merging

        /// <summary>
        /// One named street for labeling: the points of its joined road pieces and the bounding
        /// rectangle around them.
        /// </summary>
        private class CachedStreet {
            public RoadType RoadType;
            public string Name;
            public List<PointF> Points;
            public RectangleF Extents;
        }

        /// <summary>
        /// Null means the merged list must be rebuilt; the Updated handler resets it.
        /// </summary>
        private List<CachedStreet> cachedStreets;

        /// <summary>
        /// Joins road pieces that share name and type and touch end to end, so a street's name can
        /// be placed along its whole length instead of per piece.
        /// </summary>
        private void BuildCachedStreets() {
            cachedStreets = new List<CachedStreet>();
            // Only roads with a Street are included, so unnamed roads never get labels.
            var streets = mapData.Roads.Where(r => r.Street != null);
            foreach(var s in streets) {
                cachedStreets.Add(new CachedStreet {
                    RoadType = s.RoadType,
                    Name = s.Street.Name,
                    Points = s.Geom.Vertices.Select(v => GeomPointToPointF(v)).ToList()
                });
            }
            // Sorting by name and then road type puts every joinable piece next to the others of
            // its group.
            cachedStreets.Sort((a, b) => {
                int i = string.Compare(a.Name, b.Name);
                if(i == 0) {
                    i = Comparer<int>.Default.Compare((int)a.RoadType, (int)b.RoadType);
                }
                return i;
            });

            int curI = 0, nextI = 1;

            // curI is the street being grown and nextI scans later candidates of the same group.
            // After each join nextI goes back to curI + 1, because the longer street may now touch
            // a candidate that was skipped.
            while(nextI < cachedStreets.Count) {
                var curStreet = cachedStreets[curI];
                var nextStreet = cachedStreets[nextI];
                // A street whose first and last points are equal is a closed loop, so nothing is
                // joined to it.
                if((curStreet.Name == nextStreet.Name) && (curStreet.RoadType == nextStreet.RoadType) &&
                    !curStreet.Points[0].Equals(curStreet.Points.Last())) {
                    // The starts touch: reversing cur puts the shared point at its end. Example:
                    // A-B-C and A-D-E become C-B-A-D-E.
                    if(curStreet.Points[0].Equals(nextStreet.Points[0])) {
                        curStreet.Points.Reverse();
                        curStreet.Points.AddRange(nextStreet.Points.Skip(1));
                    } else if(curStreet.Points[0].Equals(nextStreet.Points.Last())) {
                        nextStreet.Points.AddRange(curStreet.Points.Skip(1));
                        curStreet.Points = nextStreet.Points;
                    } else if(curStreet.Points.Last().Equals(nextStreet.Points[0])) {
                        curStreet.Points.AddRange(nextStreet.Points.Skip(1));
                    } else if(curStreet.Points.Last().Equals(nextStreet.Points.Last())) {
                        nextStreet.Points.Reverse();
                        curStreet.Points.AddRange(nextStreet.Points.Skip(1));
                    } else {
                        // Same group but no shared endpoint, so the next candidate in the group is
                        // tried.
                        nextI++;
                        continue;
                    }
                    // After a join the absorbed piece is removed, and the list shrinks, so the
                    // while condition ends the loop.
                    cachedStreets.RemoveAt(nextI);
                    nextI = curI + 1;
                } else {
                    // The group changed or cur is closed, so the next street becomes the one being
                    // grown.
                    curI++;
                    nextI = curI + 1;
                }
            }

            // Each rectangle starts as a zero-size box at the first point and is grown to cover
            // the rest; every street needs at least one point.
            foreach(var s in cachedStreets) {
                s.Extents.X = s.Points[0].X;
                s.Extents.Y = s.Points[0].Y;
                s.Extents.Width = 0;
                s.Extents.Height = 0;
                foreach(var v in s.Points.Skip(1)) {
                    ExtendRectangleFToIncludePoint(ref s.Extents, v);
                }
            }
        }

        /// <summary>
        /// Moves only the sides the point lies beyond, keeping the opposite side fixed. Growing a
        /// zero-size box at (0,0) by (5,-3) gives X 0, Y -3, width 5, height 3.
        /// </summary>
        private void ExtendRectangleFToIncludePoint(ref RectangleF rect, PointF p) {
            if(p.Y > rect.Bottom) {
                rect.Height = p.Y - rect.Y;
            }
            if(p.Y < rect.Top) {
                rect.Height = rect.Bottom - p.Y;
                rect.Y = p.Y;
            }
            if(p.X < rect.Left) {
                rect.Width = rect.Right - p.X;
                rect.X = p.X;
            }
            if(p.X > rect.Right) {
                rect.Width = p.X - rect.X;
            }
        }

        /// <summary>
        /// Yields placements for named streets near the view. Optionally each street is first cut
        /// into runs of points inside the clip area, so names land where they can be seen.
        /// </summary>
        private IEnumerable<LabelPlacement> GetStreetLabelPlacements(
            Graphics gr, RectangleF clipRect,
            LabelPlacementFinder finder, float res, float fontSize, bool alignLabelsToClipArea) {
            var labelSettings = new LabelPlacementSettings {
                LabelSpacing = settings.StreetLabelSpacing.ValueInWorldUnits(res),
                MaxCharAngleDelta = settings.StreetLabelMaxCharAngleDelta,
                MinimumDistance = settings.LabelsMinimumDistance
            };
            // The unwidened clip is used for cutting runs; the clip widened by 50 only decides
            // which streets are considered.
            var originalClip = clipRect;
            clipRect.Inflate(50, 50);
            // Zoom is derived from the resolution here, since this method gets no Viewport.
            float zoom = Viewport.ResolutionToZoom(res);

            // One list is reused for every run and cleared before each street and after each run
            // is passed on.
            List<PointF> sMerged = new List<PointF>();
            // The merged streets are built on the first label pass after construction or after a
            // data update.
            if(cachedStreets == null) {
                BuildCachedStreets();
            }
            foreach(var street in cachedStreets) {
                if(!clipRect.IntersectsWith(street.Extents) || !RoadLabelVisible(street.RoadType, zoom)) {
                    continue;
                }
                var streetPoints = street.Points;
                if(alignLabelsToClipArea) {
                    sMerged.Clear();
                    // lastResult records where the previous segment ended, which tells whether
                    // this segment starts inside or outside the clip.
                    var lastResult = SegmentRectIntersectionResultType.Unknown;
                    for(int j = 1; j < streetPoints.Count; j++) {
                        var seg = new Segment(streetPoints[j - 1], streetPoints[j]);
                        var addLastAddedAsA = false;
                        // addLastAddedAsA marks that the run ends with this segment, so the points
                        // gathered so far are sent to the finder.
                        var result = TestSegmentRectIntersection(seg, originalClip);
                        switch(lastResult) {
                            // First segment: add the part inside the clip; if it leaves the clip
                            // the run is complete at once.
                            case SegmentRectIntersectionResultType.Unknown:
                                if(result.ResultType == SegmentRectIntersectionResultType.Inside 
                                    && !result.IntersectionPoints.Any()) {
                                    sMerged.Add(seg.A);
                                    sMerged.Add(seg.B);
                                } else if(result.IntersectionPoints.Length == 1) {
                                    if(result.ResultType == SegmentRectIntersectionResultType.Inside) {
                                        sMerged.Add(result.IntersectionPoints[0]);
                                        sMerged.Add(seg.B);
                                    } else {
                                        sMerged.Add(seg.A);
                                        sMerged.Add(result.IntersectionPoints[0]);
                                        addLastAddedAsA = true;
                                    }
                                } else if(result.IntersectionPoints.Length == 2) {
                                    sMerged.AddRange(result.IntersectionPoints);
                                    addLastAddedAsA = true;
                                }
                                break;
                            // After a segment that ended outside, a segment that enters starts a
                            // new run at its entry point.
                            case SegmentRectIntersectionResultType.Outside:
                                if(result.ResultType == SegmentRectIntersectionResultType.Inside 
                                    && !result.IntersectionPoints.Any()) {
                                    sMerged.Add(seg.A);
                                    sMerged.Add(seg.B);
                                } else if(result.IntersectionPoints.Length == 1) {
                                    sMerged.Add(result.IntersectionPoints[0]);
                                    sMerged.Add(seg.B);
                                } else if(result.IntersectionPoints.Length == 2) {
                                    sMerged.AddRange(result.IntersectionPoints);
                                    addLastAddedAsA = true;
                                }
                                break;
                            // After a segment that ended inside, the run continues: a segment
                            // still inside adds its end point, and one that leaves adds the exit
                            // point and ends the run.
                            case SegmentRectIntersectionResultType.Inside:
                                if(result.ResultType == SegmentRectIntersectionResultType.Outside
                                    && !result.IntersectionPoints.Any()) {
                                    addLastAddedAsA = true;
                                } else if(result.ResultType == SegmentRectIntersectionResultType.Inside
                                    && !result.IntersectionPoints.Any()) {
                                    sMerged.Add(seg.B);
                                } else if(result.IntersectionPoints.Length == 1) {
                                    sMerged.Add(result.IntersectionPoints[0]);
                                    addLastAddedAsA = true;
                                }
                                break;
                        }
                        lastResult = result.ResultType;

                        // A run is sent when it ended or the last segment is reached, and only if
                        // it has at least two points. Example: segment 1 inside and segment 2
                        // leaving give A, B and the exit point, sent as one three-point run.
                        if(sMerged.Count > 1 && (addLastAddedAsA || j == streetPoints.Count - 1)) {
                            foreach(var sLP in finder.FindLinePlacements(street.Name, sMerged.ToArray(),
                                fontSize, labelSettings)) {
                                yield return sLP;
                            }
                            sMerged.Clear();
                        }
                    }
                } else {
                    // Without clipping, the whole merged street is handed to the finder.
                    foreach(var sLP in finder.FindLinePlacements(street.Name, streetPoints.ToArray(),
                        fontSize, labelSettings)) {
                        yield return sLP;
                    }
                }
            }
        }

        #endregion

        #region Query

        /// <summary>
        /// Tests layers from the top of the drawing order down, so the object returned is the one
        /// drawn on top at that point; ignoreMapObject is excluded from matching.
        /// </summary>
        public IMapObject QueryMapObject(Point location, RenderState renderState, Viewport viewPort, IMapObject ignoreMapObject = null) {
            IMapObject result = QueryPTStop(mapData.PTStops, location, renderState, viewPort, ignoreMapObject);
            if(result == null) {
                result = QueryBuilding(mapData.Buildings, location, renderState, viewPort, ignoreMapObject);
            }
            if(result == null) {
                result = QueryStreet(mapData.Roads, location, renderState, viewPort, ignoreMapObject);
            }
            return result;
        }

        private IMapObject QueryPTStop(IEnumerable<IPTStop> stops, Point location, RenderState renderState, Viewport viewPort, IMapObject ignoreMapObject) {
            // Only stops within the view widened by 20 units are tested, and MapObjectsInExtents
            // widens that by 50 more.
            var extents = viewPort.GetExtents();
            extents.Inflate(20);
            stops = MapObjectsInExtents(stops, extents);
            foreach(var stop in stops) {
                // Below the stop zoom threshold a stop can still be hit if the route model reports
                // it covered by the selected route.
                if(viewPort.Zoom < settings.PTStopMinZoom && !routeModel.IsStopCoveredBySelectedRoute(stop)) {
                    continue;
                }
                if(stop.Equals(ignoreMapObject)) {
                    continue;
                }
                
                // The hit radius is half the icon plus one pixel, converted to world units. An
                // icon size of 16 at Resolution 2 gives (8 + 1) / 2 = 4.5 units.
                if(location.IsWithinRadius(stop.Location, (settings.StopIconSize / 2.0 + 1) / viewPort.Resolution)) {
                    return stop;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same visibility and pseudo-3D rules as Render, and tests buildings in reverse
        /// order so the one drawn last, which is on top, wins.
        /// </summary>
        private IMapObject QueryBuilding(IEnumerable<IBuilding> buildings, Point location, RenderState state, Viewport viewPort, IMapObject ignoreMapObject) {
            bool buildingsVisible = false;
            bool pseudo3DBuildings = false;
            float zoom = viewPort.Zoom;
            if(zoom >= settings.BuildingMinZoom && !state.ForceHideBuildings) {
                buildingsVisible = true;
                pseudo3DBuildings = !state.ForceFlatBuildings
                    && zoom >= settings.Building3DMinZoom && settings.DrawPseudo3DBuildings;
            }

            if(buildingsVisible) {
                // front to back
                foreach(var building in buildings.Reverse()) {
                    if(building.Equals(ignoreMapObject)) {
                        continue;
                    }
                    if(!pseudo3DBuildings) {
                        if(!building.Geom.Contains(location)) {
                            continue;
                        }
                        return building;
                    } else {
                        // A cheap box test with the box raised to the roof runs first, so the
                        // polygon tests run only for buildings near the point.
                        float height = building.Height * HEIGHT_ZOOM_TO_WORLD;
                        Extents bounds = building.Geom.Extents;
                        bounds.YMin -= height;
                        if(!bounds.Contains(location)) {
                            continue;
                        }

                        // This may build and cache the pseudo-3D geometry even if the building has
                        // not been drawn yet.
                        var p3DC = GetBuildingPseudo3DCache(building);
                        
                        // The roof is tested before the walls because it is drawn on top of them.
                        if(PolygonContainsPoint(p3DC.RoofPoints, location.X, location.Y)) {
                            return building;
                        }
                        foreach(var wall in p3DC.WallsPoints) {
                            if(PolygonContainsPoint(wall, location.X, location.Y)) {
                                return building;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the last named road in list order whose geometry lies within the road's
        /// world-unit width of the point.
        /// </summary>
        private IMapObject QueryStreet(IList<IRoad> roads, Point location, RenderState state, Viewport viewPort, IMapObject ignoreMapObject) {
            bool roadsVisible = viewPort.Zoom >= settings.RoadMinZoom && !state.ForceHideRoads;
            if(roadsVisible) {
                Extents bounds = viewPort.GetExtents();
                float res = viewPort.Resolution;
                for(int i = roads.Count - 1; i >= 0; i--) {
                    var road = roads[i];
                    // Unnamed roads are never returned, matching the streets that get labels.
                    if(road.Street == null) {
                        // named streets only
                        continue;
                    }
                    if(!road.Geom.Extents.Intersects(bounds)) {
                        continue;
                    }
                    if(road.Equals(ignoreMapObject)) {
                        continue;
                    }
                    // The tolerance is the road's configured width in world units at the current
                    // resolution, so it follows the road's on-screen size.
                    float width = settings.GetRoadWidth(road.RoadType).ValueInWorldUnits(res);
                    if(road.Geom.IsWithinRadius(location, width)) {
                        return road;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Even-odd ray casting: count the edges crossed by a ray from the point toward negative X;
        /// an odd count means inside. For the square (0,0), (10,0), (10,10), (0,10) and the point
        /// (5,5), only the left edge crosses to the left of x = 5, so the result is true. An empty
        /// array gives false.
        /// </summary>
        public static bool PolygonContainsPoint(PointF[] poly, double x, double y) {
            int polySides = poly.Length;
            // j trails i by one vertex, starting at the last one, so the closing edge is included.
            int j = polySides - 1;
            bool inside = false;

            for(int i = 0; i < polySides; i++) {
                var pi = poly[i];
                var pj = poly[j];
                // The half-open test counts a vertex lying exactly on the ray's line once, and it
                // guarantees the two Y values differ, so the division below cannot be by zero.
                if(pi.Y < y && pj.Y >= y || pj.Y < y && pi.Y >= y) {
                    // Interpolates the X where the edge meets the line at y and toggles the state
                    // when that crossing lies left of the point.
                    if(pi.X + (y - pi.Y) / (pj.Y - pi.Y) * (pj.X - pi.X) < x) {
                        inside = !inside;
                    }
                }
                j = i;
            }

            return inside;
        }

        #endregion

    }
}
