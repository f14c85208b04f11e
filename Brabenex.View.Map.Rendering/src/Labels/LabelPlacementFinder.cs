using Brabenex.Geom;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Brabenex.View.Map.Rendering.Labels
{
	/// <summary>
	/// Finds label placements whose character envelopes do not collide with any envelope already in
	/// the detector. Each accepted placement is added to the detector, so later labels avoid it.
	/// </summary>
	public class LabelPlacementFinder
	{
		const float PI = 3.1415926535897932384626433832795f;

		CharGlyphDataProvider glyphsProvider;

		readonly LabelCollisionDetector detector;

		const float Epsilon = 1e-06f;

		/// <summary>
		/// Holds the envelopes of the candidate being tested. They reach the detector only through
		/// UpdateDetector, so a rejected candidate's envelopes must be cleared before the next try.
		/// </summary>
		readonly Queue<Extents> envelopes = new Queue<Extents>();

		public LabelPlacementFinder(RectangleF extentRect, CharGlyphDataProvider glyphsProvider)
		{
			this.glyphsProvider = glyphsProvider;
			this.detector = new LabelCollisionDetector(RectangleToExtents(extentRect));
		}

		Extents RectangleToExtents(RectangleF rect)
		{
			return new Extents(rect.Left, rect.Top, rect.Right, rect.Bottom);
		}

		RectangleF ExtentsToRectangle(Extents e)
		{
			return new RectangleF((float)e.XMin, (float)e.YMin, (float)e.Width, (float)e.Height);
		}

		/// <summary>
		/// Returns null when any character envelope collides. On success the envelopes are
		/// registered, so later calls avoid this label.
		/// </summary>
		public LabelPlacement GetCenteredPlacement(string label, float fontSize, PointF labelCenter, LabelPlacementSettings settings)
		{
			var stringInfo = new StringInfo(label, this.glyphsProvider, fontSize);
			this.envelopes.Clear();

			var placement = new LabelPlacement();

			// Top-left of the text box. For example, centre (100, 50) with width 40 and height 10
			// gives (80, 45).
			var x = labelCenter.X - stringInfo.Width / 2;
			var y = labelCenter.Y - stringInfo.Height / 2;

			foreach (var c in stringInfo.Characters)
			{
				placement.AddNode(c.Character, x, y, fontSize, 0);
				x += c.Width;
			}

			if (TestPlacement(settings, placement, this.envelopes, 1, stringInfo))
			{
				UpdateDetector(label);
				return placement;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Iterator: nothing runs, not even clearing the envelopes, until enumeration starts. path
		/// needs at least one point, or pathLengths[0] throws.
		/// </summary>
		public IEnumerable<LabelPlacement> FindLinePlacements(
			string label, IList<PointF> path, float fontSize,
			LabelPlacementSettings settings)
		{
			// Pre-compute some info about the string
			var stringInfo = new StringInfo(label, this.glyphsProvider, fontSize);

			this.envelopes.Clear();

			// Compute the distance of each path segment
			var pLen = path.Count;
			// pathLengths[i] is the length of the segment ending at path[i]. Index 0 stays 0
			// because no segment ends there.
			var pathLengths = new float[pLen];
			float totalLength = 0;
			pathLengths[0] = 0;
			for (int i = 1; i < pLen; ++i)
			{
				float d = DistanceBetweenPoints(path[i - 1], path[i]);
				totalLength += d;
				pathLengths[i] = d;
			}

			float startAt = 0.0F;
			float stringWidth = stringInfo.Width;
			float labelDisplace = settings.Displacement;

			// obvious return to avoid the following double-checks
			if (totalLength < stringWidth)
			{
				yield break;
			}

			// Compute the number of labels to be inserted
			int numLabels = 1;
			// Example: length 500, spacing 100 and width 50 give floor(500/150) = 3 labels.
			// Spacing 0 keeps a single label.
			if (settings.LabelSpacing > 0)
				numLabels = (int)Math.Floor(totalLength / (settings.LabelSpacing + stringWidth));

			// Enforce an odd number of labels, if requested
			if (settings.ForceOddLabels && numLabels % 2 == 0)
				--numLabels;

			// Always try to place at least one label
			if (numLabels <= 0) numLabels = 1;

			// Recompute space between labels
			float space = totalLength / numLabels;

			// Compute position for the label start
			float dp = (space - stringWidth) / 2.0F;

			// set the search range and step around each label position
			float searchIterations = settings.LabelPositionTolerance;
			float searchStep;
			// With tolerance 0 and a space of 166.7, the search reaches 83.3 to each side in steps
			// of 1.67. The step is never below 1.
			if (settings.LabelPositionTolerance > 0)
			{
				searchIterations = settings.LabelPositionTolerance;
				searchStep = Math.Max(1, settings.LabelPositionTolerance / 100);
			}
			else
			{
				searchIterations = space / 2;
				searchStep = Math.Max(1, space / 100);
			}

			bool firstSegment = true;

			for (int c = 0; c < pLen; ++c)
			{
				float legLength = pathLengths[c];

				if (firstSegment)
				{
					firstSegment = false;
					continue;
				}

				startAt += legLength;

				while (startAt > dp)
				{
					// at is the target start measured from the start of segment c. dp is half a
					// gap for the first label (58.3 for space 166.7 and width 50), then one full
					// space between starts.
					float at = legLength - (startAt - dp);

					float offset;
					for (offset = 0; offset < searchIterations;
						 offset += searchStep)
					{
						// s = -1, then +1, tries the spot before and after the target at each
						// offset.
						for (int s = -1; s < 2; s += 2)
						{
							var placement = GetPlacementOffset(
								settings, label, path, pathLengths, 0, c,
								at + offset * s, stringInfo, fontSize);

							if (placement != null)
							{
								// Shifts every node along the perpendicular of the mean character
								// rotation.
								if (Math.Abs(labelDisplace - 0.0f) > Epsilon)
								{
									// Find the angle at the middle of the label
									double averageAngle = 0.0;
									foreach (var node in placement.Nodes)
									{
										averageAngle += node.Rotation;
									}
									averageAngle /= placement.Nodes.Count;

									// Update all positions with displacement
									foreach (var node in placement.Nodes)
									{
										node.Position.X += (float)(labelDisplace
											* Math.Cos(averageAngle
											+ PI / 2.0));
										node.Position.Y += (float)(labelDisplace
											* Math.Sin(averageAngle
											+ PI / 2.0));
									}
								}

								if (TestPlacement(settings, placement, this.envelopes, 0, stringInfo))
								{
									// UpdateDetector runs only when the caller asks for the next
									// item. Stopping enumeration after this one leaves its
									// envelopes out of the detector.
									yield return placement;
									UpdateDetector(label); // we have a solution
									// Ends both search loops so the next target is tried.
									offset = searchIterations;
									break;
								}
								else
								{
									this.envelopes.Clear();
									// At offset 0 both signs give the same spot, so the second try
									// is skipped.
									if (Math.Abs(offset - 0.0f) < Epsilon)
										break;
								}
							}
						}
					}

					// Rebases startAt on the label just handled, so the next target lies one space
					// further along.
					startAt -= dp;
					dp = space;
				}
			}

			yield break;
		}

		float DistanceBetweenPoints(PointF a, PointF b)
		{
			return (float)Math.Sqrt(Math.Pow(b.X - a.X, 2) + Math.Pow(b.Y - a.Y, 2));
		}

		public void Clear()
		{
			this.detector.Clear();
		}

		/// <summary>
		/// Places the label starting distance along segment index. Orientation 0 picks a direction
		/// from the start segment, 1 keeps character order and -1 reverses it. Returns null if the
		/// label runs off the path, meets a zero-length segment or exceeds MaxCharAngleDelta.
		/// </summary>
		LabelPlacement GetPlacementOffset(LabelPlacementSettings settings,
			string label, IList<PointF> pathPositions, float[] pathDistances, int orientation,
			int index, float distance, StringInfo stringInfo, float fontSize)
		{
			// seek backward
			for (; distance < 0 && index > 1; --index, distance += pathDistances[index])
			{
				// Nothing to do here
			}

			// if we ran out of path while seeking backward
			// there is no placement. This could be more
			// tolerant by shortening the label string..
			if (index <= 1 && distance < 0)
			{
				// Segment 1 is the first real one, since pathDistances[0] is always 0.
				return null;
			}

			// seek forward
			while (index < pathDistances.Length &&
				   distance > pathDistances[index])
			{
				distance -= pathDistances[index];
				++index;
			}

			// if we ran out of path there is no placement
			if (index >= pathDistances.Length) return null;

			// Kept so a flipped retry starts from the same point.
			int startIndex = index;
			float startDist = distance;

			var placement = new LabelPlacement();

			// initializing reused variables
			float charHeight = stringInfo.Height;
			float x0 = pathPositions[index - 1].X;
			float y0 = pathPositions[index - 1].Y;
			float x1 = pathPositions[index].X;
			float y1 = pathPositions[index].Y;
			float dx = x1 - x0;
			float dy = y1 - y0;
			float pathDistance = pathDistances[index];

			// A zero-length segment would divide by zero below.
			if (Math.Abs(pathDistance - 0.0f) < Epsilon)
				return null;

			float prevAngle = (float)Math.Atan2(dy, dx);
			bool autoDetectOrientation = (orientation == 0);
			if (autoDetectOrientation)
			{
				// Inside roughly -81° to 99° the characters keep their order; otherwise they are
				// laid out reversed.
				orientation = (prevAngle <= (PI * 0.55) && prevAngle >= (-PI * 0.45)) ? 1 : -1;
			}

			int upsideDowns = 0;

			// Place all of the label's characters
			for (int i = 0; i < label.Length; ++i)
			{
				StringInfo.CharacterInfo charInfo;

				if (orientation > 0)
					charInfo = stringInfo.Characters[i];
				else
					charInfo = stringInfo.Characters[stringInfo.Characters.Length - i - 1];

				char c = charInfo.Character;

				if (Math.Abs(pathDistance - 0.0f) < Epsilon)
					return null;

				// Calculate the relative positions
				float tx = x0 + dx * distance / pathDistance;
				float ty = y0 + dy * distance / pathDistance;

				float endX, endY;

				// If we go past the end of the current segment, try to find
				// the next possible segment to place this character on.
				if (pathDistance - distance < charInfo.Width)
				{
					// Keep starting points before we start updating them
					float endX2 = tx;
					float endY2 = ty;

					// Advances until a segment end lies at least one character width from the
					// character start, so the circle below meets that segment.
					do
					{
						x0 = x1;
						y0 = y1;
						++index;

						if (index >= pathDistances.Length)
						{
							// we ran out of path while trying do draw this label!
							return null;
						}

						x1 = pathPositions[index].X;
						y1 = pathPositions[index].Y;
						dx = x1 - x0;
						dy = y1 - y0;
						pathDistance = pathDistances[index];
					} while (System.Math.Sqrt(Math.Pow(endX2 - x1, 2) + Math.Pow(endY2 - y1, 2)) < charInfo.Width);

					// Find the point where the label will have enought space to be put
					// We were looking for the point where the label would start, but that
					// doesn't mean that the point is far enought to place the whole label
					// so we have to search for another point (or maybe the same one but
					// with enought space)

					FindLineCircleIntersection(endX2, endY2, charInfo.Width, x0, y0, x1, y1, out endX, out endY);

					// Offset within the new segment where this character ends; the next character
					// starts there.
					distance = (float)System.Math.Sqrt(Math.Pow(x0 - endX, 2) + System.Math.Pow(y0 - endY, 2));
				}
				else
				{
					// The character fits on the current segment
					distance += charInfo.Width;
					endX = x0 + dx * distance / pathDistance;
					endY = y0 + dy * distance / pathDistance;
				}

				// Calculate the orientation for the text label
				float angle = (float)Math.Atan2(endY - ty, endX - tx);

				// Avoid sharp angle between ajoining chars
				float deltaAngle = prevAngle - angle;
				prevAngle = angle;

				while (deltaAngle > PI) deltaAngle -= PI * 2;
				while (deltaAngle < -PI) deltaAngle += PI * 2;
				// Compared with the previous character, or with the start segment for the first
				// one, after wrapping the difference into [-π, π].
				if (settings.MaxCharAngleDelta > 0 &&
					System.Math.Abs(deltaAngle) > settings.MaxCharAngleDelta * (PI / 180))
				{
					return null;
				}

				float finalAngle = angle;

				// Put the anchor in the bottom left corner of the character
				float finalX = tx;
				float finalY = ty;

				// Lift the character upwards off the baseline given the font's
				// metric. Doing this now rather than after the orientation has
				// been taken into account, is a move that favours lifted labels
				// on straight line segments but introduces a bias towards the
				// left for acute angles.
				finalX -= (float)((charHeight / 2.0 - 1) * Math.Cos(finalAngle + PI / 2.0F));
				finalY -= (float)((charHeight / 2.0 - 1) * Math.Sin(finalAngle + PI / 2.0F));

				if (orientation < 0)
				{
					// In reversed order the anchor moves one width along and charHeight - 2
					// across, then the rotation gains π. TestPlacement applies the same shift for
					// negative orientation.
					finalX += (float)(charInfo.Width * Math.Cos(finalAngle) - (charHeight - 2) * Math.Sin(finalAngle));
					finalY += (float)(charInfo.Width * Math.Sin(finalAngle) + (charHeight - 2) * Math.Cos(finalAngle));
					finalAngle += PI;
				}

				placement.AddNode(c, finalX, finalY, fontSize, finalAngle);

				// Normalize to [ 0, 2*PI ]
				while (finalAngle >= 2.0F * PI)
					finalAngle -= 2.0F * PI;
				while (finalAngle < 0.0F) finalAngle += 2 * PI;

				// If angle is 180-deg flipped count it
				if (finalAngle > (PI / 2.0) && finalAngle < (3.0 * PI / 2.0))
				{
					// Characters rotated between 90° and 270° count as upside down.
					++upsideDowns;
				}
			}

			// if more then half the labels are upside downs
			// flip the whole label and try again
			if (upsideDowns > stringInfo.Characters.Length / 2.0)
			{
				// flip
				if (autoDetectOrientation)
				{
					// More than half upside down (for example 3 of 5, since 3 > 2.5) triggers one
					// retry in the opposite order. The retry has a fixed orientation, so it
					// returns null instead of flipping again.
					orientation = -orientation;
					placement = GetPlacementOffset(
						settings, label, pathPositions, pathDistances,
						orientation, startIndex, startDist,
						stringInfo, fontSize);
				}
				else
				{
					// we've been asked to not flip
					return null;
				}
			}

			return placement;
		}

		/// <summary>
		/// Takes the intersection with the larger t, the one farther from (x1, y1) toward (x2, y2).
		/// Returns (0, 0) when the segment is degenerate or misses the circle.
		/// </summary>
		void FindLineCircleIntersection(float cx, float cy, float radius, float x1, float y1, float x2, float y2, out float ix, out float iy)
		{
			float dx = x2 - x1;
			float dy = y2 - y1;

			float A = dx * dx + dy * dy;
			float B = 2 * (dx * (x1 - cx) + dy * (y1 - cy));
			float C = (x1 - cx) * (x1 - cx) + (y1 - cy) * (y1 - cy) - radius * radius;

			float det = B * B - 4 * A * C;

			if (A <= 0.0000001 || det < 0)
			{
				ix = 0;
				iy = 0;
				return;
			}
			else if (Math.Abs(det - 0.0f) < Epsilon)
			{
				float t = -B / (2 * A);
				ix = x1 + t * dx;
				iy = y1 + t * dy;
				return;

			}
			else
			{
				float t = (float)((-B + Math.Sqrt((double)det)) / (2 * A));
				ix = x1 + t * dx;
				iy = y1 + t * dy;
				return;
			}
		}

		/// <summary>
		/// Queues each character's axis-aligned envelope, built from its rotated box corners, and
		/// rebuilds placement.Extent as their union. Stops at the first collision and leaves the
		/// earlier envelopes queued for the caller to clear.
		/// </summary>
		bool TestPlacement(LabelPlacementSettings settings, LabelPlacement placement,
			Queue<Extents> envs, int orientation, StringInfo stringInfo)
		{
			float charHeight = stringInfo.Height;
			placement.Extent = RectangleF.Empty;
			bool result = true;

			int i;
			for (i = 0; i < stringInfo.Characters.Length; i++)
			{
				// Nodes are visited from last to first. Each box takes the size of the node's own
				// character, since a reversed line placement holds the characters in reverse order.
				var node = placement.Nodes[stringInfo.Characters.Length - i - 1];
				var charInfo = Array.Find(stringInfo.Characters, ci => ci.Character == node.Character);

				float x = node.Position.X;
				float y = node.Position.Y;
				float angle = node.Rotation;

				if (orientation < 0)
				{
					x += (float)(charInfo.Width * Math.Cos(angle) - (charHeight - 2) * Math.Sin(angle));
					y += (float)(charInfo.Width * Math.Sin(angle) + (charHeight - 2) * Math.Cos(angle));
					angle += PI;
				}

				var env = new Extents(x, y, x, y);
				env.ExtendToInclude(new Brabenex.Geom.Point(x + charInfo.Width * Math.Cos(angle),
												y + charInfo.Width * Math.Sin(angle)));
				env.ExtendToInclude(new Brabenex.Geom.Point(x - charInfo.Height * Math.Sin(angle),
												y + charInfo.Height * Math.Cos(angle)));
				env.ExtendToInclude(new Brabenex.Geom.Point(
					x + (charInfo.Width * Math.Cos(angle) - charInfo.Height * Math.Sin(angle)),
					y + (charInfo.Width * Math.Sin(angle) + charInfo.Height * Math.Cos(angle))));

				if (!this.detector.HasPlacement(env, stringInfo.Text, settings.MinimumDistance))
				{
					result = false;
					break;
				}


				var r = ExtentsToRectangle(env);
				envs.Enqueue(env);
				if (placement.Extent.IsEmpty)
					placement.Extent = r;
				else
					placement.Extent = RectangleF.Union(placement.Extent, r);

			}

			return result;
		}

		void ExtendRectangleFToInclude(ref RectangleF r, PointF point)
		{
			if (point.X < r.Left)
			{
				float growX = r.X - point.X;
				r.X -= growX;
				r.Width += growX;
			}
			else if (point.X > r.Right)
			{
				r.Width += (point.X - r.Right);
			}

			if (point.Y < r.Top)
			{
				float growY = r.Y - point.Y;
				r.Y -= growY;
				r.Height += growY;
			}
			else if (point.Y > r.Bottom)
			{
				r.Height += (point.Y - r.Bottom);
			}
		}

		/// <summary>
		/// Commits the queued envelopes under the label text and empties the queue.
		/// </summary>
		void UpdateDetector(string label)
		{
			while (this.envelopes.Count > 0)
			{
				this.detector.Insert(this.envelopes.Dequeue(), label);
			}
		}

		class StringInfo
		{
			public readonly string Text;
			public readonly float Width;
			public readonly float Height;
			public readonly CharacterInfo[] Characters;

			public StringInfo(string text, CharGlyphDataProvider glyphsProvider, float fontSize)
			{
				this.Text = text;
				this.Characters = new CharacterInfo[text.Length];

				this.Width = 0;
				this.Height = 0;

				for (int i = 0; i < text.Length; ++i)
				{
					char ch = text[i];
					var size = glyphsProvider.GetCharSize(ch, fontSize);
					var width = size.Width;
					var height = size.Height;
					// Every non-space glyph is narrowed by 0.27 × fontSize, for example 2.7 at
					// size 10. Height is that of the tallest glyph.
					if (ch != ' ') width -= fontSize * 0.27F;

					this.Characters[i] = new CharacterInfo(ch, width, height);

					this.Width += width;
					if (height > this.Height)
						this.Height = height;
				}
			}

			public class CharacterInfo
			{
				public readonly char Character;
				public readonly float Width;
				public readonly float Height;

				public CharacterInfo(char ch, float width, float height)
				{
					this.Character = ch;
					this.Width = width;
					this.Height = height;
				}
			}
		}
	}
}
