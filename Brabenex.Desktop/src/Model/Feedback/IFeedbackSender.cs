/*
 * Contract for sending a feedback request with a result callback, reporting progress through State
 * and StateChanged, and allowing cancellation.
 */
using System;

namespace Brabenex.Model.Feedback {
    interface IFeedbackSender {
        event EventHandler StateChanged;
        void SendFeedbackRequest(FeedbackRequestData data, Action<SendFeedbackResult> callback);
        void CancelRequest();
        FeedbackSenderState State { get; }
    }
}
