/*
 * Feedback request to edit an existing company, identified by CompanyId, carrying the old name and
 * free-text details.
 */
using System;

namespace Brabenex.Model.Feedback
{
    [Serializable]
    public class EditCompanyRequestData : FeedbackRequestData
    {
        public int CompanyId { get; set; }
        public String OldCompanyName { get; set; }
        public String Details { get; set; }
    }
}
