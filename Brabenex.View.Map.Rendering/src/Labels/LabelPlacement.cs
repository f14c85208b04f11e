using System.Collections.Generic;
using System.Drawing;

namespace Brabenex.View.Map.Rendering.Labels
{
	/// <summary>
	/// One label laid out character by character, in map units; Extent bounds all its characters.
	/// </summary>
	public class LabelPlacement
	{
		public readonly List<CharNode> Nodes = new List<CharNode>();

		public RectangleF Extent;

		public void AddNode(char character, float x, float y, float size, float rotation)
		{
			Nodes.Add(new CharNode(character, new PointF(x, y), size, rotation));
		}

		/// <summary>
		/// Position is the top-left corner of the character's box, about which it is turned by
		/// Rotation radians; Size is the font size.
		/// </summary>
		public class CharNode
		{
			public readonly char Character;
			public PointF Position;
			public readonly float Rotation;
			public readonly float Size;

			public CharNode(char character, PointF position, float size, float rotation)
			{
				this.Character = character;
				this.Position = position;
				this.Size = size;
				this.Rotation = rotation;
			}
		}
	}
}
