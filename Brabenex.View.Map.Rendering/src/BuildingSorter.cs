/*
 * Orders building outlines for painting. Each pushed building finds overlap candidates in a quad
 * tree by its bounding box stretched by its height. It confirms overlap by intersecting the areas
 * the outlines sweep when shifted by their heights. Overlapping buildings share one list in
 * bListSet, ordered by CompareBuildings, and a building crossing several lists merges them into
 * the one with the smallest key. qTree, qTreeItemsHash and bListSet are changed together and must
 * stay in step. SortedBuildings reads the lists in key order, each front to back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brabenex.Model.Data.Entities;
using Brabenex.Geom;

namespace Brabenex.View.Map.Rendering
{
    public class BuildingSorter
    {
        #region Fields

        //wrapper for a building with building list index
        private class QuadTreeItem
        {
            /// <summary>
            /// Key in bListSet of the list holding the building; MergeBLists rewrites it when that
            /// list is merged into another, so it is not readonly.
            /// </summary>
            public int bListIndex;
            public readonly IBuilding building;

            public QuadTreeItem(int bListIndex, IBuilding building)
            {
                this.bListIndex = bListIndex;
                this.building = building;
            }
        }

        //this is a data structure with spatial indexed access to the buildings
        //items can be removed and inserted
        private QuadTree<QuadTreeItem> qTree;

        /// <summary>
        /// Lets a merge find each moved building's tree item to update its list key; Add in
        /// InsertBuilding throws if the same object is pushed twice.
        /// </summary>
        private Dictionary<IBuilding, QuadTreeItem> qTreeItemsHash;

        //some list-like structure where items can be inserted into/removed from the front/end
        //where we have the guarantee that a building either comes before or after on all its overlapping buildings in the list
        private SortedList<int, List<IBuilding>> bListSet;

        /// <summary>
        /// CompareBuildings uses A as a polygon's leftmost vertex and B as its rightmost.
        /// </summary>
        struct Segment
        {
            public Point A;
            public Point B;

            public Segment(Point a, Point b)
            {
                A = a;
                B = b;
            }
        }

        /// <summary>
        /// Equality is by reference only; hashing by BuildingId keeps equal references in one
        /// bucket, while distinct objects sharing an id stay separate keys.
        /// </summary>
        private class BuildingReferenceComparer : IEqualityComparer<IBuilding>
        {
            public static BuildingReferenceComparer Default = new BuildingReferenceComparer();

            public bool Equals(IBuilding x, IBuilding y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(IBuilding obj)
            {
                return obj.BuildingId.GetHashCode();
            }
        }
        #endregion

        public BuildingSorter(Extents extent)
        {
            qTree = new QuadTree<QuadTreeItem>(extent, 8, 0.55f);
            qTreeItemsHash = new Dictionary<IBuilding, QuadTreeItem>(BuildingReferenceComparer.Default);
            bListSet = new SortedList<int, List<IBuilding>>();
        }

        /// <summary>
        /// Enumerates buildings twice, once for the extent and once to push them, so the input must
        /// yield the same items both times; the result is a copied list.
        /// </summary>
        public static List<IBuilding> SortBuildings(IEnumerable<IBuilding> buildings)
        {
            var extent = new Extents();
            foreach (var building in buildings)
                extent.ExtendToInclude(building.Geom);
            extent.Inflate(120);
            var instance = new BuildingSorter(extent);
            foreach (var building in buildings)
                instance.PushBuilding(building);
            return instance.SortedBuildings.ToList();
        }

        /// <summary>
        /// Registers the building in the quad tree under its box with YMin lowered by height times
        /// the renderer factor, so other buildings' stretched boxes can find it; bListIndex must be
        /// bList's key.
        /// </summary>
        private void InsertBuilding(int bListIndex, List<IBuilding> bList, int bIndex, IBuilding building)
        {
            bList.Insert(bIndex, building);
            var e = new Extents(building.Geom);
            e.YMin -= MapRenderer.BuildingHeightWorldToScreenFactor * building.Height;
            var qi = new QuadTreeItem(bListIndex, building);
            qTree.Insert(qi, e);
            qTreeItemsHash.Add(building, qi);
        }

        /// <summary>
        /// Crossed buildings come sorted by list key, then by index, so the first list seen has the
        /// smallest key and becomes the target. The building goes after each crossed item it paints
        /// after and before the first one it paints before. Every other crossed list is removed
        /// from bListSet and merged into the target around the building.
        /// </summary>
        public void PushBuilding(IBuilding building)
        {
            List<IBuilding> firstCrossedBList = null;
            int firstBListIndex = -1;
            List<IBuilding> secondCrossedBList = null;
            int insertIndex = -1;
            bool firstFound = false;
            int secondFoundIndex = -1;
            bool secondFound = false;

            foreach (var crossedBuildingInfo in GetCrossedBuildings(building))
            {
                // CompareBuildings returns 0 when the x-ranges don't overlap, which also counts as
                // painting after.
                bool paintedAfter = CompareBuildings(building.Geom, crossedBuildingInfo.building.Geom) >= 0;
                if (firstCrossedBList == null)
                {
                    firstCrossedBList = crossedBuildingInfo.bList;
                    firstBListIndex = crossedBuildingInfo.bListIndex;
                }

                if (ReferenceEquals(firstCrossedBList, crossedBuildingInfo.bList))
                {
                    if (!firstFound)
                    {
                        if (paintedAfter)
                        {
                            // Example: list [A,B,C], building crosses B and paints after it:
                            // insertIndex starts at 2 and moves to 3 if it also paints after C,
                            // even though it doesn't cross C.
                            insertIndex = crossedBuildingInfo.bIndex + 1;
                            while (insertIndex < crossedBuildingInfo.bList.Count &&
                                CompareBuildings(building.Geom, crossedBuildingInfo.bList[insertIndex].Geom) >= 0)
                                insertIndex++;
                        }
                        else
                        {
                            // The first crossed item it paints before fixes the spot, and
                            // firstFound keeps later items of this list from moving it.
                            insertIndex = crossedBuildingInfo.bIndex;
                            firstFound = true;
                        }                        
                    }
                }
                else
                {
                    // At the first other list, the building is placed in the target now so
                    // MergeBLists can arrange the other lists' items around it.
                    if (secondCrossedBList == null)
                        InsertBuilding(firstBListIndex, firstCrossedBList, insertIndex, building);

                    if (!ReferenceEquals(secondCrossedBList, crossedBuildingInfo.bList))
                    {
                        // The previous other list is complete, so it is merged before switching;
                        // MergeBLists returns the building's new index.
                        if (secondCrossedBList != null)
                            insertIndex = MergeBLists(firstBListIndex, firstCrossedBList, secondCrossedBList,
                                insertIndex, secondFoundIndex);
                        secondCrossedBList = crossedBuildingInfo.bList;
                        // Removing from bListSet inside the loop leaves the enumeration unchanged,
                        // because OrderBy buffered every info before yielding the first.
                        bListSet.RemoveAt(bListSet.IndexOfValue(secondCrossedBList));
                        secondFound = false;
                    }
                    if (!secondFound)
                    {
                        // secondFoundIndex counts this list's items that go before the building:
                        // one past each crossed item it paints after, or the index of the first
                        // one it paints before.
                        if (paintedAfter)
                            secondFoundIndex = crossedBuildingInfo.bIndex + 1;
                        else
                        {
                            secondFoundIndex = crossedBuildingInfo.bIndex;
                            secondFound = true;
                        }
                    }
                }
            }
            if (secondCrossedBList != null)
                insertIndex = MergeBLists(firstBListIndex, firstCrossedBList, secondCrossedBList, insertIndex, secondFoundIndex);
            else if (firstCrossedBList != null)
                InsertBuilding(firstBListIndex, firstCrossedBList, insertIndex, building);
            else
            {
                var l = new List<IBuilding>();
                // Keys start at 1 and grow, so newer lists sort after older ones.
                firstBListIndex = ++lastListKey;
                bListSet.Add(firstBListIndex, l);
                InsertBuilding(firstBListIndex, l, 0, building);
            }
        }

        /// <summary>
        /// Last key given to a new list; Clear leaves it as is, so keys keep increasing.
        /// </summary>
        private int lastListKey = 0;
    
        /// <summary>
        /// Moves all of insertFrom into insertInto around the building at insertIndex, updating
        /// each moved item's list key. Example: insertInto [A,N,C] with N at 1, insertFrom [X,Y,Z]
        /// and insertFromIndex 2 give [A,X,Y,N,Z,C] and return 3, N's new index.
        /// </summary>
        private int MergeBLists(int insertIntoListIndex, List<IBuilding> insertInto, List<IBuilding> insertFrom, int insertIndex, int insertFromIndex)
        {
            for (int i = 0; i < insertFromIndex; i++)
            {
                var b = insertFrom[i];
                qTreeItemsHash[b].bListIndex = insertIntoListIndex;
                insertInto.Insert(insertIndex++, b);
            }

            int result = insertIndex;
            // Steps over the building itself so the remaining items follow it.
            insertIndex++;
            for (int i = insertFromIndex; i < insertFrom.Count; i++)
            {
                var b = insertFrom[i];
                qTreeItemsHash[b].bListIndex = insertIntoListIndex;
                insertInto.Insert(insertIndex++, b);
            }
            return result;
        }

        /// <summary>
        /// All three are cleared together because tree items hold keys into bListSet.
        /// </summary>
        public void Clear()
        {
            qTree.Clear();
            qTreeItemsHash.Clear();
            bListSet.Clear();
        }

        /// <summary>
        /// Snapshot of a building's list key, list and index; the index goes stale once that list
        /// changes.
        /// </summary>
        public struct CrossedBuildingInfo
        {
            public readonly int bListIndex;
            public readonly List<IBuilding> bList;
            public readonly int bIndex;
            public readonly IBuilding building;

            public CrossedBuildingInfo(int bListIndex, List<IBuilding> bList, int bIndex, IBuilding building)
            {
                this.bListIndex = bListIndex;
                this.bList = bList;
                this.bIndex = bIndex;
                this.building = building;
            }
        }

        public IEnumerable<IBuilding> SortedBuildings
        {
            get 
            {
                foreach (var bList in bListSet.Values)
                    foreach (var b in bList)
                        yield return b;
            }
        }

        public IEnumerable<CrossedBuildingInfo> GetSortedBuildingInfo()
        {
            foreach (var bList in bListSet)
            {
                int i = 0;
                foreach (var b in bList.Value)
                    yield return new CrossedBuildingInfo(bList.Key, bList.Value, i++, b);
            }
        }

        /// <summary>
        /// Candidates come from the stretched box and are kept only if their swept outlines
        /// intersect. IndexOf costs a scan of the list. OrderBy buffers everything on first use, so
        /// the infos reflect the lists as they were before PushBuilding changes them.
        /// </summary>
        private IEnumerable<CrossedBuildingInfo> GetCrossedBuildings(IBuilding building)
        {
            Extents extent = new Extents(building.Geom);
            extent.YMin -= MapRenderer.BuildingHeightWorldToScreenFactor * building.Height;

            return qTree.QueryInBox(extent)
                .Where(x => AreBuildingsOverlapping(x.building, building))
                .Select(x => new CrossedBuildingInfo(x.bListIndex, bListSet[x.bListIndex], bListSet[x.bListIndex].IndexOf(x.building), x.building))
                .OrderBy(x => x.bListIndex).ThenBy(x => x.bIndex);
        }

        /// <summary>
        /// True when both outlines, each swept toward lower Y by its height times zFactor, have a
        /// non-empty Clipper intersection.
        /// </summary>
        private bool AreBuildingsOverlapping(IBuilding b1, IBuilding b2)
        {
            var poly1 = b1.Geom;
            var poly2 = b2.Geom;
            const float zFactor = 6;
            Vector zOffset1 = new Vector(0, -b1.Height * zFactor);
            Vector zOffset2 = new Vector(0, -b2.Height * zFactor);

            var shift1Trace = GetShiftTrace(poly1, zOffset1);
            var shift2Trace = GetShiftTrace(poly2, zOffset2);

            Clipper clip = new Clipper();
            clip.AddPolygons(shift1Trace, PolyType.ptSubject);
            clip.AddPolygons(shift2Trace, PolyType.ptClip);
            List<List<IntPoint>> sol = new List<List<IntPoint>>();
            if (clip.Execute(ClipType.ctIntersection, sol) && sol.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Truncates toward zero after scaling, keeping two decimals: 12.345 becomes 1234.
        /// </summary>
        private static IntPoint PointToIntPoint(Point p)
        {
            return new IntPoint((long)(p.X * 100), (long)(p.Y * 100));
        }

        private static Point IntPointToPoint(IntPoint p)
        {
            return new Point(p.X / 100.0, p.Y / 100.0);
        }

        /// <summary>
        /// For each edge from vertex k to k+1, builds a quad from the edge and its shifted copy and
        /// unions it into the running result. With fewer than three vertices no union runs and the
        /// result is empty.
        /// </summary>
        public List<List<IntPoint>> GetShiftTrace(Polygon poly, Vector shift)
        {
            poly = poly.ClockWise ? poly : poly.Reversed();

            int count = poly.Vertices.Count;
            List<IntPoint> basePoints = new List<IntPoint>(count);
            List<IntPoint> shiftedPoints = new List<IntPoint>(count);
            foreach (Point p in poly.Vertices)
            {
                basePoints.Add(PointToIntPoint(p));
                shiftedPoints.Add(PointToIntPoint(p + shift));
            }

            Clipper clipper = new Clipper();
            List<List<IntPoint>> union = new List<List<IntPoint>>();

            for (int k = 0; k < count - 1; k++)
            {
                List<IntPoint> quad = new List<IntPoint>(5);
                quad.Add(basePoints[k]);
                quad.Add(shiftedPoints[k]);
                quad.Add(shiftedPoints[k + 1]);
                quad.Add(basePoints[k + 1]);
                if (k == 0)
                    clipper.AddPolygon(quad, PolyType.ptSubject);
                else
                {
                    clipper.AddPolygon(quad, PolyType.ptClip);
                    if (clipper.Execute(ClipType.ctUnion, union) && union.Count > 0)
                    {
                        // After each successful union, that union becomes the subject for the next
                        // quad.
                        clipper.Clear();
                        clipper.AddPolygons(union, PolyType.ptSubject);
                    }
                }
            }
            return union;
        }

        /// <summary>
        /// Returns 1 to order p1 after p2, -1 before, and 0 if their x-ranges don't overlap. It
        /// checks whether both extreme vertices of one polygon lie on the higher-Y side of the line
        /// through the other polygon's extremes; the polygon on that side is ordered later.
        /// </summary>
        public static int CompareBuildings(Polygon p1, Polygon p2)
        {
            // On ties the earlier vertex is kept, since only a strictly smaller or larger X
            // replaces it.
            Segment xMost1 = new Segment(p1.Vertices[0], p1.Vertices[0]);
            for (int i = 1; i < p1.Vertices.Count; i++)
            {
                if (p1.Vertices[i].X < xMost1.A.X)
                    xMost1.A = p1.Vertices[i];
                if (p1.Vertices[i].X > xMost1.B.X)
                    xMost1.B = p1.Vertices[i];
            }

            Segment xMost2 = new Segment(p2.Vertices[0], p2.Vertices[0]);
            for (int i = 1; i < p2.Vertices.Count; i++)
            {
                if (p2.Vertices[i].X < xMost2.A.X)
                    xMost2.A = p2.Vertices[i];
                if (p2.Vertices[i].X > xMost2.B.X)
                    xMost2.B = p2.Vertices[i];
            }

            // Equal extreme X would make the chord tests below divide by zero.
            if (xMost2.B.X == xMost2.A.X || xMost1.B.X == xMost1.A.X)
                throw new Exception("building with zero width??");

            if (Math.Max(xMost1.A.X, xMost1.B.X) <= Math.Min(xMost2.A.X, xMost2.B.X) || Math.Max(xMost2.A.X, xMost2.B.X) <= Math.Min(xMost1.A.X, xMost1.B.X))
                return 0;

            // With A.Y below B.Y the divisor is positive, so <= means p1's point has Y at least
            // the chord's Y at that X. Example: chord (0,0)-(10,10), p1 extremes (2,5) and (8,9):
            // 0.2 <= 0.5 and 0.8 <= 0.9, giving 1.
            if (xMost2.A.Y < xMost2.B.Y && (xMost1.A.X - xMost2.A.X) / (xMost2.B.X - xMost2.A.X) <= (xMost1.A.Y - xMost2.A.Y) / (xMost2.B.Y - xMost2.A.Y) &&
                (xMost1.B.X - xMost2.A.X) / (xMost2.B.X - xMost2.A.X) <= (xMost1.B.Y - xMost2.A.Y) / (xMost2.B.Y - xMost2.A.Y))
            {
                return 1;
            }
            if (xMost2.A.Y < xMost2.B.Y && (xMost1.A.X - xMost2.A.X) / (xMost2.B.X - xMost2.A.X) >= (xMost1.A.Y - xMost2.A.Y) / (xMost2.B.Y - xMost2.A.Y) &&
                (xMost1.B.X - xMost2.A.X) / (xMost2.B.X - xMost2.A.X) >= (xMost1.B.Y - xMost2.A.Y) / (xMost2.B.Y - xMost2.A.Y))
            {
                return -1;
            }
            // Here the divisor is negative, which flips the comparison, so <= means p1 lies at or
            // below the chord.
            if (xMost2.A.Y > xMost2.B.Y && (xMost1.A.X - xMost2.A.X) / (xMost2.B.X - xMost2.A.X) <= (xMost1.A.Y - xMost2.A.Y) / (xMost2.B.Y - xMost2.A.Y) &&
                (xMost1.B.X - xMost2.A.X) / (xMost2.B.X - xMost2.A.X) <= (xMost1.B.Y - xMost2.A.Y) / (xMost2.B.Y - xMost2.A.Y))
            {
                return -1;
            }
            if (xMost2.A.Y > xMost2.B.Y && (xMost1.A.X - xMost2.A.X) / (xMost2.B.X - xMost2.A.X) >= (xMost1.A.Y - xMost2.A.Y) / (xMost2.B.Y - xMost2.A.Y) &&
                (xMost1.B.X - xMost2.A.X) / (xMost2.B.X - xMost2.A.X) >= (xMost1.B.Y - xMost2.A.Y) / (xMost2.B.Y - xMost2.A.Y))
            {
                return 1;
            }
            // Same tests with the roles swapped, checking p2 against p1's chord, so the results
            // are reversed.
            if (xMost1.A.Y < xMost1.B.Y && (xMost2.A.X - xMost1.A.X) / (xMost1.B.X - xMost1.A.X) <= (xMost2.A.Y - xMost1.A.Y) / (xMost1.B.Y - xMost1.A.Y) &&
                (xMost2.B.X - xMost1.A.X) / (xMost1.B.X - xMost1.A.X) <= (xMost2.B.Y - xMost1.A.Y) / (xMost1.B.Y - xMost1.A.Y))
            {
                return -1;
            }
            if (xMost1.A.Y < xMost1.B.Y && (xMost2.A.X - xMost1.A.X) / (xMost1.B.X - xMost1.A.X) >= (xMost2.A.Y - xMost1.A.Y) / (xMost1.B.Y - xMost1.A.Y) &&
                (xMost2.B.X - xMost1.A.X) / (xMost1.B.X - xMost1.A.X) >= (xMost2.B.Y - xMost1.A.Y) / (xMost1.B.Y - xMost1.A.Y))
            {
                return 1;
            }
            if (xMost1.A.Y > xMost1.B.Y && (xMost2.A.X - xMost1.A.X) / (xMost1.B.X - xMost1.A.X) <= (xMost2.A.Y - xMost1.A.Y) / (xMost1.B.Y - xMost1.A.Y) &&
                (xMost2.B.X - xMost1.A.X) / (xMost1.B.X - xMost1.A.X) <= (xMost2.B.Y - xMost1.A.Y) / (xMost1.B.Y - xMost1.A.Y))
            {
                return 1;
            }
            if (xMost1.A.Y > xMost1.B.Y && (xMost2.A.X - xMost1.A.X) / (xMost1.B.X - xMost1.A.X) >= (xMost2.A.Y - xMost1.A.Y) / (xMost1.B.Y - xMost1.A.Y) &&
                (xMost2.B.X - xMost1.A.X) / (xMost1.B.X - xMost1.A.X) >= (xMost2.B.Y - xMost1.A.Y) / (xMost1.B.Y - xMost1.A.Y))
            {
                return -1;
            }
            // Horizontal chords are handled separately because every test above requires A.Y and
            // B.Y to differ.
            if ((xMost1.A.Y == xMost1.B.Y && xMost2.A.Y >= xMost1.A.Y && xMost2.B.Y >= xMost1.A.Y) ||
                (xMost2.A.Y == xMost2.B.Y && xMost1.A.Y <= xMost2.A.Y && xMost1.B.Y <= xMost2.A.Y))
                return -1;
            if ((xMost1.A.Y == xMost1.B.Y && xMost2.A.Y <= xMost1.A.Y && xMost2.B.Y <= xMost1.A.Y) ||
                (xMost2.A.Y == xMost2.B.Y && xMost1.A.Y >= xMost2.A.Y && xMost1.B.Y >= xMost2.A.Y))
                return 1;

            // Fallback: p1 goes before p2 only if some vertex of p2 has greater Y than all of p1.
            double maxHeight = p1.Vertices[0].Y;
            for (int i = 1; i < p1.Vertices.Count; i++)
            {
                if (p1.Vertices[i].Y > maxHeight)
                    maxHeight = p1.Vertices[i].Y;
            }
            foreach (Point p in p2.Vertices)
            {
                if (p.Y > maxHeight)
                    return -1;
            }
            return 1;
        }
    }
}
