using System;
using System.IO;
using System.Xml.Serialization;

namespace Brabenex.Model.Feedback
{
    /// <summary>
    /// XML serializer for feedback requests. Each derived Data type must be listed in
    /// GetSerializer, or it cannot be serialized or read back.
    /// </summary>
    public class FeedbackRequestSerializer : IFeedbackRequestSerializer
    {
        #region IFeedbackRequestSerializer Members

        public void Serialize(Stream output, FeedbackRequestModel request)
        {
            GetSerializer().Serialize(output, request);
        }

        public FeedbackRequestModel Deserialize(Stream input)
        {
            return (FeedbackRequestModel) GetSerializer().Deserialize(input);
        }

        public FeedbackRequestModel Deserialize(TextReader textReader)
        {
            return (FeedbackRequestModel) GetSerializer().Deserialize(textReader);
        }

        #endregion

        private static XmlSerializer serializer;

        /// <summary>
        /// The XmlSerializer is built on the first call and kept, since each one built with extra
        /// types loads an assembly of its own. Adding a request subclass requires adding it to this
        /// type array.
        /// </summary>
        private XmlSerializer GetSerializer()
        {
            return serializer ?? (serializer = new XmlSerializer(typeof (FeedbackRequestModel), new Type[] {typeof (AddCompanyRequestData), typeof (EditCompanyRequestData), typeof(MapEditRequestData)}));
        }
    }
}
