/*
 * Links one activity to one company and records the role the company plays in it, such as
 * Organizer or Sponsor.
 */
using Brabenex.Model.Data.Entities;

namespace Brabenex.Desktop.Model.Entities
{
    public class ActivityCompany : IActivityCompany
    {
        public IActivity Activity { get; set; }
        public ICompany Company { get; set; }
        public ActivityCompanyRole CompanyRole { get; set; }
    }
}
