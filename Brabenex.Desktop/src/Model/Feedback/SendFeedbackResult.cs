/*
 * Carries whether a feedback send succeeded to the sender's callback.
 */
namespace Brabenex.Model.Feedback
{
    internal class SendFeedbackResult
    {
        public bool Success { get; private set; }

        public SendFeedbackResult(bool success)
        {
            Success = success;
        }
    }
}
