using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;

namespace Brabenex.View.Map.Rendering.Labels
{
	/// <summary>
	/// The images of one character: the glyph in black, and its halo in white, on transparent
	/// bitmaps of the same size.
	/// </summary>
	public class CharGlyphData
	{
		public Image Glyph;
		public Image GlyphHalo;
	}

	/// <summary>
	/// Renders each character once, at BaseFontSize pixels, with its top-left corner at a margin
	/// of the halo size plus 2 pixels; labels draw these images scaled to their font size. Uses
	/// Tahoma, or the machine's sans-serif font where there is no Tahoma.
	/// </summary>
	public class CharGlyphDataProvider
	{
		const string FontFamilyName = "Tahoma";
		const float BaseFontSize = 32;
		const float HaloSize = 3;
		// What LabelPlacementFinder takes off each character's width but the space's, in ems.
		const float Padding = 0.27f;

		readonly Font font = new Font(GetFontFamily(), BaseFontSize, GraphicsUnit.Pixel);
		readonly StringFormat format = new StringFormat(StringFormat.GenericTypographic)
		{
			FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip
		};
		readonly Dictionary<char, SizeF> sizes = new Dictionary<char, SizeF>();
		readonly Dictionary<char, CharGlyphData> glyphs = new Dictionary<char, CharGlyphData>();

		static FontFamily GetFontFamily()
		{
			foreach (var family in FontFamily.Families)
			{
				if (family.Name == FontFamilyName)
					return family;
			}
			return FontFamily.GenericSansSerif;
		}

		/// <summary>
		/// The factor from the glyph images to a font of the given size.
		/// </summary>
		public float GetScale(float size)
		{
			return size / BaseFontSize;
		}

		public float GetHaloSize()
		{
			return HaloSize;
		}

		/// <summary>
		/// The character's box at fontSize: its advance, plus for all but the space the padding
		/// that MeasureString's default format gives on Windows. It is measured without padding,
		/// which GDI+ gives differently on each platform, and the padding added here.
		/// </summary>
		public SizeF GetCharSize(char c, float fontSize)
		{
			var size = MeasureChar(c);
			float scale = GetScale(fontSize);
			float padding = c != ' ' ? Padding * fontSize : 0;
			return new SizeF(size.Width * scale + padding, size.Height * scale);
		}

		SizeF MeasureChar(char c)
		{
			SizeF size;
			if (!this.sizes.TryGetValue(c, out size))
			{
				using (var bitmap = new Bitmap(1, 1))
				using (var g = Graphics.FromImage(bitmap))
				{
					size = g.MeasureString(c.ToString(), this.font, PointF.Empty, this.format);
				}
				this.sizes.Add(c, size);
			}
			return size;
		}

		public CharGlyphData GetGlyphData(char c)
		{
			CharGlyphData data;
			if (!this.glyphs.TryGetValue(c, out data))
			{
				var size = MeasureChar(c);
				float margin = HaloSize + 2;
				int width = (int)Math.Ceiling(size.Width + 2 * margin);
				int height = (int)Math.Ceiling(size.Height + 2 * margin);
				data = new CharGlyphData { Glyph = new Bitmap(width, height), GlyphHalo = new Bitmap(width, height) };
				string text = c.ToString();
				using (var g = Graphics.FromImage(data.Glyph))
				{
					g.TextRenderingHint = TextRenderingHint.AntiAlias;
					g.DrawString(text, this.font, Brushes.Black, margin, margin, this.format);
				}
				using (var g = Graphics.FromImage(data.GlyphHalo))
				{
					g.TextRenderingHint = TextRenderingHint.AntiAlias;
					// The glyph drawn at every offset within the halo's radius.
					for (float dx = -HaloSize; dx <= HaloSize; dx++)
					{
						for (float dy = -HaloSize; dy <= HaloSize; dy++)
						{
							if (dx * dx + dy * dy <= HaloSize * HaloSize)
								g.DrawString(text, this.font, Brushes.White, margin + dx, margin + dy, this.format);
						}
					}
				}
				this.glyphs.Add(c, data);
			}
			return data;
		}
	}
}
