/*
 * Writes a FeedbackRequestModel to a Stream and reads it back from a Stream or TextReader; also
 * defines the MapEditRequestType kinds.
 */
using System.IO;

namespace Brabenex.Model.Feedback
{
	public interface IFeedbackRequestSerializer
	{
		void Serialize(Stream output, FeedbackRequestModel request);
		FeedbackRequestModel Deserialize(Stream input);
		FeedbackRequestModel Deserialize(TextReader textReader);
	}

	public enum MapEditRequestType
	{
		RemoveBuilding,
		CorrectBuildingAddress,
		CorrectBuildingPlacement,
		AddBuilding,
		Other,
	}
}
