/*
 * Holds the tunable drawing parameters for the map renderer: background color, zoom thresholds,
 * brushes and pens for buildings, roads, land-use polygons, rivers and fences, and label and halo
 * switches. Almost every value is a public mutable field set by a field initializer, so each new
 * instance, including each read of Default, starts from the same values with its own brush and pen
 * objects. Width and size curves are ScaledFloat objects built from number:value strings.
 * GetRoadWidth is the only method; it picks a road type's curve from RoadWidthByType and falls
 * back to the shared DefaultRoadWidth.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Brabenex.Model.Data.Entities;

namespace Brabenex.View.Map.Rendering
{
    /// <summary>
    /// Static fields are set before any instance field initializer runs. That is why instance
    /// brushes and pens can be built from static colors declared further down the file.
    /// </summary>
    public class MapRendererSettings
    {
        /// <summary>
        /// Stroke width passed to RiverPen's constructor. Being const, it is fixed for every
        /// instance; a caller can still change the width on a given RiverPen.
        /// </summary>
        const float RiverWidth = 20f;

        public bool UseAntialiasing = true;

        /// <summary>
        /// Builds a fresh object on every read. A caller that edits the returned settings therefore
        /// does not change what later reads of Default return.
        /// </summary>
        public static MapRendererSettings Default
        {
            get
            {
                return new MapRendererSettings();
            }
        }

        public bool DrawPseudo3DBuildings = true;

        public bool DrawLabelsOnly;
        public bool DrawBuildingsOnly;

        public Color BackgroundColor = ColorUtils.RGB(0xEEEBE5);

        /// <summary>
        /// The three building thresholds are ordered 12, 15, 15.5. BuildingLabelSize's first key,
        /// 15, matches BuildingLabelMinZoom.
        /// </summary>
        public float BuildingMinZoom = 12;
        public float BuildingLabelMinZoom = 15;
        public float Building3DMinZoom = 15.5f;

        /// <summary>
        /// These are static so the instance brush initializers below can read them.
        /// </summary>
        static Color BuildingColor = ColorUtils.RGB(0xBAA7A7);
        static Color SelectedBuildingColor = ColorUtils.RGB(0xFF7777);
        /// <summary>
        /// Passed to ColorUtils.Opacitied for the faded brushes in place of the .8 that the plain
        /// building brushes use.
        /// </summary>
        static float BuildingWallsFadeCoeff = .95f;

        /// <summary>
        /// Each instance allocates its own SolidBrush objects here. The selected variants differ
        /// from the plain ones only in base color.
        /// </summary>
        public Brush BuildingBrush = new SolidBrush(ColorUtils.Opacitied(BuildingColor, .8));
        public Brush SelectedBuildingBrush = new SolidBrush(ColorUtils.Opacitied(SelectedBuildingColor, .8));
        public Brush BuildingBrushFaded = new SolidBrush(ColorUtils.Opacitied(BuildingColor, BuildingWallsFadeCoeff));
        public Brush SelectedBuildingBrushFaded = new SolidBrush(ColorUtils.Opacitied(SelectedBuildingColor, BuildingWallsFadeCoeff));

        /// <summary>
        /// Built from a brush alone, so GDI+ gives it a width of 1. Round joins and end caps keep
        /// outline corners from showing miters or square ends.
        /// </summary>
        public Pen BuildingFramePen = new Pen(new SolidBrush(ColorUtils.Opacitied(Color.Black, .2)))
        {
            LineJoin = LineJoin.Round,
            EndCap = LineCap.Round
        };

        /// <summary>
        /// Built from number:value pairs whose keys, 16 to 19, fall in the same range as the zoom
        /// thresholds above.
        /// </summary>
        public ScaledFloat BuildingFrameWidth = new ScaledFloat("16:0.5, 17:1, 18:2, 19:2");

        public ScaledFloat BuildingLabelSize = new ScaledFloat("15:12; 16:13; 17:16; 18:20; 19:30; 20:40");

        public float RoadMinZoom = 12;
        static Color SelectedRoadColor = ColorUtils.RGB(0xFF0000);

        public Brush RoadBrush = new SolidBrush(Color.LightYellow);
        public Brush RoadBorderBrush = new SolidBrush(ColorUtils.Opacitied(Color.Black, .3));

        public Brush SelectedRoadColorBrush = new SolidBrush(ColorUtils.Opacitied(SelectedRoadColor, .5));

        /// <summary>
        /// Static and readonly, so one ScaledFloat object is shared by every instance and by three
        /// entries of RoadWidthByType. Readonly protects only the reference, not the object's
        /// contents.
        /// </summary>
        public readonly static ScaledFloat DefaultRoadWidth = new ScaledFloat("13:1; 13.5:1; 14.5:2; 16:10; 17:20");

        /// <summary>
        /// Secondary and Tertiary get separate objects built from identical strings. Unclassified,
        /// Residential and Service all point at the single DefaultRoadWidth object. Because this is
        /// an instance field, a caller may replace or add entries per instance, and GetRoadWidth
        /// reads whatever the table holds at call time.
        /// </summary>
        public Dictionary<RoadType, ScaledFloat> RoadWidthByType = new Dictionary<RoadType, ScaledFloat>
                                                                       {
                                                                           {
                                                                               RoadType.MotorWay,
                                                                               new ScaledFloat("13:4; 16:15; 17:30")
                                                                               },
                                                                           {
                                                                               RoadType.Primary,
                                                                               new ScaledFloat("13:2; 14:4; 16:12; 17:24")
                                                                               },
                                                                           {
                                                                               RoadType.Secondary,
                                                                               new ScaledFloat("13:1; 14.5:1; 16:4; 17:10")
                                                                               },
                                                                           {
                                                                               RoadType.Tertiary,
                                                                               new ScaledFloat("13:1; 14.5:1; 16:4; 17:10")
                                                                               },
                                                                           {
                                                                               RoadType.Unclassified,
                                                                               DefaultRoadWidth
                                                                               },
                                                                           {RoadType.Residential, DefaultRoadWidth},
                                                                           {RoadType.Service, DefaultRoadWidth},
                                                                           {
                                                                               RoadType.LivingStreet,
                                                                               new ScaledFloat("13:1; 16:5; 17:10")
                                                                               },
                                                                           {
                                                                               RoadType.Footway,
                                                                               new ScaledFloat("15:1; 16:2; 17:4")
                                                                               }
                                                                       };

        /// <summary>
        /// The width curve of a road type, or DefaultRoadWidth for a type the table lacks.
        /// </summary>
        public ScaledFloat GetRoadWidth(RoadType roadType)
        {
            ScaledFloat width;
            // TryGetValue avoids the exception a missing key would raise with the indexer. For
            // example, Footway returns its own "15:1; 16:2; 17:4" curve. Residential returns
            // DefaultRoadWidth through its table entry. A type the table lacks also returns
            // DefaultRoadWidth, through the fallback.
            return RoadWidthByType.TryGetValue(roadType, out width) ? width : DefaultRoadWidth;
        }

        /// <summary>
        /// Keys run from 13 to 17, starting at the same value as the lowest keys in
        /// RoadWidthByType.
        /// </summary>
        public ScaledFloat RoadSelectionWidth = new ScaledFloat("13:1, 14:2, 15:3, 16:3, 17:6");

        /// <summary>
        /// Values fall from 15 to 2 as keys rise from 13 to 20.
        /// </summary>
        public ScaledFloat RoadBorderWidthPercent = new ScaledFloat("13:15, 17:8, 18:5, 20:2");

        IRoadRenderSettingsProvider RoadRenderSettingsProvider = new DefaultRoadRenderSettingsProvider();

        public float LabelsMinimumDistance = 3;

        public float StreetLabelMinZoom = 14;
        public string StreetLabelFontFamily = "Tahoma";
        /// <summary>
        /// First key, 14, matches StreetLabelMinZoom. Both are plain fields, though, so changing
        /// one does not adjust the other.
        /// </summary>
        public ScaledFloat StreetLabelFontSize = new ScaledFloat("14:13, 15:15, 16:17, 17:20");
        public Brush StreetLabelFontBrush = new SolidBrush(Color.Black);
        public ScaledFloat StreetLabelSpacing = new ScaledFloat("14:400, 15:400");
        public float StreetLabelMaxCharAngleDelta = 20;
        public bool DisplayAllStreetLabelsRegardlessZoom;

        /// <summary>
        /// Water and River share one RGB value, as do Forest and Park, but they are separate fields
        /// and can be changed apart. The last three use the four-argument FromArgb overload with
        /// alpha 100 out of 255, so those fills are translucent.
        /// </summary>
        static Color WaterColor = Color.FromArgb(162, 208, 252);
        static Color RiverColor = Color.FromArgb(162, 208, 252);
        static Color ForestColor = Color.FromArgb(155, 223, 155);
        static Color ParkColor = Color.FromArgb(155, 223, 155);
        static Color ResidentialColor = Color.FromArgb(235, 224, 186);
        static Color AllotmentsColor = Color.FromArgb(209, 185, 99);
        static Color ParkingColor = Color.FromArgb(100, 255, 255, 128);
        static Color PitchColor = Color.FromArgb(100, 203, 255, 145);
        static Color PlaygroundColor = Color.FromArgb(100, 255, 255, 60);

        /// <summary>
        /// Wood and Grass both use ParkColor. Allotments and Playground are HatchBrushes:
        /// HatchBrush takes the hatch color first and the background color second, so a faded hatch
        /// pattern is drawn over the full color.
        /// </summary>
        public Dictionary<MapObjectType, Brush> PolygonMapObjectBrushes = new Dictionary<MapObjectType, Brush>
                                                                              {
                                                                                  {
                                                                                      MapObjectType.Forest,
                                                                                      new SolidBrush(ForestColor)
                                                                                      },
                                                                                  {
                                                                                      MapObjectType.Wood,
                                                                                      new SolidBrush(ParkColor)
                                                                                      },
                                                                                  {
                                                                                      MapObjectType.Grass,
                                                                                      new SolidBrush(ParkColor)
                                                                                      },
                                                                                  {
                                                                                      MapObjectType.Water,
                                                                                      new SolidBrush(WaterColor)
                                                                                      },
                                                                                  {
                                                                                      MapObjectType.Residential,
                                                                                      new SolidBrush(ResidentialColor)
                                                                                      },
                                                                                  {
                                                                                      MapObjectType.Allotments,
                                                                                      new HatchBrush(HatchStyle.DottedDiamond, ColorUtils.Faded(AllotmentsColor, .7f), AllotmentsColor)
                                                                                      },
                                                                                  {
                                                                                      MapObjectType.Parking,
                                                                                      new SolidBrush(ParkingColor)
                                                                                      },
                                                                                  {
                                                                                      MapObjectType.Pitch,
                                                                                      new SolidBrush(PitchColor)
                                                                                      },
                                                                                  {
                                                                                      MapObjectType.Playground,
                                                                                      new HatchBrush(HatchStyle.LargeConfetti, ColorUtils.Faded(PlaygroundColor, .8),
                                                                                      PlaygroundColor)
                                                                                      },
                                                                              };
   
        /// <summary>
        /// Forest, Water, Residential and Allotments map to null rather than being left out. A
        /// lookup for them succeeds and yields null instead of throwing, so any code drawing with
        /// these pens has to check for null first. The non-null pens use the same base colors as
        /// the matching brushes, faded with .8.
        /// </summary>
        public Dictionary<MapObjectType, Pen> PolygonMapObjectPens = new Dictionary<MapObjectType, Pen>
                                                                         {
                                                                             {
                                                                                 MapObjectType.Forest,
                                                                                 null
                                                                                 },
                                                                             {
                                                                                 MapObjectType.Wood,
                                                                                 new Pen(ColorUtils.Faded(ParkColor, .8))
                                                                                 },
                                                                             {
                                                                                 MapObjectType.Grass,
                                                                                 new Pen(ColorUtils.Faded(ParkColor, .8))
                                                                                 },
                                                                             {
                                                                                 MapObjectType.Water,
                                                                                 null
                                                                                 },
                                                                             {
                                                                                 MapObjectType.Residential,
                                                                                 null
                                                                                 },
                                                                             {
                                                                                 MapObjectType.Allotments,
                                                                                 null
                                                                                 },
                                                                             {
                                                                                 MapObjectType.Parking,
                                                                                 new Pen(ColorUtils.Faded(ParkingColor, .8))
                                                                                 },
                                                                             {
                                                                                 MapObjectType.Pitch,
                                                                                 new Pen(ColorUtils.Faded(PitchColor, .8))
                                                                                 },
                                                                             {
                                                                                 MapObjectType.Playground,
                                                                                 new Pen(ColorUtils.Faded(PlaygroundColor, .8))
                                                                                 },
                                                                         };

        /// <summary>
        /// Round start caps, end caps and joins make consecutive river segments of this thick pen
        /// meet smoothly, with no square ends or mitered spikes at bends.
        /// </summary>
        public Pen RiverPen = new Pen(RiverColor, RiverWidth)
                                  {
                                      EndCap = LineCap.Round,
                                      StartCap = LineCap.Round,
                                      LineJoin = LineJoin.Round
                                  };

        /// <summary>
        /// Half-unit dash-dot stroke with round caps and joins. Being an instance field, each
        /// settings object gets its own Pen.
        /// </summary>
        public Pen FencePen = new Pen(ColorUtils.Faded(Color.Black, .6), .5f)
                               {
                                   EndCap = LineCap.Round,
                                   StartCap = LineCap.Round,
                                   LineJoin = LineJoin.Round,
                                   DashStyle = DashStyle.DashDot
                               };

        public bool AlignLabelsToClipArea = true;

        public double PTStopMinZoom = 15;
        public double StopIconSize = 12;

        public bool DrawHalo = true;

        public bool ClearWithTransparent = true;
    }
}
