namespace Brabenex.View.Map.Rendering.Labels
{
    /// <summary>
    /// With the defaults there is one label per line, no displacement and no angle check. A
    /// positive LabelPositionTolerance sets the search range directly, with a step of a hundredth
    /// of it, at least 1.
    /// </summary>
    public class LabelPlacementSettings
	{
		/// <summary>
		/// If set, an even number of labels along a line is reduced by one
		/// </summary>
		public bool ForceOddLabels = false;

		/// <summary>
		/// MaxCharAngleDelta in degrees. Zero or negative values disable the check
		/// </summary>
		public float MaxCharAngleDelta = 0;

		/// <summary>
		/// Space between repeated labels in map units.
		/// </summary>
		public float LabelSpacing = 0;

		/// <summary>
		/// Absolute distance in map units after which stop trying to place the first
		/// label at its initial position on the line and slide it along to find space.
		/// If set to 0 (default) then half the spacing is used.
		/// </summary>
		public float LabelPositionTolerance = 0;

		/// <summary>
		/// Offset in map units applied perpendicular to the line
		/// for a placement found to accommodate a label.
		/// </summary>
		public float Displacement = 0;

		/// <summary>
		/// Minimum distance to other labels, used by the collision detector.
		/// </summary>
		public float MinimumDistance = 0;
	}
}
