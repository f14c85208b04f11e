using System.Collections.Generic;
using Brabenex.Geom;

namespace Brabenex.View.Map.Rendering
{
    /// <summary>
    /// A spatial index of items by their boxes. Each node has four overlapping children, each
    /// ratio times its size and held at one of its corners; an item sits in the deepest node, at
    /// most maxDepth levels down, that holds its whole box. A query gives the items of every node
    /// that meets the box, so they are candidates only; items outside the extent stay at the root.
    /// </summary>
    public class QuadTree<T>
    {
        private class Node
        {
            public readonly Extents Extent;
            public readonly List<T> Items = new List<T>();
            public readonly Node[] Children = new Node[4];

            public Node(Extents extent)
            {
                Extent = extent;
            }
        }

        private readonly Node root;
        private readonly int maxDepth;
        private readonly float ratio;

        public QuadTree(Extents extent, int maxDepth, float ratio)
        {
            root = new Node(extent);
            this.maxDepth = maxDepth;
            this.ratio = ratio;
        }

        public void Insert(T item, Extents extent)
        {
            var node = root;
            for (int depth = 1; depth < maxDepth; depth++)
            {
                var e = node.Extent;
                double w = e.Width * ratio, h = e.Height * ratio;
                var quads = new[]
                {
                    new Extents(e.XMin, e.YMin, e.XMin + w, e.YMin + h),
                    new Extents(e.XMax - w, e.YMin, e.XMax, e.YMin + h),
                    new Extents(e.XMin, e.YMax - h, e.XMin + w, e.YMax),
                    new Extents(e.XMax - w, e.YMax - h, e.XMax, e.YMax)
                };
                int i = 0;
                while (i < 4 && !(quads[i].Contains(new Point(extent.XMin, extent.YMin)) && quads[i].Contains(new Point(extent.XMax, extent.YMax))))
                    i++;
                if (i == 4)
                    break;
                node = node.Children[i] ?? (node.Children[i] = new Node(quads[i]));
            }
            node.Items.Add(item);
        }

        public IEnumerable<T> QueryInBox(Extents box)
        {
            var result = new List<T>();
            var nodes = new Stack<Node>();
            nodes.Push(root);
            while (nodes.Count > 0)
            {
                var node = nodes.Pop();
                result.AddRange(node.Items);
                foreach (var child in node.Children)
                {
                    if (child != null && child.Extent.Intersects(box))
                        nodes.Push(child);
                }
            }
            return result;
        }

        public void Clear()
        {
            root.Items.Clear();
            for (int i = 0; i < 4; i++)
                root.Children[i] = null;
        }
    }
}
