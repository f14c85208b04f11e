/*
 * Base for the feedback requests, holding who sent it as a user id and contact fields; the
 * subclasses add the request body.
 */
using System;

namespace Brabenex.Model.Feedback
{
    [Serializable]
    public class FeedbackRequestData
    {
        public Guid UserId { get; set; }
        public String SenderPhone { get; set; }
        public String SenderDetails { get; set; }
        public String SenderEmail { get; set; }
    }
}
