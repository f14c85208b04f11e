using Brabenex.Geom;

namespace Brabenex.View.Map.Rendering.Labels
{
	/// <summary>
	/// Holds the boxes of the labels placed so far, each with its text, in a quad tree over the
	/// area being labelled.
	/// </summary>
	public class LabelCollisionDetector
	{
		class Label
		{
			public readonly Extents Box;
			public readonly string Text;

			public Label(Extents box, string text)
			{
				this.Box = box;
				this.Text = text;
			}
		}

		readonly QuadTree<Label> tree;

		public LabelCollisionDetector(Extents extent)
		{
			this.tree = new QuadTree<Label>(extent, 8, 0.55f);
		}

		/// <summary>
		/// False when the box meets a stored box, or when a label with the same text lies within
		/// minDistance of it.
		/// </summary>
		public bool HasPlacement(Extents box, string text, float minDistance)
		{
			var near = box;
			near.Inflate(minDistance);
			foreach (var label in this.tree.QueryInBox(near))
			{
				if (label.Box.Intersects(box) || (label.Text == text && label.Box.Intersects(near)))
					return false;
			}
			return true;
		}

		public void Insert(Extents box, string text)
		{
			this.tree.Insert(new Label(box, text), box);
		}

		public void Clear()
		{
			this.tree.Clear();
		}
	}
}
