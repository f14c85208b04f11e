/*
 * Envelope written to XML by FeedbackRequestSerializer. Data holds one of the registered
 * FeedbackRequestData subclasses, alongside type and generator strings.
 */
using System;

namespace Brabenex.Model.Feedback
{
    [Serializable]
    public sealed class FeedbackRequestModel
    {
        public String RequestDataType { get; set; }
        public String Generator {get;set;}
        public String GeneratorVersion {get;set;}
        public FeedbackRequestData Data {get;set;}
    }
}
