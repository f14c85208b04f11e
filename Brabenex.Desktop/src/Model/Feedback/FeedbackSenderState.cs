/*
 * States exposed by a feedback sender: connecting, sending, then error, canceled or done.
 */
namespace Brabenex.Model.Feedback {
    enum FeedbackSenderState {
        ConnectingToServer,
        SendingData,
        Error,
        Canceled,
        Done
    }
}
