/*
 * Feedback request to add a company, carried in FeedbackRequestModel.Data and registered with its
 * XmlSerializer.
 */
using System;

namespace Brabenex.Model.Feedback
{
    [Serializable]
    public class AddCompanyRequestData : FeedbackRequestData
    {
        public String CompanyName { get; set; }
        public String Details { get; set; }
    }
}
